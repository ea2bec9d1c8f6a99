namespace App
{
	/// <summary>
	/// Resources2.resx: the bitmap font's glyph table (font_fuv) and glyph image (font0_dds), as
	/// byte arrays.
	/// </summary>
	class Resources2
	{
		static System.Resources.ResourceManager ms_ResourceManager = new System.Resources.ResourceManager( "App.Resources2", typeof( Resources2 ).Assembly );

		public static System.Resources.ResourceManager ResourceManager
		{
			get { return ms_ResourceManager; }
		}
	}
}
