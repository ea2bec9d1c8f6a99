/*
 * Player is a shared text overlay with several display slots. Update first clears the queue, then
 * lets key input step the displayed slot with wraparound through 0..SlotCount-1, and queues a slot
 * label. QueueText keeps only text for the displayed slot or for AllSlots, and qn draws the queue
 * through FontContent. TextWriter objects created by CreateWriter feed QueueText and use
 * mStartLine as their line spacing. Text queued in a frame before Player.Update runs is cleared by
 * it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class Player : IGameObject, IScene, IUnloadable, IDisposable
	{
		/// <summary>
		/// Created when the type initializes; CreateWriter reads the current Instance on every
		/// call, so a replaced instance takes effect for new writers.
		/// </summary>
		static Player mAH = new Player();

		public static Player Instance
		{
			get
			{
				return mAH;
			}
			set
			{
				mAH = value;
			}
		}

		/// <summary>
		/// -1 is never a valid slot number, so text queued with it shows on every slot.
		/// </summary>
		public static readonly int AllSlots = -1;

		/// <summary>
		/// 親
		/// </summary>
		private ActorNode mC;

		/// <summary>
		/// シーンでの子キャラクター
		/// </summary>
		private SceneNode mS;

		/// <summary>
		/// 行送りの幅
		/// </summary>
		private int mStartLine;

		private class TextEntry
		{
			public Vector2 Position;
			public Color Tint;
			public string Text;

			public TextEntry(ref Vector2 pos, ref Color color, string str)
			{
				this.Position = pos;
				this.Tint = color;
				this.Text = str;
			}
		}

		/// <summary>
		/// 描画情報リスト
		/// </summary>
		private List<TextEntry> mDeffered;

		private int mPlayerID;

		/// <summary>
		/// キャラクター
		/// </summary>
		public ActorNode Components4 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }

		/// <summary>
		/// シーン
		/// </summary>
		public SceneNode RootNode { get { return mS; } }
		SceneNode IScene.Root { get { return mS; } }

		/// <summary>
		/// 表示中のスロット番号
		/// </summary>
		public int Slot { get { return mPlayerID; } set { mPlayerID = value; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Player()
		{
			mC = new ActorNode(this);
			mS = new SceneNode(this, 0);

			// TextWriter adds this to Y for each line written.
			mStartLine = 13;

			mPlayerID = Slots.FirstSlot;

			mDeffered = new List<TextEntry>();
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~Player()
		{
			Dispose(false);

			ReleaseUnmanaged(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool B)
		{
			if (B)
			{
				Components4.Dispose();
			}
		}

		/// <summary>
		/// シーングラフ用のデストラクタ
		/// </summary>
		public void Unload()
		{
			ReleaseUnmanaged(true);
		}

		protected virtual void ReleaseUnmanaged(bool B)
		{
			if (B)
			{
				RootNode.Unload();
			}
		}

		/// <summary>
		/// 読込
		/// </summary>
		/// <param name="graphicsDevice"></param>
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
		/// 更新
		/// </summary>
		public virtual void Update()
		{
			mDeffered.Clear();

			// When KeyboardInput.CHeld and QRepeat are both true the slot steps down; with WRepeat
			// it steps up.
			if (KeyboardInput.CHeld && KeyboardInput.QRepeat)
			{
				mPlayerID -= 1;
			}
			if (KeyboardInput.CHeld && KeyboardInput.WRepeat)
			{
				mPlayerID += 1;
			}
			// One step past either end wraps around, e.g. 0 - 1 becomes 2 and 2 + 1 becomes 0 with
			// three slots.
			if (mPlayerID < 0)
			{
				mPlayerID += Slots.SlotCount;
			}
			if (mPlayerID >= Slots.SlotCount)
			{
				mPlayerID -= Slots.SlotCount;
			}

			Vector2 pos = Vector2.Zero;
			Color color = Color.Yellow;
			// The slot number is padded to two digits, e.g. 1 shows as P01, in yellow at the
			// origin on every slot.
			QueueText(ref pos, ref color, AllSlots, string.Format("P{0:00}", Slot));
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		/// <param name="graphicsDevice"></param>
		public virtual void DeviceReset(GraphicsDevice graphicsDevice)
		{
		}

		/// <summary>
		/// 表示中のページの文字列をフォントでバックバッファに描く
		/// </summary>
		public void qn(GraphicsDevice graphicsDevice)
		{
			FontContent.Instance.BeginDraw();
			foreach (TextEntry entry in mDeffered)
			{
				// Entries are drawn in the order they were queued.
				FontContent.Instance.DrawText(ref entry.Position, ref entry.Tint, entry.Text);
			}
			FontContent.Instance.EndDraw();
		}

		/// <summary>
		/// 文字列を表示するための情報を自動確保する
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="color"></param>
		/// <returns></returns>
		public static TextWriter CreateWriter(Vector2 pos, Color color, int line)
		{
			// Each call builds a new writer holding its own copies of the position and color.
			return new TextWriter(Instance, ref pos, ref color, line, Instance.mStartLine);
		}

		/// <summary>
		/// 文字列を表示するための情報を自動確保
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="line"></param>
		/// <returns></returns>
		public static TextWriter CreateWriter(int x, int y, int line)
		{
			Vector2 pos = new Vector2(x, y);
			Color color = Color.White;

			return new TextWriter(Instance, ref pos, ref color, line, Instance.mStartLine);
		}


		/// <summary>
		/// 文字列の描画
		/// </summary>
		/// <param name="startPos"></param>
		/// <param name="startColor"></param>
		/// <param name="line"></param>
		/// <param name="str"></param>
		public void QueueText(ref Vector2 startPos, ref Color startColor, int line, string str)
		{
			// Text for other slots is dropped rather than stored, so switching slots only affects
			// text queued afterwards.
			if (line == AllSlots || line == mPlayerID)
			{
				mDeffered.Add(new TextEntry(ref startPos, ref startColor, str));
			}
		}
	}
}
