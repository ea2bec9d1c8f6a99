/*
 * Queues text draws for one frame and flushes them through FontContent.Instance between BeginDraw
 * and EndDraw. Update empties the queue. QueueText appends a copy of the position, colour and
 * string. FlushDrawQueue draws the entries in the order they were queued. Instance has a setter,
 * so the shared renderer can be replaced.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class TextRenderer : IGameObject, IScene, IUnloadable, IDisposable
	{
		public static TextRenderer Instance
		{
			get { return ms_Instance; }
			set { ms_Instance = value; }
		}
		static TextRenderer ms_Instance = new TextRenderer();

		public ActorNode Components23 { get { return m_pUpdateTable; } }
		ActorNode m_pUpdateTable;
		ActorNode IGameObject.Components { get { return Components23; } }

		public SceneNode Updaters { get { return m_pRenderTable; } }
		SceneNode m_pRenderTable;
		SceneNode IScene.Root { get { return Updaters; } }
		int m_RenderOffset = 13;

		class QueuedText
		{
			public Microsoft.Xna.Framework.Vector2 Position;
			public Microsoft.Xna.Framework.Graphics.Color Tint;
			public string Text;

			/// <summary>
			/// Vector2 and Color are structs, so the fields receive copies. Later changes to the
			/// caller's variables do not affect the queued entry.
			/// </summary>
			public QueuedText( ref Microsoft.Xna.Framework.Vector2 _pos, ref Microsoft.Xna.Framework.Graphics.Color _c, string _msg )
			{
				Position = _pos;
				Tint = _c;
				Text = _msg;
			}
		}
		System.Collections.Generic.List<QueuedText> m_Messages;

		public TextRenderer()
			: base()
		{
			m_pUpdateTable = new ActorNode( this );
			// The render node is created on layer 0.
			m_pRenderTable = new SceneNode( this, 0 );

			m_Messages = new System.Collections.Generic.List<QueuedText>();
		}

		#region IDisposable メンバ

		~TextRenderer()
		{
			Dispose( false );
			// The finalizer passes false, and neither method does anything with that value here.
			DisposeChildren( false );
		}
		public void Dispose()
		{
			Dispose( true );
			// ファイナライザによって解放処理が抑制されるのを解除
			System.GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				Components23.Dispose();	// 登録されているインスタンスを削除
			}
		}
		#endregion

		#region アプリケーションの実装
		/// <summary>
		/// 登録を抹消するメソッド
		/// </summary>
		public void Unload()
		{
			DisposeChildren( true );	// ファイナライザを抑制しない
		}
		protected virtual void DisposeChildren( bool _fin )
		{
			if( _fin )
			{
				// Unload only unloads the render node. The update node is handled by Dispose.
				Updaters.Unload();
			}
			else
			{
			}
		}

		public virtual void LoadContent( GraphicsDevice _gp )
		{
		}
		public virtual void Initialize()
		{

		}

		public virtual void Update()
		{
			// The queue is cleared when Update runs, so text queued before Update in the same
			// frame is lost.
			m_Messages.Clear();
		}

		public virtual void DeviceReset( GraphicsDevice _gp )
		{
		}

		public void FlushDrawQueue( GraphicsDevice pd )
		{
			FontContent.Instance.BeginDraw();
			foreach( QueuedText q in m_Messages )
				FontContent.Instance.DrawText( ref q.Position, ref q.Tint, q.Text );
			FontContent.Instance.EndDraw();
		}

		public void QueueText( ref Microsoft.Xna.Framework.Vector2 pos, ref Microsoft.Xna.Framework.Graphics.Color color, string msg )
		{
			m_Messages.Add( new QueuedText( ref pos, ref color, msg ) );
		}
		#endregion
	}
}
