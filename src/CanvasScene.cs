using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// Owns the canvas render target: created and released with the content tree, cleared at the
	/// start of each DrawTree and drawn stretched over the back buffer. Its update subtree holds
	/// the text renderer, so the text queue is emptied every update before the scenes queue text.
	/// </summary>
	class CanvasScene : IGameObject, IScene, IUnloadable, IDisposable
	{
		static CanvasScene ms_Instance = new CanvasScene();

		public static CanvasScene Instance
		{
			get { return ms_Instance; }
		}

		public ActorNode Components8 { get { return m_pUpdateTable; } }
		ActorNode m_pUpdateTable;
		ActorNode IGameObject.Components { get { return m_pUpdateTable; } }

		public SceneNode Updaters { get { return m_pRenderTable; } }
		SceneNode m_pRenderTable;
		SceneNode IScene.Root { get { return m_pRenderTable; } }

		public RenderTargetPair RenderTargets
		{
			get { return m_Targets; }
		}
		RenderTargetPair m_Targets;

		public Color ClearColor
		{
			get { return m_ClearColor; }
			set { m_ClearColor = value; }
		}
		Color m_ClearColor = Color.Black;

		public CanvasScene()
		{
			m_pUpdateTable = new ActorNode( this );
			m_pRenderTable = new SceneNode( this, 0 );

			CachedTexture canvas = new CachedTexture();
			canvas.CreateTarget( RenderTargetPair.TextureWidth, RenderTargetPair.TextureHeight );
			m_Targets = new RenderTargetPair( canvas, m_pRenderTable );

			m_pUpdateTable.Attach( TextRenderer.Instance, 0 );
		}

		public void Dispose()
		{
			m_pUpdateTable.Dispose();
		}

		public void Unload()
		{
			m_pRenderTable.Unload();
		}

		public virtual void LoadContent( GraphicsDevice _gp )
		{
			m_Targets.Canvas.CreateResource( _gp );
		}

		public virtual void Initialize()
		{
			m_Targets.Canvas.ReleaseResource();
		}

		public virtual void DeviceReset( GraphicsDevice _gp )
		{
			_gp.Clear( m_ClearColor );
		}

		public virtual void Update()
		{
		}

		/// <summary>
		/// キャンバスをバックバッファ全体に引き伸ばして描く
		/// </summary>
		public void ye( GraphicsDevice _gp )
		{
			SpriteBatch batch = MainGame.Instance.SpriteBatch;
			batch.Begin( SpriteBlendMode.None );
			batch.Draw( m_Targets.Canvas.Texture, new Rectangle( 0, 0, _gp.PresentationParameters.BackBufferWidth, _gp.PresentationParameters.BackBufferHeight ), Color.White );
			batch.End();
		}
	}
}
