/*
 * Holds three unrelated types. FaceSprite acquires a face image from TextureCache and, on each
 * Update, queues it centred horizontally above the message window. ScreenSizeDialog is a Windows
 * Forms dialog that offers four resolutions and a full-screen check box, and reports width and
 * height once OK is pressed. BitmapFont reads a glyph table from an embedded resource in its
 * constructor, loads its texture in LoadContent, and draws strings glyph by glyph with its own
 * SpriteBatch between BeginDraw and EndDraw.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace App
{
	/// <summary>
	/// フェイスと、ビジュアル情報
	/// </summary>
	class FaceSprite : IGameObject, System.IDisposable
	{
		public static NullDrawable Placeholder
		{
			get { return ms_Placeholder; }
		}
		/// <summary>
		/// A shared NullDrawable exposed through Placeholder.
		/// </summary>
		static NullDrawable ms_Placeholder = new NullDrawable();

		public ActorNode Handles { get; private set; }
		ActorNode IGameObject.Components { get { return Handles; } }

		string m_Handle;

		/// <summary>
		/// インスタンス設定
		/// </summary>
		/// <param name="pass"></param>
		/// <param name="no"></param>
		public FaceSprite( string pass, int no )
		{
			Handles = new ActorNode( this );

			// The handle combines pass and a three-digit number. For example, pass "A" and no 7
			// give handle "FaceA007" and file "Faces\A007.png".
			m_Handle = string.Format( "Face{0}{1:000}", pass, no );
			TextureCache.Acquire( string.Format( "Faces\\{0}{1:000}.png", pass, no ), m_Handle );
		}

		#region デストラクタ
		/// <summary>
		/// デストラクタ
		/// </summary>
		~FaceSprite()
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
				// Releases the handle acquired in the constructor.
				TextureCache.Release( m_Handle );
				Handles.Dispose();
			}
		}
		#endregion

		#region IGameObject 実装部

		/// <summary>
		/// インターフェイス実装
		/// </summary>
		public virtual void Update()
		{
			CachedTexture face = TextureCache.GetTexture( m_Handle );
			// Requires a texture registered under "MessageWindow" to measure its height.
			int msgWinSz = TextureCache.GetTexture( "MessageWindow" ).Height2;

			// x = 256 - width/2 centres the face on 256, and y puts its bottom edge on the
			// window's top. For a 128x160 face and a 96-high window: x = 192 and y = 384-96-160 =
			// 128. The handle is passed as the text, as ChipSprite also does.
			SpriteRenderer.Instance.AddText( DrawLayer.Face, 256 - face.Width2 / 2, 384 - msgWinSz - face.Height2, 0.1f, Microsoft.Xna.Framework.Graphics.Color.White, m_Handle );
		}
		#endregion
	}

	public partial class ScreenSizeDialog : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.CheckBox checkBox1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer作成コード
		/// <summary>
		/// デザイナ サポート用のメソッドです。コードの内容を変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(94, 87);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(175, 87);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "画面サイズ";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(74, 16);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 20);
			this.comboBox1.TabIndex = 4;
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.BackColor = System.Drawing.SystemColors.Control;
			this.checkBox1.Location = new System.Drawing.Point(74, 42);
			this.checkBox1.Name = "checkBox_Fullscreen";
			this.checkBox1.Size = new System.Drawing.Size(82, 16);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "Full Screen";
			this.checkBox1.UseVisualStyleBackColor = false;
			// 
			// SizeSelectingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(262, 122);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SizeSelectingDialog";
			this.Text = "画面サイズ選択";
			this.Load += new System.EventHandler(this.SizeSelectingDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion

		public int ScreenWidth
		{
			get { return width; }
		}
		/// <summary>
		/// Width and height stay at 640x480 unless OK is pressed.
		/// </summary>
		int width = 640;
		public int ScreenHeight
		{
			get { return height; }
		}
		int height = 480;
		public bool IsFullscreen
		{
			// Read straight from the check box, so it reflects the box's state however the dialog
			// closed.
			get { return checkBox1.Checked; }
		}

		public ScreenSizeDialog()
		{
			InitializeComponent();

			comboBox1.Items.Add( "1024x768" );
			comboBox1.Items.Add( "800x600" );
			comboBox1.Items.Add( "512x384" );
			comboBox1.Items.Add( "256x192" );

			// Selecting the first item keeps SelectedItem non-null when OK is pressed.
			comboBox1.SelectedIndex = 0;
		}

		private void SizeSelectingDialog_Load( object sender, EventArgs e )
		{
		}

		private void button1_Click( object sender, EventArgs e )
		{
			// 選ばれた "WxH" を幅と高さに分ける
			string[] size = ( (string)comboBox1.SelectedItem ).Split( 'x' );
			// For example, "800x600" splits into "800" and "600", giving width 800 and height 600.
			width = int.Parse( size[ 0 ] );
			height = int.Parse( size[ 1 ] );
			Close();
		}

		private void button2_Click( object sender, EventArgs e )
		{
			// Closing on Cancel leaves width and height unchanged.
			Close();
			return;
		}
	}

	class BitmapFont : IScene, IUnloadable
	{
		/// <summary>
		/// Per-character metrics. source is the glyph's rectangle in the font texture, and the
		/// offsets shift it from the pen position.
		/// </summary>
		private class Glyph
		{
			/// <summary>
			/// 文字間隔のx
			/// </summary>
			public float advance;
			/// <summary>
			/// 文字間隔のy
			/// </summary>
			public float ascent;
			/// <summary>
			/// 文字画像
			/// </summary>
			public Microsoft.Xna.Framework.Rectangle source;
			/// <summary>
			/// 文字画像offsetのx
			/// </summary>
			public sbyte offsetX;
			/// <summary>
			/// 文字画像offsetのy
			/// </summary>
			public sbyte offsetY;
			public Glyph()
			{
			}
		};
		/// <summary>
		/// 描画優先度登録とかする
		/// </summary>
		public SceneNode Updaters
		{
			get { return m_RenderTable; }
		}

		/// <summary>
		/// 行間
		/// </summary>
		public int LineHeight
		{
			get { return m_LineHeight; }
		}

		SceneNode m_RenderTable;
		SceneNode IScene.Root { get { return Updaters; } }

		Microsoft.Xna.Framework.Graphics.Texture2D m_Texture;
		int m_FontSize;
		int m_TextureWidth;
		int m_TextureHeight;

		/// <summary>
		/// 描画データの列。
		/// </summary>
		Microsoft.Xna.Framework.Graphics.SpriteBatch m_Batch;

		/// <summary>
		/// ぴくちゃなまえ
		/// </summary>
		string m_ImageName;

		int m_LineHeight;

		/// <summary>
		/// Keyed by character and filled in the constructor in file order.
		/// </summary>
		System.Collections.Generic.Dictionary<char, Glyph> m_Glyphs;

		#region デストラクタ
		~BitmapFont()
		{
			Release( false );
			DisposeChildren( false );
		}

		public void Release()
		{
		}

		protected virtual void Release( bool disposing )
		{
		}
		#endregion

		/// <summary>
		/// 登録を抹消するメソッド
		/// </summary>
		public void Unload()
		{
			DisposeChildren( true );
			// Unload also suppresses the finalizer.
			System.GC.SuppressFinalize( this );
		}
		protected virtual void DisposeChildren( bool _fin )
		{
			if( _fin )
			{
				Updaters.Unload();	// 登録されているインスタンスを削除

			}
			else
			{
			}
		}

		public virtual void LoadContent( Microsoft.Xna.Framework.Graphics.GraphicsDevice _gp )
		{
			// m_ImageName is the resource name passed to the constructor as original. LoadContent
			// must run before any drawing, because it creates both the texture and the batch.
			System.IO.Stream fileStream = new System.IO.MemoryStream( (byte[])Resources2.ResourceManager.GetObject( m_ImageName ) );
			m_Texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromFile( _gp, fileStream );
			m_TextureWidth = m_Texture.Width;
			m_TextureHeight = m_Texture.Height;
			fileStream.Dispose();

			m_Batch = new Microsoft.Xna.Framework.Graphics.SpriteBatch( _gp );
		}
		public virtual void Initialize()
		{
			m_Batch.Dispose();

			m_Texture.Dispose();
		}

		public virtual void DeviceReset( Microsoft.Xna.Framework.Graphics.GraphicsDevice _gp )
		{
		}

		/// <summary>
		/// 描画開始
		/// </summary>
		public void BeginDraw()
		{
			// Every DrawText call must come between BeginDraw and EndDraw, because they begin and
			// end the batch.
			m_Batch.Begin( Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend );
		}

		/// <summary>
		/// 描画終了
		/// </summary>
		public void EndDraw()
		{
			m_Batch.End();
		}

		/// <summary>
		/// 描画する 文字ベース
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="c"></param>
		/// <param name="msg"></param>
		public void DrawText( ref Microsoft.Xna.Framework.Vector2 pos, ref Microsoft.Xna.Framework.Graphics.Color c, string msg )
		{
			DrawChars( ref pos, ref c, msg );
		}

		void DrawChars( ref Microsoft.Xna.Framework.Vector2 pos, ref Microsoft.Xna.Framework.Graphics.Color c, string msg )
		{
			float x = pos.X;
			float y = pos.Y;

			// '\r' is ignored and '\n' moves down one line, so "ab\r\nc" draws "c" at pos.X,
			// LineHeight below "a".
			foreach( char e in msg )
				switch( e )
				{
					case '\r':
						break;
					case '\n':
						y += m_LineHeight;
						x = pos.X;
						break;
					default:
						// The dictionary indexer throws KeyNotFoundException for a character that
						// the font does not contain.
						Glyph q = m_Glyphs[ e ];
						// The glyph is drawn at the pen position plus its signed offsets. The pen
						// then moves right by advance.
						m_Batch.Draw( m_Texture, new Microsoft.Xna.Framework.Vector2( x + q.offsetX, y + q.offsetY ), q.source, c );
						x += q.advance;
						break;
				}
		}
		/// <summary>
		/// 初期設定子
		/// </summary>
		public BitmapFont( string path, string original, int renderLayeringNo )
			: base()
		{
			m_RenderTable = new SceneNode( this, renderLayeringNo );
			m_ImageName = original;

			System.IO.Stream file = new System.IO.MemoryStream( (byte[])Resources2.ResourceManager.GetObject( path ) );
			System.IO.BinaryReader file2 = new System.IO.BinaryReader( file );
			// The first four bytes must equal this fixed value, or an exception is thrown. The
			// header is 4+1+1+2+4+4 = 16 bytes long.
			if( file2.ReadUInt32() == 5657926 )
			{
				m_LineHeight = file2.ReadByte();	// これよんどかないと…
				m_FontSize = file2.ReadByte();
				file2.ReadInt16();	// ゴミ
				int charCount = file2.ReadInt32();
				uint mapPos = file2.ReadUInt32();
				// 文字配列処理
				System.Collections.Generic.List<char> conv = new System.Collections.Generic.List<char>();
				// Character codes follow the header at two bytes each. Each pair is decoded as
				// Shift_JIS, and the first resulting char is kept.
				for( uint i = 0; i < charCount; i++ )
				{
					// ビッグエンディアンとリトルエンディアンは気にしないものとする
					conv.Add( System.Text.Encoding.GetEncoding( "Shift_JIS" ).GetString( file2.ReadBytes( 2 ) )[ 0 ] );
				}
				// シークを設定
				file.Seek( mapPos + 16, System.IO.SeekOrigin.Begin );
				// The seek is from the stream start, so mapPos is counted from the end of the
				// 16-byte header.
				file2 = new System.IO.BinaryReader( file );	// シーク後に生成しないとな

				// 文字位置処理
				m_Glyphs = new System.Collections.Generic.Dictionary<char, Glyph>();
				for( int i = 0; i < charCount; i++ )
				{
					Glyph newIn = new Glyph();
					// Each glyph record is 16 bytes: two floats, two ushorts and four signed
					// bytes. Record i belongs to character conv[i].
					newIn.advance = file2.ReadSingle();
					newIn.ascent = file2.ReadSingle();
					ushort dne_imagex = file2.ReadUInt16();
					ushort dne_imagey = file2.ReadUInt16();
					sbyte dne_imagew = file2.ReadSByte();
					sbyte dne_imageh = file2.ReadSByte();

					// Width and height are read as signed bytes, so each is limited to 127.
					newIn.source = new Microsoft.Xna.Framework.Rectangle( dne_imagex, dne_imagey, dne_imagew, dne_imageh );
					newIn.offsetX = file2.ReadSByte();
					newIn.offsetY = file2.ReadSByte();
					// Two identical characters in the table make Add throw.
					m_Glyphs.Add( conv[ i ], newIn );
				}
			}
			else
			{
				throw new System.Exception();
			}
			file.Dispose();
		}
	}
}
