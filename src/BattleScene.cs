/*
 * Runs one battle on a single loaded map. The constructor loads the background, map, chip set,
 * units and camera and attaches them under mC. Update dispatches on mMode every frame and then
 * writes one HUD line per unit. Each round, StartTurn clears blocked flags. PlanMoves ends the
 * battle if one side is wiped out; otherwise it advances charge, sorts mActionList so the next
 * actor is first, and attaches an action. ExecuteMoves waits until that action can no longer be
 * found, then returns to PlanMoves or passes through Restart to StartTurn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class BattleScene : IGameObject, IDisposable, IScene, IUnloadable
	{
		public static readonly float BaseSpeed = 1.4f;
		public static readonly float MaxSpeed = 2.0f;

		/// <summary>
		/// Update maps each value to exactly one handler; members after StartTurn take the next
		/// numbers, 2 to 6.
		/// </summary>
		public enum Phase : uint
		{
			Idle = 0,
			StartTurn = 1,
			PlanMoves,
			ExecuteMoves,
			Restart,
			Victory,
			Defeat
		};

		// フィールド
		static BattleScene sQ;
		private ActorNode mC;
		private SceneNode mX;

		// 現在のモードの経過フレーム数
		private int mModeTotal;
		private GameMap mMap;
		private List<UnitEntity> mUnits;
		/// <summary>
		/// Starts as the State of each unit in load order, but it is re-sorted every PlanMoves, so
		/// its order differs from mUnits.
		/// </summary>
		private List<Unit> mActionList = new List<Unit>();
		private Camera mCamera;
		private Phase mMode;

		/// <summary>
		/// Sum of the charge steps added within the current round; reset at each StartTurn, while
		/// mCurTurn counts rounds.
		/// </summary>
		private int mTotalTurn;
		private int mCurTurn;

		/// <summary>
		/// Camera.ApplyTo reads the map through this property, so it must point at the running
		/// scene before the camera is applied.
		/// </summary>
		public static BattleScene Current { get { return sQ; } set { sQ = value; } }
		public ActorNode Components21 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }
		public SceneNode RootNode { get { return mX; } }
		SceneNode IScene.Root { get { return mX; } }

		public GameMap  Map { get { return mMap; } }
		public List<UnitEntity> Units { get { return mUnits; } }
		public List<Unit> UnitStates { get { return mActionList; } }

		public Camera View { get { return mCamera; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleScene()
		{
			mC = new ActorNode(this);
			mX = new SceneNode(this, 0);

			// The key "BackGround" is shared with DeviceReset, which draws by it, and with
			// Dispose, which releases it.
			TextureCache.Acquire("System\\back.png", "BackGround");
			mMap = new GameMap("Maps\\0\\Map.xml", "Maps\\0\\Chipset.xml");
			mC.Attach(mMap.ChipSet, Layers.UnitLayer);

			// UnitParser gives each unit a Stats.id equal to its index in this list, which
			// PlanMoves relies on.
			mUnits = UnitParser.Parse("Maps\\0\\Units.xml", mMap);
			foreach(UnitEntity unit in mUnits)
			{
				this.Components21.Attach(unit, Layers.UnitLayer);
				mActionList.Add(unit.State);
			}

			mCamera = new Camera();
			mC.Attach(mCamera, Layers.CameraLayer);

			// The first Update therefore starts round 1 without passing through Idle.
			mMode = Phase.StartTurn;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~BattleScene()
		{
			Dispose(false);

			ReleaseUnmanaged(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		/// <summary>
		/// Only the managed branch does work: units, map, the background texture reference and mC
		/// are released in that order.
		/// </summary>
		protected virtual void Dispose (bool B) 
		{
			if (B)
			{
				foreach(UnitEntity unit in mUnits)
				{
					unit.Dispose();
				}
				mMap.Dispose();

				TextureCache.Release("BackGround");
				mC.Dispose();
			}
		}

		/// <summary>
		/// シーングラフ用のデストラクタ
		/// </summary>
		public void Unload()
		{
			// Unloads only the scene node mX; units and map are released by Dispose instead.
			ReleaseUnmanaged(true);

			GC.SuppressFinalize(this);
		}

		protected virtual void ReleaseUnmanaged(bool B)
		{
			if (B)
			{
				mX.Unload();
			}
		}

		/// <summary>
		/// 読込み
		/// </summary>
		public virtual void LoadContent(GraphicsDevice graphicsDevice)
		{
		}

		/// <summary>
		/// 解放
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public virtual void Update()
		{
			switch(mMode)
			{
			case Phase.Idle:			オープニング更新(); break;
			case Phase.StartTurn:		プレイヤー選択更新(); break;
			case Phase.PlanMoves:		プレイヤー移動更新(); break;
			case Phase.ExecuteMoves:	敵移動更新(); break;
			case Phase.Restart:			行動移動更新(); break;
			case Phase.Victory:			クリア成功更新(); break;
			case Phase.Defeat:			クリア失敗更新(); break;
			}

			// Lines go to HudSlot, so Player keeps them only while that slot is displayed; each
			// WriteLine moves down by Player's line spacing.
			TextWriter image = Player.CreateWriter(384, 16, Slots.HudSlot);
			image.WriteLine("GT{0}:Turn{1}", new object[] { mTotalTurn, mCurTurn });

			foreach(UnitEntity unit in mUnits)
			{
				image.WriteLine("{0}:UT{1}:{2}", new object[] { unit.State.Stats.label, unit.State.Charge, unit.State.IsBlocked ? "Moved" : "" });
			}
		}

		private void オープニング更新()
		{
		}

		private void プレイヤー選択更新()
		{
			// mCurTurn is incremented before display, so the first round shows Turn1.
			mTotalTurn = 0;
			mCurTurn++;

			foreach (UnitEntity unit in mUnits)
			{
				// Defeated units keep their blocked flag.
				if (!unit.State.IsDefeated())
					unit.State.ClearBlocked();
			}

			mMode = Phase.PlanMoves;
		}

		private void プレイヤー移動更新()
		{
			// Defeat is tested first, so if neither side has a living unit the result is Defeat.
			if (AllOurUnitsFinished())
			{
				BeginDefeat();
				return;
			}

			if (AllEnemyUnitsFinished())
			{
				BeginVictory();
				return;
			}

			// The smallest wait of any unit that can act; every unit's charge then advances by it.
			int nextTotalTurn = MinimumDelay();

			AdvanceUnits(nextTotalTurn);

			// After sorting, index 0 is the ready unit with the highest charge, with ties broken
			// by the lower Stats.id.
			mActionList.Sort(new UnitOrder());

			if (mActionList.Count <= 0)
				mMode = Phase.Restart; 

			UnitAction action;
			// Stats.id is used as an index into mUnits, so it has to equal the unit's position
			// in the loaded list.
			switch (mActionList[0].Stats.moveKind)
			{
			// Attacker units get an AttackAction; every other role, such as Human, gets a
			// MoveAction.
			case YesNo.Attacker: action = new AttackAction(mUnits[mActionList[0].Stats.id]); break;
			default: action = new MoveAction(mUnits[mActionList[0].Stats.id]); break;
			}
			// ActionLayer has the same priority as UnitLayer, so the action is linked after the
			// units already attached.
			this.Components21.Attach(action, Layers.ActionLayer);

			mMode = Phase.ExecuteMoves;
		}

		private void 敵移動更新()
		{
			// The scene stays in ExecuteMoves for as long as a UnitAction is still found under mC.
			UnitAction action = this.Components21.FindComponent<UnitAction>();

			if (action == null)
			{
				// 敵全員移動済み checks units of both sides, so PlanMoves repeats while any unit can
				// still act this round.
				if(敵全員移動済み())
				{
					mMode = Phase.Restart;
				}
				else
				{
					mMode = Phase.PlanMoves;
				}
			}
		}

		/// <summary>
		/// 行動できるユニットが残っていないか
		/// </summary>
		private bool 敵全員移動済み()
		{
			bool ret = true;

			foreach(UnitEntity unit in mUnits)
			{
				if (unit.State.CanAct())
				{
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// Restart only spends one frame before the next round begins.
		/// </summary>
		private void 行動移動更新()
		{
			mMode = Phase.StartTurn;
		}

		private void クリア成功更新()
		{
			Vector2 pos = new Vector2(64f, 256f);
			Color color = Color.White;
			TextRenderer.Instance.QueueText(ref pos, ref color, "Congratulations!!");

			// After 120 Update calls on this screen, the title is requested through SceneManager.
			if ((++mModeTotal) >= 120)
			{
				SceneManager.Instance.Request(SoundCue.Title);
			}
		}

		private void クリア失敗更新()
		{
			Vector2 pos = new Vector2(64f, 256f);
			Color color = Color.Red;
			TextRenderer.Instance.QueueText(ref pos, ref color, "Mission failed");

			if ((++mModeTotal) >= 120)
			{
				SceneManager.Instance.Request(SoundCue.Title);
			}
		}

		public virtual void DeviceReset(GraphicsDevice graphicsDevice)
		{
			// SceneNode.DrawTree calls this on each node in tree order, so the background is
			// queued before the chips are projected.
			SpriteRenderer.Instance.AddText(DrawLayer.Background, 0f, 0f, 0f, Color.White, "BackGround");
			mMap.ProjectChips();
		}

		/// <summary>
		/// Returns the first unit in load order whose Position matches, or null if none does.
		/// </summary>
		public UnitEntity FindUnitAt(TilePosition pos)
		{
			foreach(UnitEntity unit in mUnits)
			{
				if(TilePosition.IsEqualTo(unit.State.Position, pos))
				{
					return unit;
				}
			}

			return null;
		}


		/// <summary>
		/// ユニットの最短行動ターン数を取得
		/// </summary>
		public int MinimumDelay()
		{
			return MinimumDelay(mActionList);
		}

		/// <summary>
		/// 指定ユニットの最短行動ターン数を取得 (MoveSearch も自分のユニットの写しで使う)
		/// </summary>
		public static int MinimumDelay(List<Unit> units)
		{
			// Stays int.MaxValue when no unit can act.
			int ret = int.MaxValue;

			foreach(Unit unit in units)
			{
				if(unit.CanAct())
				{
					// This equals floor((99 - Charge) / Agility) + 1, the smallest n with Charge +
					// n * Agility >= 100; e.g. Agility 7 and Charge 30 gives 76 / 7 = 10, since 30
					// + 70 reaches 100 but 30 + 63 does not.
					int turn = (99 + unit.Agility - unit.Charge) / unit.Agility;
					if (turn <= ret) ret = turn;
				}
			}

			return ret;
		}

		/// <summary>
		/// 敵が全滅したか
		/// </summary>
		public bool AllEnemyUnitsFinished()
		{
			bool ret = true;

			foreach(UnitEntity unit in mUnits)
			{
				// A unit of side 敵 that is not defeated makes the result false.
				if (unit.State.Stats.side == Difficulty.敵 && !unit.State.IsDefeated())
				{
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// 味方が全滅したか
		/// </summary>
		public bool AllOurUnitsFinished()
		{
			bool ret = true;

			foreach (UnitEntity unit in mUnits)
			{
				if (unit.State.Stats.side == Difficulty.味方 && !unit.State.IsDefeated()) ret = false;
			}

			return ret;
		}

		/// <summary>
		/// ターン加算
		/// </summary>
		public void AdvanceUnits(int plus)
		{
			// mTotalTurn grows by the same step that AddCharge gives every unit.
			mTotalTurn += plus;
			foreach (UnitEntity unit in mUnits)
			{
				unit.State.AddCharge(plus);
			}
		}

		/// <summary>
		/// クリア成功移行
		/// </summary>
		public void BeginVictory()
		{
			mMode = Phase.Victory;
			mModeTotal = 0;
		}

		/// <summary>
		/// クリア失敗移行
		/// </summary>
		public void BeginDefeat()
		{
			mMode = Phase.Defeat;
			mModeTotal = 0;
		}
	}
}
