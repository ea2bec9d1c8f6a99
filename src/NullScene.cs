/*
 * A do-nothing scene: a shared static Instance with an empty root node of capacity 0 and empty
 * load, initialize, update and device-reset hooks. Dispose disposes its ActorNode, and Unload
 * forwards to the root node. The public constructor still allows other instances.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class NullScene : IGameObject, IScene, IUnloadable, IDisposable
	{
		static NullScene mgr_ = new NullScene();
		ActorNode cont_;
		SceneNode root_;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components20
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
				return Components20;
			}
		}
		
		public static NullScene Instance
		{
			get
			{
				return mgr_;
			}
		}
		
		public SceneNode UiRoot
		{
			get
			{
				return root_;
			}
		}
		
		SceneNode IScene.Root
		{
			get
			{
				return UiRoot;
			}
		}
		
		public NullScene()
		{
			cont_ = new ActorNode(this);
			root_ = new SceneNode(this, 0);
		}
		
		~NullScene()
		{
			Dispose(false);
			// Both calls pass false, which skips the work in Dispose(bool) and Unload(bool), so
			// finalization does no cleanup here.
			Unload(false);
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
				Components20.Dispose();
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
				UiRoot.Unload();
			}
		}
		
		public virtual void LoadContent(GraphicsDevice graphicsDevice)
		{
		}
		
		public virtual void Initialize()
		{
		}
		
		public virtual void Update()
		{
		}
		
		public virtual void DeviceReset(GraphicsDevice graphicsDevice)
		{
		}
	}
}
