/*
 * Title screen: each update it queues a title line and a prompt for the text renderer, until X is
 * pressed, when it requests SoundCue.Main from SceneManager and queues nothing. Loading,
 * initialising and device resets do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// Title scene: shows the title line and a prompt; X requests the story scene.
	/// </summary>
	class TitleScene : IGameObject, IDisposable, IScene, IUnloadable
	{
		ActorNode cont_;
		SceneNode sceneMgr;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components6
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
				return Components6;
			}
		}
		
	 	///<summary>シーンノード取得</summary>
		public SceneNode UiRoot
		{
			get
			{
				return sceneMgr;
			}
		}
		
		SceneNode IScene.Root
		{
			get
			{
				return UiRoot;
			}
		}
		
	 	///<summary>コンストラクタ</summary>
		public TitleScene()
		{
			cont_ = new ActorNode(this);
			// Priority Capacities.ScreenCapacity (16) places this node among its siblings in the
			// content tree.
			sceneMgr = new SceneNode(this,Capacities.ScreenCapacity);
		}
		
	 	///<summary>デストラクタ</summary>
		~TitleScene()
		{
			// From the finalizer disposing is false, so the update node, which may already be
			// finalized itself, is left alone.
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
				Components6.Dispose();
			}
		}
		
		public void Unload()
		{
			UiRoot.Unload();
		}
		
		public virtual void LoadContent(GraphicsDevice graphicsDevice)
		{
		}
		
		public virtual void Initialize()
		{
		}
		
		///<summary>フレームアップデート</summary>
		public virtual void Update()
		{
			// XPressed holds only on the update X goes down (held count 1), so holding X requests
			// the scene once.
			if(KeyboardInput.XPressed == true)
			{
				SceneManager.Instance.Request(SoundCue.Main);
				return;
			}
			Vector2 title = new Vector2(200f, 144f);
			Color c = Color.White;
			TextRenderer.Instance.QueueText(ref title, ref c, "TACTICS BATTLE");
			Vector2 prompt = new Vector2(208f, 240f);
			Color c2 = Color.Yellow;
			TextRenderer.Instance.QueueText(ref prompt, ref c2, "PRESS X KEY");
		}
		
		public virtual void DeviceReset(GraphicsDevice graphicsDevice)
		{
		}
	}
}
