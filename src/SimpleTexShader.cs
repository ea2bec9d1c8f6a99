using Microsoft.Xna.Framework.Content;

namespace App
{
	/// <summary>
	/// The shared texture shader. MainGame hands it the content manager at start-up; sprites and
	/// text are drawn through SpriteBatch, so no effect file is read.
	/// </summary>
	class SimpleTexShader
	{
		static SimpleTexShader ms_Instance = new SimpleTexShader();

		public static SimpleTexShader Instance
		{
			get { return ms_Instance; }
		}

		ContentManager m_Content;

		public void LoadEffect( ContentManager content )
		{
			m_Content = content;
		}
	}
}
