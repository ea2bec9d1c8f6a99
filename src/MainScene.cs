/*
 * A two-step intro screen. The constructor wires the text renderer and font into the overlay
 * render target, acquires the background and message-window textures, and attaches a face sprite
 * and a message window. Each X press advances a counter: the first press swaps the face and
 * advances the message, and the second requests the Cue0 scene. Dispose releases the texture keys
 * acquired here, and Unload detaches the overlay owners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class MainScene : IGameObject, IDisposable, IScene, IUnloadable
	{
		ActorNode cont_;
		SceneNode sceneMgr;
		int cnt;

	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components18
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
				return Components18;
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
		public MainScene()
		{
	 		//コントローラーオブジェクト初期化
			cont_ = new ActorNode(this);
			sceneMgr = new SceneNode(this,Capacities.ScreenCapacity);
			
			Components18.Attach(TextRenderer.Instance, 0);
			CanvasScene.Instance.RenderTargets.Overlay.AttachOwner(FontContent.Instance);
			CanvasScene.Instance.RenderTargets.Overlay.AttachOwner(TextRenderer.Instance);
			// The keys BackGround and MessageWindow are the names Update and MessageWindow draw
			// by, and Dispose releases them.
			TextureCache.Acquire("System\\back.png","BackGround");
			TextureCache.Acquire("System\\meswin.png","MessageWindow");
			Components18.Attach(new FaceSprite("vip",4), 1);
			Components18.Attach(new MessageWindow(), 1);
		}
		
	 	///<summary>デストラクタ</summary>
		~MainScene()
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
				TextureCache.Release("BackGround");
				TextureCache.Release("MessageWindow");
				Components18.Dispose();
			}
		}
		
		public void Unload()
		{
			Unload(true);
		}
		
		protected virtual void Unload(bool b)
		{
			if(b==true)
			{
				CanvasScene.Instance.RenderTargets.Overlay.DetachOwner(FontContent.Instance);
				CanvasScene.Instance.RenderTargets.Overlay.DetachOwner(TextRenderer.Instance);
				UiRoot.Unload();
			}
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
        	if(KeyboardInput.XPressed == true)
        	{
    			cnt ++;
    			// On the second press the scene change is requested, and the method returns before
    			// queuing this frame's drawing.
    			if(cnt==2)
    			{
    				SceneManager.Instance.Request(SoundCue.Cue0);
    				return;
    			}
    			FaceSprite bg = Components18.FindComponent<FaceSprite>();
    			MessageWindow mw = Components18.FindComponent<MessageWindow>();
    			mw.Stage = cnt;
    			if(cnt==1)
    			{
    			 	// The old face sprite is disposed, and a new one with variant 0 is attached at
    			 	// slot 1.
    			 	bg.Dispose();
    			 	Components18.Attach(new FaceSprite("vip",0), 1);
	   			}
    		}
			// A gray fill is queued on layer 0, below the background texture on layer 16.
			SpriteRenderer.Instance.AddSprite(DrawLayer.Offset0, new Color(160, 160, 160));
			SpriteRenderer.Instance.AddText(DrawLayer.Offset16, 0f, 0f, 0f, Color.White, "BackGround");
        }
        
        public virtual void DeviceReset(GraphicsDevice graphicsDevice)
        {
			    
        }
	}
}
