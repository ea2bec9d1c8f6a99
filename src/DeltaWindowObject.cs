/*
 * NullDrawable is a game object that does nothing on Update and only owns an ActorNode, which it
 * disposes. CachedTexture records an image's pixel size, together with either a file path or
 * render-target dimensions. It creates and releases the matching GPU resource through
 * CreateResource and ReleaseResource, and it draws through the MainGame sprite batch. LoadSize or
 * CreateTarget must run before CreateResource, because that call uses the recorded path or size.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// ハンドルしたいFont描画関数用のアレ。
	/// </summary>
	class NullDrawable : IGameObject, IDisposable
	{
		public ActorNode Components24 { get; private set; }
		ActorNode IGameObject.Components { get { return Components24; } }

		/// <summary>
		/// インスタンス設定
		/// </summary>
		public NullDrawable()
		{
			// The node is created with this object as its owner and is disposed together with it.
			Components24 = new ActorNode( this );
		}
		#region デストラクタ
		/// <summary>
		/// デストラクタ
		/// </summary>
		~NullDrawable()
		{
			Dispose( false );
		}
		public void Dispose()
		{
			Dispose( true );
			System.GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				Components24.Dispose();
			}
		}
		#endregion

		#region IGameObject 実装部

		/// <summary>
		/// インターフェイス実装
		/// </summary>
		public virtual void Update()
		{
		}

		#endregion


		#region 静的定数
		// 破棄用
		static NullDrawable ms_Discard = new NullDrawable();
		#endregion
	}

	class CachedTexture : System.IDisposable, ISized
	{
		/// <summary>
		/// Starts at 1. The class only stores and returns this value.
		/// </summary>
		int m_Opacity = 1;
		int m_Width;
		int m_Height;
		string m_Path;

		/// <summary>
		/// Chooses between file mode and render-target mode in Texture, CreateResource and
		/// ReleaseResource.
		/// </summary>
		bool m_IsTarget;

		Texture2D m_Texture;
		RenderTarget2D m_Target;

		#region プロパティ
		internal Texture2D Texture
		{
			get
			{
				if( m_IsTarget )
				{
					// In target mode the texture is fetched from the render target on every read.
					// Before CreateResource runs, m_Target is null.
					return m_Target.GetTexture();	// レンダーターゲットからテクスチャを取得
				}
				return m_Texture;
			}
		}
		internal RenderTarget2D RenderTarget
		{
			get
			{
				return m_Target;
			}
		}
		public int Opacity
		{
			get
			{
				return m_Opacity;
			}
			set
			{
				m_Opacity = value;
			}
		}
		/// <summary>
		/// Width2 and Height2 return the same fields as Width and Height.
		/// </summary>
		public int Width2
		{
			get
			{
				return m_Width;
			}
		}
		public int Height2
		{
			get
			{
				return m_Height;
			}
		}
		public int Width
		{
			get
			{
				return m_Width;
			}
		}
		public int Height
		{
			get
			{
				return m_Height;
			}
		}
		#endregion
		#region アクセサ
		/// <summary>
		/// ファイルから情報をセットする
		/// </summary>
		/// <param name="pass"></param>
		public void LoadSize( string pass )
		{
			m_Path = pass;
			// The whole file is read into memory and decoded only to learn its size. The bitmap is
			// disposed at once, and the GPU texture is created later in CreateResource.
			System.Drawing.Bitmap t = new System.Drawing.Bitmap( new System.IO.MemoryStream( System.IO.File.ReadAllBytes( pass ) ) );
			m_Width = t.Width;
			m_Height = t.Height;
			t.Dispose();
		}
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void CreateTarget( int x, int y )
		{
			// 画像情報をRenderTarget2Dで保持するようにする
			m_Width = x;
			m_Height = y;
			// Records only the size and the mode. The render target itself is created in
			// CreateResource.
			m_IsTarget = true;
		}
		#endregion
		public CachedTexture()
			:base()
		{
		}
		public CachedTexture( string path, string handle )
			: base()
		{
			// Records the path and the size immediately.
			LoadSize( path );
		}
		#region IDisposable メンバ
		public void Dispose()
		{
		}
		#endregion

		#region ISized メンバ

		/// <summary>
		/// テクスチャ設定
		/// </summary>
		/// <param name="gp"></param>
		public void CreateResource( Microsoft.Xna.Framework.Graphics.GraphicsDevice gp )
		{
			if( !m_IsTarget )
			{
				// The texture is reloaded from m_Path on each call, so CreateResource can follow a
				// ReleaseResource.
				m_Texture = Texture2D.FromFile( gp, m_Path );
			}
			else
			{
				// Creates a render target with the recorded size and SurfaceFormat.Color.
				// m_Texture is cleared so that Texture reads from the target instead.
				m_Target = new RenderTarget2D( gp, m_Width, m_Height, 0, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color );
				m_Texture = null;
			}
		}
		public void ReleaseResource()
		{
			if( !m_IsTarget )
			{
				m_Texture.Dispose();
				m_Texture = null;
			}
			else
			{
				m_Target.Dispose();
				m_Target = null;
				m_Texture = null;	// ゼツダイあんしん
			}
		}

		/// <summary>
		/// MainGame.Draw が開いているスプライトバッチに描く
		/// </summary>
		public void Draw( ref Microsoft.Xna.Framework.Vector2 pos, float depth, ref Microsoft.Xna.Framework.Vector2 origin, ref Microsoft.Xna.Framework.Vector2 scaling, float rotation, ref Microsoft.Xna.Framework.Graphics.Color color )
		{
			// A null source rectangle draws the whole texture. In target mode, Texture returns the
			// render target's contents.
			MainGame.Instance.SpriteBatch.Draw( Texture, pos, null, color, rotation, origin, scaling, SpriteEffects.None, depth );
		}
		#endregion
	}

}
