namespace App
{
	/// <summary>
	/// The 512x384 canvas that a frame is drawn into, and the scene node where scenes hang the
	/// content drawn on it.
	/// </summary>
	class RenderTargetPair
	{
		public static readonly int TextureWidth = 512;

		public static readonly int TextureHeight = 384;

		CachedTexture m_Canvas;
		SceneNode m_Overlay;

		public CachedTexture Canvas
		{
			get { return m_Canvas; }
		}

		public SceneNode Overlay
		{
			get { return m_Overlay; }
		}

		public RenderTargetPair( CachedTexture canvas, SceneNode overlay )
		{
			m_Canvas = canvas;
			m_Overlay = overlay;
		}
	}
}
