/*
 * UnitEntity pairs a Unit state with a CharacterSprite attached under mC. Update copies the
 * state's tile position to the sprite every call. When Facing changes, Update restarts the
 * animation at the stored frame base plus the ANIMATION_PATTERN offset for the new facing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class UnitEntity : IGameObject, IDisposable
	{
		/// <summary>
		/// Indexed by Facing, so Facing must be in 0..3 or the lookup throws
		/// IndexOutOfRangeException.
		/// </summary>
		private readonly static int[] ANIMATION_PATTERN = new int[]
		{
			0,
			2000,
			3000,
			1000,
		};

		private ActorNode mC;

		private string mFileName;

		private Unit mUnit;

		private CharacterSprite mCharaChip;

		private int mTurnTotal;
		/// <summary>
		/// Starts at 0, so a unit first facing 0 never triggers SetFrameBase in Update.
		/// </summary>
		private int mAnimation;

		public ActorNode Components22 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }

		/// <summary>
		/// 現在のアニメーション番号
		/// </summary>
		public int SpriteIndex { get { return mCharaChip.CurrentAnimation; } }

		/// <summary>
		/// キャラクターが動かす対象ユニット
		/// </summary>
		public Unit State { get { return mUnit; } }

		public UnitEntity(string filename, int fileID, Difficulty front)
		{
			mC = new ActorNode(this);

			mFileName = filename;

			mUnit = new Unit(fileID, front);

			mCharaChip = new CharacterSprite(filename);
			this.Components22.Attach(mCharaChip, 0);
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~UnitEntity()
		{
			Dispose(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool B)
		{
			if (B)
			{
				// The sprite is disposed directly, then mC.
				mCharaChip.Dispose();
				Components22.Dispose();
			}
		}

		/// <summary>
		/// アニメーションの基準番号を設定
		/// </summary>
		/// <param name="frame"></param>
		public void SetFrameBase(int frame)
		{
			mTurnTotal = frame;
			// For example, frame 10 with mAnimation 2 selects animation 3010.
			mCharaChip.SetAnimation(frame + ANIMATION_PATTERN[mAnimation]);
		}

		/// <summary>
		/// 経路消去
		/// </summary>
		public void Hide()
		{
			// The state stays in every list, so BattleScene's loops still visit this unit.
			State.Position = new TilePosition(-1, -1, 0);
			mCharaChip.IsVisible = false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public virtual void Update()
		{
			mCharaChip.Position = new Vector3Data(State.Position);

			// The frame base is reapplied only when Facing differs from the last value seen.
			if (mAnimation != State.Facing)
			{
				mAnimation = State.Facing;
				SetFrameBase(mTurnTotal);
			}
		}
	}
}
