/*
 * Draws the message box texture at the bottom of a 384-pixel-high area and writes one line of text
 * inside it, choosing the line by Stage; MainScene sets Stage on each X press.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace App
{
  	internal class MessageWindow : IGameObject, IDisposable
    {
		ActorNode cont_;
		int type__;
		
		public static AssetCache SharedCache
		{
			get
			{
				return cache;
			}
		}
		
		public ActorNode Components19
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
				return Components19;
			}
		}
		
		public int Stage
		{
			get
			{
				return type__;
			}
			set
			{
				type__ = value;
			}
		}
		
		public MessageWindow()
		{
			cont_ = new ActorNode(this);
		}
		
		~MessageWindow()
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
				Components19.Dispose();
			}
		}
		
		public virtual void Update()
		{
			CachedTexture texture = TextureCache.GetTexture("MessageWindow");
			// Anchored so the texture's bottom edge meets y = 384; for example, a 96-px-high
			// texture starts at y 288, and the text goes 16 px in and 8 px down from there.
			SpriteRenderer.Instance.AddText(DrawLayer.Offset16, 0f, 384f-texture.Height, 0.5f, Color.White, "MessageWindow");
	        Vector2 v2=new Vector2(16f,384f-texture.Height+8f);
	        Color c=Color.White;
	        // Stage 0 shows the first line, and any other value shows the second.
	        if(type__==0)
	        	TextRenderer.Instance.QueueText(ref v2,ref c,"あばばばばばばばばばばばばばば！！");
	        else
				TextRenderer.Instance.QueueText(ref v2,ref c,"ＡＤＶ部は間に合わなかったんだ！！ごぬんぬ！！");
	        v2.Y+=FontContent.Instance.LineHeight;
		}
		
		private static AssetCache cache = new AssetCache();
    }
}
