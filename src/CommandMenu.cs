/*
 * A vertical five-item command menu driven by keyboard repeat and press flags, redrawn through the
 * shared TextRenderer on every Update. Up/Down move a clamped cursor, X commits the cursor row to
 * Selection and sets the phase to Active, and Z sets it to Closing. Callers read Phase and
 * Selection to react.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class CommandMenu : IGameObject, IDisposable
	{
	 	//命令IDタイプ
		public enum MenuSelection
		{
			Attack		= 0,
			Wait 		= 1,
			Chain		= 2,
			Skill		= 3,
			Item		= 4
		}
	
	 	//メニューフェイズ
		public enum MenuPhase
		{
			Idle		= 0,
			Active		= 1,
			Closing		= 2,
		}
		
	 	ActorNode cont_;
		private int ptr;		//メニュー内における現在位置
		/// <summary>
		/// Starts as Idle, the enum default, since the constructor never assigns it.
		/// </summary>
		private MenuPhase	phase_;		//メニューの状態
		private MenuSelection selection;
		private UnitEntity unit;
		private int time;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components14
		{
			get
			{
				return cont_;
			}
		}
		
		ActorNode IGameObject.Components
		{
			get
			{
				return Components14;
			}
		}
		
	 	///<summary>選択されたコマンド取得</summary>
        public MenuSelection Selection
		{
			get
			{
				return selection;
			}
		}
		
	 	///<summary>メニューの状態取得</summary>
		public MenuPhase Phase
		{
			get
			{
				return phase_;
			}
		}
		
		public CommandMenu(UnitEntity p)
		{
			cont_ = new ActorNode(this);
			ptr = 0;
			unit = p;
			time = 0;
		}
		
		~CommandMenu()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Components14.Dispose();
			}
		}
		
		///<summary>フレームアップデート</summary>
		public virtual void Update()
		{
			if(KeyboardInput.UpRepeat == true)
			{
				ptr --;
			}
			if(KeyboardInput.DownRepeat == true) 
			{
				ptr ++;
			}
			//UP、DOWNの入力を受ける。
			//決定キーを受けると、ポインタのポジションを確定させる。
			ptr = Math.Max(0,Math.Min(ptr,4));
			if(KeyboardInput.XPressed)
			{
				phase_ = MenuPhase.Active;
				selection = MenuSelection.Wait;
				// Rows 0 to 4 map to Attack, Wait, Chain, Skill and Item, in the same order as the
				// drawn labels.
				switch(ptr)
				{
				case 0:
					selection = MenuSelection.Attack;
					break;
				case 1:
					selection = MenuSelection.Wait;
					break;
				case 2:
					selection = MenuSelection.Chain;
					break;
				case 3:
					selection = MenuSelection.Skill;
					break;
				case 4:
					selection = MenuSelection.Item;
					break;
				}
			}
				
			// Checked after X, so if both keys register in one frame the phase ends as Closing.
			if(KeyboardInput.ZPressed)
			{
				phase_ = MenuPhase.Closing;
			}
			time++;
			// Cursor wobble: time/4 & 3 steps through 0, 1, 2, 3 every four frames, 3 folds to 0
			// and the result is doubled, giving x offsets of 0, 2, 4, 0 px; for example, time 9
			// gives 2, so the offset is 4.
			int temp = time/4 & 0x03;
			temp = ((temp==3)?0:temp)*2;
			Vector2 position = new Vector2(64,128);
			Color color = Color.White;
			float dif = FontContent.Instance.LineHeight;
			TextRenderer.Instance.QueueText(ref position, ref color, "攻撃");
			position.Y += dif;
			TextRenderer.Instance.QueueText(ref position, ref color, "待機");
			position.Y += dif;
			TextRenderer.Instance.QueueText(ref position, ref color, "チェイン");
			position.Y += dif;
			TextRenderer.Instance.QueueText(ref position, ref color, "スキル");
			position.Y += dif;
			TextRenderer.Instance.QueueText(ref position, ref color, "アイテム");
			position.Y += dif;
			
			// The cursor sits 32 px left of the labels and shares their row spacing, 128 + ptr *
			// LineHeight.
			Vector2 v2 = new Vector2(temp+64-32,128 + ptr * FontContent.Instance.LineHeight);
			Color color2 = Color.Yellow;
			TextRenderer.Instance.QueueText(ref v2, ref color2, "ｒァ");
			
		}
	}
}
