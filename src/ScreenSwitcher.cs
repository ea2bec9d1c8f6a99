/*
 * Keeps one active scene at a time. Request records a key and sets a flag. On the next Update the
 * current scene is disposed and unloaded, the subclass's CreateScene builds the new one, and that
 * scene is attached to the update node at the render offset and to the render node. Current and
 * Previous hold keys, not scenes. The constructor requests the initial key, so the first Update
 * creates the first scene.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	public abstract class ScreenSwitcher<T0> : IGameObject, IScene, IUnloadable, IDisposable
	{
		// 外部公開用関数
		/// <summary>
		/// 実体を取得
		/// </summary>
		/// <returns></returns>
		public abstract IGameObject CreateScene( T0 _data );

		/// <summary>
		/// 表示情報を設定
		/// </summary>
		/// <param name="_data"></param>
		public void Request( T0 _data )
		{
			m_Requested = _data;
			// If Request is called several times before one Update, only the last key is used.
			m_Changed = true;
		}

		/// <summary>
		/// ゲットメソッド
		/// </summary>
		public T0 Requested { get { return m_Requested; } }
		public T0 Current { get { return m_Current; } }
		public T0 Previous { get { return m_Previous; } }

		/// <summary>
		/// 更新時に作って入れる。
		/// </summary>
		T0 m_Requested;
		T0 m_Current;
		/// <summary>
		/// Before the second switch, Previous keeps default(T0).
		/// </summary>
		T0 m_Previous;

		/// <summary>
		/// 更新テーブル
		/// </summary>
		public ActorNode Disposables { get { return m_pUpdateTable; } }
		ActorNode m_pUpdateTable;
		ActorNode IGameObject.Components { get { return Disposables; } }

		/// <summary>
		/// 描画テーブル
		/// </summary>
		public SceneNode Updaters { get { return m_pRenderTable; } }
		SceneNode m_pRenderTable;
		SceneNode IScene.Root { get { return Updaters; } }

		// bがアプデート時に作って代入するので、人に渡さないでください。
		IGameObject m_MessageBackObject;

		bool m_Changed;

		// 優先度がわり当たる
		int m_RenderOffset;

		/// <summary>
		/// 初期設定子
		/// </summary>
		public ScreenSwitcher( int renderOffset, int renderind_layer, T0 _dataInitValue )
			: base()
		{
			m_pUpdateTable = new ActorNode( this );
			// The render node is built with the layer given to the constructor.
			m_pRenderTable = new SceneNode( this, renderind_layer );

			m_RenderOffset = renderOffset;

			// Sets m_Changed so that the first Update creates the initial scene.
			Request( _dataInitValue );
		}

		#region IDisposable メンバ

		~ScreenSwitcher()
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
				if( m_MessageBackObject != null )
					m_MessageBackObject.Dispose();
				// The current scene is disposed before the update node.
				Disposables.Dispose();	// 登録されているインスタンスを削除
			}
		}
		#endregion

		#region アプリケーションの実装
		/// <summary>
		/// 登録を抹消するメソッド
		/// </summary>
		public void Unload()
		{
			// Unloads the current scene and the render node without disposing them.
			DisposeChildren( true );	// ファイナライザを抑制しない
		}
		protected virtual void DisposeChildren( bool _fin )
		{
			if( _fin )
			{
				if( m_MessageBackObject != null )
				{
					( (IScene)m_MessageBackObject ).Unload();
				}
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
		public virtual void DeviceReset( GraphicsDevice _gp )
		{

		}

		public virtual void Update()
		{
			if( m_Changed )
			{
				m_Changed = false;
				if( m_MessageBackObject != null )
				{
					// The old scene is disposed and then unloaded. Every created scene is cast to
					// IScene, so CreateScene must return IScene implementations.
					m_MessageBackObject.Dispose();
					( (IScene)m_MessageBackObject ).Unload();
				}
				// The old key is saved before m_Current is overwritten at the end of the switch.
				m_Previous = m_Current;
				m_MessageBackObject = CreateScene( m_Requested );
				// m_RenderOffset is passed as the second argument when the scene is attached to
				// the update node.
				Disposables.Attach( m_MessageBackObject, m_RenderOffset );
				Updaters.AttachOwner( (IScene)m_MessageBackObject );
				m_Current = m_Requested;
			}
		}

		#endregion
	}
}
