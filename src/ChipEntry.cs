/*
 * Holds chip animation data. ChipEntry pairs a stack height with a ChipSprite that it owns and
 * disposes. ChipSprite keeps an ordered list of named lines, each with a frame count, and steps
 * through them with Advance. It draws the current line's name as a scaled text command through
 * SpriteRenderer, and uses that same name as a TextureCache handle when measuring. Handles
 * acquired through LoadFace are released when the sprite is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
	class ChipEntry : System.IDisposable
	{
		public ChipSprite Script
		{
			get { return m_Script; }
		}
		ChipSprite m_Script;

		/// <summary>
		/// チップの厚さ (高さの段数)
		/// </summary>
		public int Height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
		int m_Height;

		public ChipEntry()
		{
			m_Script = new ChipSprite();
		}

		~ChipEntry()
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
				// Disposing the entry disposes its sprite, which releases the sprite's texture
				// handles.
				m_Script.Dispose();
			}
		}
	}

	class ChipSprite : System.IDisposable
	{
		/// <summary>
		/// Index of the current line in m_Lines and m_Durations.
		/// </summary>
		int m_Line;
		/// <summary>
		/// Frames left before Advance moves on to the next line.
		/// </summary>
		int m_Frames;

		public Microsoft.Xna.Framework.Vector2 Origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}
		public Microsoft.Xna.Framework.Graphics.Color Tint
		{
			get { return m_Tint; }
			set { m_Tint = value; }
		}

		/// <summary>
		/// m_Durations and m_Lines are parallel lists. AddLine appends to both, so index i in one
		/// matches index i in the other.
		/// </summary>
		System.Collections.Generic.List<int> m_Durations = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<string> m_Lines = new System.Collections.Generic.List<string>();
		/// <summary>
		/// Every handle acquired by LoadFace is recorded here so that Dispose can release it.
		/// </summary>
		System.Collections.Generic.List<string> m_Handles = new System.Collections.Generic.List<string>();
		Microsoft.Xna.Framework.Vector2 m_Origin = Microsoft.Xna.Framework.Vector2.Zero;
		Microsoft.Xna.Framework.Graphics.Color m_Tint = Microsoft.Xna.Framework.Graphics.Color.White;
		DrawLayer m_Layer = DrawLayer.Chip;

		public ChipSprite()
		{
		}

		~ChipSprite()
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
				// Handles are released only on an explicit Dispose. The finalizer path passes
				// false and skips this.
				foreach( string handle in m_Handles )
					TextureCache.Release( handle );
			}
		}

		public void LoadFace( string path, string handle )
		{
			TextureCache.Acquire( path, handle );
			m_Handles.Add( handle );
		}

		public void AddLine( string name, int frames )
		{
			m_Lines.Add( name );
			m_Durations.Add( frames );
		}

		public bool SeekLine( int index )
		{
			if( index >= m_Lines.Count )
				return false;
			m_Line = index;
			// A successful seek also restarts that line's full frame count.
			m_Frames = m_Durations[ m_Line ];
			return true;
		}

		public bool Advance( int step )
		{
			bool running = true;
			// With no lines, or a step of 0, nothing changes and the result is true. Any other
			// step value counts as one frame.
			if( m_Lines.Count == 0 || step == 0 )
				return running;

			m_Frames--;
			if( m_Frames <= 0 )
			{
				m_Line++;
				while( m_Line >= m_Lines.Count )
				{
					m_Line -= m_Lines.Count;
					running = false;
				}
				m_Frames = m_Durations[ m_Line ];
			}
			return running;
		}

		public string CurrentLine()
		{
			// Returns null when no lines have been added.
			if( m_Lines.Count == 0 )
				return null;
			return m_Lines[ m_Line ];
		}

		public void DrawLine( ref Microsoft.Xna.Framework.Vector3 pos )
		{
			// Scales by the battle view's zoom when a battle scene exists, and by 1 otherwise.
			float scale = BattleScene.Current != null ? BattleScene.Current.View.Zoom : 1f;
			// Subtracting Origin makes pos the point where the sprite's origin lands. Z is passed
			// through as depth.
			SpriteRenderer.Instance.AddTextScaled( m_Layer, pos.X - m_Origin.X, pos.Y - m_Origin.Y, pos.Z, scale, m_Tint, CurrentLine() );
		}

		public int CurrentWidth()
		{
			// The line name doubles as a TextureCache handle, so these sizes come from the texture
			// registered under that name.
			return TextureCache.GetTexture( CurrentLine() ).Width2;
		}

		public int CurrentHeight()
		{
			return TextureCache.GetTexture( CurrentLine() ).Height2;
		}
	}
}
