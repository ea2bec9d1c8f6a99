// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Graphics.Texture2D): an image held
// as a System.Drawing bitmap (32bpp premultiplied ARGB), loaded from a file or a stream, or
// owned by a render target.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Bitmap = System.Drawing.Bitmap;
using CompositingMode = System.Drawing.Drawing2D.CompositingMode;
using GdiGraphics = System.Drawing.Graphics;
using GdiRectangle = System.Drawing.Rectangle;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using Image = System.Drawing.Image;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>An image that sprites can be drawn from.</summary>
    public class Texture2D : IDisposable
    {
        /// <summary>At most this many pixels of areas are kept per texture, then they are dropped.</summary>
        private const long AreaPixelBudget = 4L * 1024 * 1024;
        private const int AreaCountBudget = 1024;
        private static int lastId;
        private readonly int width;
        private readonly int height;
        private readonly int id;
        private Bitmap bitmap;
        private int[] pixels;
        private Dictionary<AreaKey, Bitmap> areas;
        private long areaPixels;

        internal Texture2D(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            width = bitmap.Width;
            height = bitmap.Height;
            id = System.Threading.Interlocked.Increment(ref lastId);
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>Sort key for SpriteSortMode.Texture.</summary>
        internal int Id
        {
            get { return id; }
        }

        internal Bitmap Bitmap
        {
            get
            {
                if (bitmap == null)
                {
                    throw new ObjectDisposedException("Texture2D");
                }
                return bitmap;
            }
        }

        /// <summary>
        /// Loads an image file (PNG, BMP, JPEG...). Backslashes in the path are taken as '/';
        /// a relative path is relative to the current directory.
        /// </summary>
        public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }
            string path = filename.Replace('\\', '/');
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Texture file not found: " + path, path);
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return FromFile(graphicsDevice, stream);
            }
        }

        /// <summary>Loads an image (PNG bytes, or any format System.Drawing reads) from a stream.</summary>
        public static Texture2D FromFile(GraphicsDevice graphicsDevice, Stream textureStream)
        {
            if (textureStream == null)
            {
                throw new ArgumentNullException("textureStream");
            }
            using (Image image = Image.FromStream(textureStream))
            {
                Bitmap copy = Surface.NewBitmap(image.Width, image.Height);
                using (GdiGraphics g = GdiGraphics.FromImage(copy))
                {
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImage(image, new GdiRectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                }
                return new Texture2D(copy);
            }
        }

        /// <summary>
        /// A bitmap of exactly the w x h area at x, y (pixels outside the texture transparent),
        /// tinted by the colour unless it is white. Kept for the next draw of the same area and
        /// colour until the texture changes, or until too many pixels are kept.
        /// Tinting is done by hand: System.Drawing's colour matrix (ImageAttributes) recolours
        /// the whole texture on each draw under Mono, far too slow for glyphs of a font sheet.
        /// </summary>
        internal Bitmap GetArea(int x, int y, int w, int h, Color color)
        {
            AreaKey key = new AreaKey(x, y, w, h, color.Packed);
            if (areas == null)
            {
                areas = new Dictionary<AreaKey, Bitmap>();
            }
            Bitmap area;
            if (areas.TryGetValue(key, out area))
            {
                return area;
            }
            if (areaPixels + (long)w * h > AreaPixelBudget || areas.Count >= AreaCountBudget)
            {
                DisposeAreas();
                areas = new Dictionary<AreaKey, Bitmap>();
            }
            area = color == Color.White ? CopyArea(x, y, w, h) : TintArea(x, y, w, h, color);
            areas.Add(key, area);
            areaPixels += (long)w * h;
            return area;
        }

        /// <summary>Called when the bitmap's content changed.</summary>
        internal void PixelsChanged()
        {
            pixels = null;
            DisposeAreas();
        }

        public void Dispose()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
                pixels = null;
                DisposeAreas();
            }
        }

        private Bitmap CopyArea(int x, int y, int w, int h)
        {
            Bitmap area = Surface.NewBitmap(w, h);
            using (GdiGraphics g = GdiGraphics.FromImage(area))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(Bitmap, new GdiRectangle(0, 0, w, h), x, y, w, h, GraphicsUnit.Pixel);
            }
            return area;
        }

        private Bitmap TintArea(int sx, int sy, int w, int h, Color color)
        {
            if (pixels == null)
            {
                pixels = ReadPixels(Bitmap);
            }
            // Premultiplied: colour channels scale by tint * alpha / 65025, alpha by alpha / 255.
            int a = color.A;
            int[] tableA = new int[256];
            int[] tableR = new int[256];
            int[] tableG = new int[256];
            int[] tableB = new int[256];
            for (int v = 0; v < 256; v++)
            {
                tableA[v] = (v * a + 127) / 255;
                tableR[v] = (v * color.R * a + 32512) / 65025;
                tableG[v] = (v * color.G * a + 32512) / 65025;
                tableB[v] = (v * color.B * a + 32512) / 65025;
            }
            int x0 = Math.Max(0, -sx);
            int x1 = Math.Min(w, width - sx);
            int[] row = new int[w];
            Bitmap area = Surface.NewBitmap(w, h);
            var data = area.LockBits(new GdiRectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    int ty = sy + y;
                    if (ty >= 0 && ty < height)
                    {
                        int i = ty * width + sx + x0;
                        for (int x = x0; x < x1; x++, i++)
                        {
                            int p = pixels[i];
                            row[x] = p == 0 ? 0 : (tableA[(p >> 24) & 0xff] << 24) | (tableR[(p >> 16) & 0xff] << 16) | (tableG[(p >> 8) & 0xff] << 8) | tableB[p & 0xff];
                        }
                    }
                    else
                    {
                        Array.Clear(row, 0, w);
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, w);
                }
            }
            finally
            {
                area.UnlockBits(data);
            }
            return area;
        }

        private void DisposeAreas()
        {
            if (areas != null)
            {
                foreach (Bitmap area in areas.Values)
                {
                    area.Dispose();
                }
                areas = null;
            }
            areaPixels = 0;
        }

        private static int[] ReadPixels(Bitmap bitmap)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;
            int[] result = new int[w * h];
            var data = bitmap.LockBits(new GdiRectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, result, y * w, w);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return result;
        }

        private struct AreaKey : IEquatable<AreaKey>
        {
            private readonly int x;
            private readonly int y;
            private readonly int w;
            private readonly int h;
            private readonly uint color;

            public AreaKey(int x, int y, int w, int h, uint color)
            {
                this.x = x;
                this.y = y;
                this.w = w;
                this.h = h;
                this.color = color;
            }

            public bool Equals(AreaKey other)
            {
                return x == other.x && y == other.y && w == other.w && h == other.h && color == other.color;
            }

            public override bool Equals(object obj)
            {
                return obj is AreaKey && Equals((AreaKey)obj);
            }

            public override int GetHashCode()
            {
                return (((x * 31 + y) * 31 + w) * 31 + h) * 31 + (int)color;
            }
        }
    }
}
