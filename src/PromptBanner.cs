/*
 * A scrolling one-line prompt along the bottom of the screen, with its text picked by PromptKind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class PromptBanner : IGameObject, IDisposable
	{
    	public enum PromptKind
		{
			MoveTarget,
			AttackTarget,
		}
		
    	ActorNode cont_;
		PromptKind phase;
		float left;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components15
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
				return Components15;
			}
		}
		
		public PromptBanner(PromptKind ph)
		{
			cont_ = new ActorNode(this);
			phase = ph;
		}
		
		~PromptBanner()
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
				Components15.Dispose();
			}
		}
		
		///<summary>フレームアップデート</summary>
		public virtual void Update()
		{
			string message;
			switch(phase)
			{
    		case PromptKind.MoveTarget:
				message = "移動先を選択してください";
				break;
			case PromptKind.AttackTarget:
				message = "攻撃する相手を選択してください";
				break;
			default:
				message = "";
				break;
    		}
			// The text sits one line height plus 8 px above y = 384.
			Vector2 position = new Vector2(16+left,384f-FontContent.Instance.LineHeight-8);
			Color c = Color.White;
			TextRenderer.Instance.QueueText(ref position, ref c, message);
			// A second copy 512 px to the right fills the gap as the first copy scrolls off.
			position.X += 512f;
			TextRenderer.Instance.QueueText(ref position, ref c, message);
			left-=1.5f;
			// left falls 1.5 px per frame and wraps by 512; for example, after 342 frames it
			// reaches -513 and becomes -1, which looks the same because of the second copy.
			if(left<=-512f) left += 512f;
		}
		
		private static AssetCache cache = new AssetCache();
	}
}
