// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Graphics): Color, the graphics enums,
// GraphicsDevice and RenderTarget2D. Every surface (back buffer, render target, texture) is a
// System.Drawing bitmap in 32bpp premultiplied ARGB; the device draws into the bitmap of its
// current target.
using System;
using Bitmap = System.Drawing.Bitmap;
using CompositingMode = System.Drawing.Drawing2D.CompositingMode;
using CompositingQuality = System.Drawing.Drawing2D.CompositingQuality;
using GdiColor = System.Drawing.Color;
using GdiGraphics = System.Drawing.Graphics;
using GdiRectangle = System.Drawing.Rectangle;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
using SolidBrush = System.Drawing.SolidBrush;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A colour of four bytes, straight (not premultiplied) alpha.</summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private readonly byte r;
        private readonly byte g;
        private readonly byte b;
        private readonly byte a;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }
        public byte A { get { return a; } }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }

        internal uint Packed
        {
            get { return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }
        }

        internal GdiColor ToGdi()
        {
            return GdiColor.FromArgb(a, r, g, b);
        }

        public bool Equals(Color other)
        {
            return Packed == other.Packed;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return (int)Packed;
        }

        public override string ToString()
        {
            return "{R:" + r + " G:" + g + " B:" + b + " A:" + a + "}";
        }

        public static bool operator ==(Color x, Color y)
        {
            return x.Packed == y.Packed;
        }

        public static bool operator !=(Color x, Color y)
        {
            return x.Packed != y.Packed;
        }
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4,
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        /// <summary>Drawn as AlphaBlend here: System.Drawing has no additive blending.</summary>
        Additive,
    }

    public enum SpriteSortMode
    {
        Immediate,
        Deferred,
        Texture,
        BackToFront,
        FrontToBack,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    public enum SurfaceFormat
    {
        Color = 1,
    }

    public enum SpriteEffects
    {
        None = 0,
    }

    /// <summary>The size of the back buffer.</summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
    }

    /// <summary>
    /// Draws into the back buffer bitmap or into the bitmap of the current render target.
    /// Created by Game.Run; all its use belongs on the thread that runs the game.
    /// </summary>
    public class GraphicsDevice : IDisposable
    {
        private readonly Surface backBuffer;
        private readonly PresentationParameters presentationParameters;
        private RenderTarget2D renderTarget;
        private bool disposed;

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            backBuffer = new Surface(backBufferWidth, backBufferHeight);
            presentationParameters = new PresentationParameters();
            presentationParameters.BackBufferWidth = backBufferWidth;
            presentationParameters.BackBufferHeight = backBufferHeight;
        }

        public PresentationParameters PresentationParameters
        {
            get { return presentationParameters; }
        }

        internal Bitmap BackBuffer
        {
            get { return backBuffer.Bitmap; }
        }

        /// <summary>The surface that draws go to: the render target if one is set, else the back buffer.</summary>
        internal Surface Target
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException("GraphicsDevice");
                }
                return renderTarget != null ? renderTarget.Surface : backBuffer;
            }
        }

        /// <summary>Fills the whole current target with the colour (alpha too).</summary>
        public void Clear(Color color)
        {
            Target.Graphics.Clear(color.ToGdi());
        }

        /// <summary>
        /// Fills the given regions (the whole target when null) of the current target with the
        /// colour when options include Target; there is no depth or stencil buffer.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil, Rectangle[] regions)
        {
            if ((options & ClearOptions.Target) == 0)
            {
                return;
            }
            if (regions == null)
            {
                Clear(color);
                return;
            }
            GdiGraphics g = Target.Graphics;
            CompositingMode previous = g.CompositingMode;
            g.CompositingMode = CompositingMode.SourceCopy;
            using (SolidBrush brush = new SolidBrush(color.ToGdi()))
            {
                foreach (Rectangle r in regions)
                {
                    g.FillRectangle(brush, r.X, r.Y, r.Width, r.Height);
                }
            }
            g.CompositingMode = previous;
        }

        /// <summary>Makes the target the one draws go to; null is the back buffer. Only index 0 exists.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            CheckIndex(renderTargetIndex);
            if (renderTarget != null && renderTarget.IsDisposed)
            {
                throw new ObjectDisposedException("RenderTarget2D");
            }
            this.renderTarget = renderTarget;
        }

        /// <summary>Copies what was drawn into the current render target into its texture.</summary>
        public void ResolveRenderTarget(int renderTargetIndex)
        {
            CheckIndex(renderTargetIndex);
            if (renderTarget != null)
            {
                renderTarget.Resolve();
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                renderTarget = null;
                backBuffer.Dispose();
            }
        }

        private static void CheckIndex(int renderTargetIndex)
        {
            if (renderTargetIndex != 0)
            {
                throw new ArgumentOutOfRangeException("renderTargetIndex", "Only render target index 0 is supported.");
            }
        }
    }

    /// <summary>
    /// A surface to draw into. Its texture (GetTexture) shows what was drawn into it as of the
    /// last GraphicsDevice.ResolveRenderTarget; before that it is transparent black.
    /// </summary>
    public class RenderTarget2D : IDisposable
    {
        private Surface surface;
        private Texture2D texture;
        private readonly int width;
        private readonly int height;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "Width and height must be positive.");
            }
            this.width = width;
            this.height = height;
            surface = new Surface(width, height);
            texture = new Texture2D(Surface.NewBitmap(width, height));
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        internal bool IsDisposed
        {
            get { return surface == null; }
        }

        internal Surface Surface
        {
            get
            {
                if (surface == null)
                {
                    throw new ObjectDisposedException("RenderTarget2D");
                }
                return surface;
            }
        }

        /// <summary>The same texture object every call; its pixels change at each resolve.</summary>
        public Texture2D GetTexture()
        {
            if (surface == null)
            {
                throw new ObjectDisposedException("RenderTarget2D");
            }
            return texture;
        }

        internal void Resolve()
        {
            Surface.Graphics.Flush();
            using (GdiGraphics g = GdiGraphics.FromImage(texture.Bitmap))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(surface.Bitmap, new GdiRectangle(0, 0, width, height));
            }
            texture.PixelsChanged();
        }

        public void Dispose()
        {
            if (surface != null)
            {
                surface.Dispose();
                surface = null;
                texture.Dispose();
            }
        }
    }

    /// <summary>A bitmap with a Graphics kept open for drawing into it.</summary>
    internal sealed class Surface : IDisposable
    {
        public readonly Bitmap Bitmap;
        public readonly GdiGraphics Graphics;

        public Surface(int width, int height)
        {
            Bitmap = NewBitmap(width, height);
            Graphics = GdiGraphics.FromImage(Bitmap);
            Graphics.Clear(GdiColor.FromArgb(0, 0, 0, 0));
            Setup(Graphics);
        }

        public static Bitmap NewBitmap(int width, int height)
        {
            return new Bitmap(width, height, PixelFormat.Format32bppPArgb);
        }

        /// <summary>Pixel-exact settings: no smoothing, nearest neighbour when scaled.</summary>
        private static void Setup(GdiGraphics g)
        {
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.SmoothingMode = SmoothingMode.None;
        }

        public void Dispose()
        {
            Graphics.Dispose();
            Bitmap.Dispose();
        }
    }
}
