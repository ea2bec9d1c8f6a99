/*
 * Deferred draw commands: each subclass records its parameters at construction and draws later
 * through Draw. All share a kind and a DrawLayer, and CompareTo orders them by layer value, so a
 * sort puts lower layers first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	abstract class DrawCommand : IComparable
	{
		DrawLayer layer_;
		DrawKind type_;
		
    	public DrawCommand(DrawKind typ, DrawLayer lay)
		{
    		type_ = typ;
    		layer_ = lay;
		}
		
		public DrawKind Kind
		{
			get
			{
				return type_;
			}
		}
		
		public DrawLayer Layer
		{
			get
			{
				return layer_;
			}
		}
		
		public virtual int CompareTo(object obj)
		{
			return this.Layer.CompareTo(((DrawCommand)obj).Layer);
		}
		
		public abstract void Draw(GraphicsDevice graphicsDevice);
	}
	
	class FillCommand : DrawCommand
	{
		Color color;
		
		public FillCommand(DrawLayer lay, Color col) : base(DrawKind.Fill, lay)
		{
			color = col;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice)
		{
			// Clears the entire current render target, wiping anything already drawn to it.
			graphicsDevice.Clear(color);
		}
	}
	
	class RectCommand : DrawCommand
	{
		int x;
		int y;
		int w;
		int h;
		Color col;
		public RectCommand(DrawLayer lay, int x, int y, int w, int h, Color col) : base(DrawKind.Rect, lay)
		{
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.col = col;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice)
		{
			// Clears only the given rectangle of the color target, leaving depth and stencil
			// untouched.
			graphicsDevice.Clear(ClearOptions.Target, col, 0f, 0, new Rectangle[] { new Rectangle(x, y, w, h) });
		}
	}
	
	class TextCommand : DrawCommand
	{
		Vector2 position;
		float depth;
		Color color;
		string key;
		bool mask;
		public TextCommand(DrawLayer lay, float x, float y, float d, Color col, string key, bool mask) : base(DrawKind.Text, lay)
		{
			this.position = new Vector2(x,y);
			this.depth = d;
			this.color = col;
			this.key = key;
			this.mask = mask;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice)
		{
			// Looks the texture up by key at draw time and draws it unscaled and unrotated from
			// its top-left origin.
			CachedTexture texture = TextureCache.GetTexture(key);
			Vector2 pos = position;
			Vector2 origin = Vector2.Zero;
			Vector2 scaling = new Vector2(1f,1f);
			texture.Draw(ref pos, depth, ref origin, ref scaling, 0.0f, ref color);
		}
	}
	
	class ScaledTextCommand : DrawCommand
	{
		Vector2 position;
		float depth;
		float scale;
		Color color;
		string key;
		bool mask;
		public ScaledTextCommand(DrawLayer lay, float x, float y, float d, float s, Color col, string key, bool mask) : base(DrawKind.Text, lay)
		{
			// Scales the position about (256,192); for example, x = 0 with s = 0.5 gives
			// (0-256)*0.5+256 = 128.
			this.position = new Vector2((x-256f)*s+256f,(y-192f)*s+192f);
			this.depth = d;
			this.scale = s;
			this.color = col;
			this.key = key;
			this.mask = mask;
		}
		
		public override void Draw(GraphicsDevice graphicsDevice)
		{
			CachedTexture texture = TextureCache.GetTexture(key);
			Vector2 pos = position;
			Vector2 origin = new Vector2(0,0);
			// The same factor scales the texture uniformly, matching the shifted position.
			Vector2 scaling = new Vector2(scale,scale);
			texture.Draw(ref pos, depth, ref origin, ref scaling, 0.0f, ref color);
		}
	}
}
