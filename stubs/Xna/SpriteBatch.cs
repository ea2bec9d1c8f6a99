// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Graphics.SpriteBatch): queues sprite
// draws between Begin and End and draws them with System.Drawing onto the device's current
// target at End (at once in Immediate mode), in the order the sort mode gives.
using System;
using System.Collections.Generic;
using Bitmap = System.Drawing.Bitmap;
using CompositingMode = System.Drawing.Drawing2D.CompositingMode;
using GdiGraphics = System.Drawing.Graphics;
using GraphicsState = System.Drawing.Drawing2D.GraphicsState;
using RectangleF = System.Drawing.RectangleF;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Draws textures: AlphaBlend (and Additive, drawn the same) blends over the target, None
    /// replaces the target's pixels. The colour is a tint: each channel, alpha too, is multiplied
    /// by colour / 255. A sprite covers position - origin * scale, of size source size * scale,
    /// rotated by rotation (radians) about position.
    /// </summary>
    public class SpriteBatch : IDisposable
    {
        private struct Item
        {
            public Texture2D Texture;
            public int SourceX;
            public int SourceY;
            public int SourceWidth;
            public int SourceHeight;
            public float X;        // position
            public float Y;
            public float OffsetX;  // top left corner relative to position (-origin * scale)
            public float OffsetY;
            public float Width;    // drawn size
            public float Height;
            public float Rotation;
            public Color Color;
            public float Depth;
            public int Sequence;
        }

        private sealed class ItemComparer : IComparer<Item>
        {
            public SpriteSortMode Mode;

            public int Compare(Item a, Item b)
            {
                int c = 0;
                switch (Mode)
                {
                    case SpriteSortMode.FrontToBack:
                        c = a.Depth.CompareTo(b.Depth);
                        break;
                    case SpriteSortMode.BackToFront:
                        c = b.Depth.CompareTo(a.Depth);
                        break;
                    case SpriteSortMode.Texture:
                        c = a.Texture.Id.CompareTo(b.Texture.Id);
                        break;
                }
                return c != 0 ? c : a.Sequence.CompareTo(b.Sequence);
            }
        }

        private readonly GraphicsDevice device;
        private readonly ItemComparer comparer = new ItemComparer();
        private Item[] items = new Item[64];
        private int count;
        private bool inBeginEnd;
        private SpriteBlendMode blendMode;
        private SpriteSortMode sortMode;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            device = graphicsDevice;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        /// <summary>
        /// The stateMode argument is ignored in this stub, whereas XNA's SaveStateMode.SaveState
        /// saves the device's render states at Begin and restores them at End. Here nothing is
        /// saved, and End only sets the compositing mode back to SourceOver.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (inBeginEnd)
            {
                throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            }
            inBeginEnd = true;
            this.blendMode = blendMode;
            this.sortMode = sortMode;
            count = 0;
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, position, sourceRectangle, color, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            CheckDraw(texture);
            Item item = new Item();
            item.Texture = texture;
            item.SourceWidth = texture.Width;
            item.SourceHeight = texture.Height;
            item.X = destinationRectangle.X;
            item.Y = destinationRectangle.Y;
            item.Width = destinationRectangle.Width;
            item.Height = destinationRectangle.Height;
            item.Color = color;
            Add(ref item);
        }

        /// <summary>
        /// The effects argument is ignored in this stub, so sprites are never mirrored. In XNA,
        /// SpriteEffects.FlipHorizontally and FlipVertically draw the sprite flipped.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            CheckDraw(texture);
            Item item = new Item();
            item.Texture = texture;
            if (sourceRectangle.HasValue)
            {
                Rectangle s = sourceRectangle.Value;
                item.SourceX = s.X;
                item.SourceY = s.Y;
                item.SourceWidth = s.Width;
                item.SourceHeight = s.Height;
            }
            else
            {
                item.SourceWidth = texture.Width;
                item.SourceHeight = texture.Height;
            }
            item.X = position.X;
            item.Y = position.Y;
            item.OffsetX = -origin.X * scale.X;
            item.OffsetY = -origin.Y * scale.Y;
            item.Width = item.SourceWidth * scale.X;
            item.Height = item.SourceHeight * scale.Y;
            item.Rotation = rotation;
            item.Color = color;
            item.Depth = layerDepth;
            Add(ref item);
        }

        public void End()
        {
            if (!inBeginEnd)
            {
                throw new InvalidOperationException("End was called without Begin.");
            }
            inBeginEnd = false;
            if (count == 0)
            {
                return;
            }
            if (sortMode != SpriteSortMode.Deferred && sortMode != SpriteSortMode.Immediate)
            {
                comparer.Mode = sortMode;
                Array.Sort(items, 0, count, comparer);
            }
            GdiGraphics g = device.Target.Graphics;
            SetBlend(g);
            try
            {
                for (int i = 0; i < count; i++)
                {
                    DrawItem(g, ref items[i]);
                }
            }
            finally
            {
                g.CompositingMode = CompositingMode.SourceOver;
                Array.Clear(items, 0, count);
                count = 0;
            }
        }

        public void Dispose()
        {
            Array.Clear(items, 0, items.Length);
            count = 0;
        }

        private void CheckDraw(Texture2D texture)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (!inBeginEnd)
            {
                throw new InvalidOperationException("Draw was called outside Begin and End.");
            }
        }

        private void Add(ref Item item)
        {
            if (sortMode == SpriteSortMode.Immediate)
            {
                GdiGraphics g = device.Target.Graphics;
                SetBlend(g);
                try
                {
                    DrawItem(g, ref item);
                }
                finally
                {
                    g.CompositingMode = CompositingMode.SourceOver;
                }
                return;
            }
            if (count == items.Length)
            {
                Array.Resize(ref items, items.Length * 2);
            }
            item.Sequence = count;
            items[count++] = item;
        }

        private void SetBlend(GdiGraphics g)
        {
            g.CompositingMode = blendMode == SpriteBlendMode.None ? CompositingMode.SourceCopy : CompositingMode.SourceOver;
        }

        /// <summary>
        /// Always draws a whole bitmap: the texture's, or a kept copy of exactly the source area
        /// (tinted if need be). System.Drawing under Mono draws part of a bitmap bilinearly,
        /// blending in pixels from outside it, and more slowly; a whole bitmap it draws with
        /// nearest neighbour.
        /// </summary>
        private void DrawItem(GdiGraphics g, ref Item item)
        {
            int sw = item.SourceWidth;
            int sh = item.SourceHeight;
            if (item.Width == 0f || item.Height == 0f || sw <= 0 || sh <= 0)
            {
                return;
            }
            Texture2D texture = item.Texture;
            float left = item.X + item.OffsetX;
            float top = item.Y + item.OffsetY;
            Bitmap image;
            if (item.Color != Color.White)
            {
                if (item.Color.A == 0 && blendMode != SpriteBlendMode.None)
                {
                    return; // fully transparent: blending it changes nothing
                }
                image = texture.GetArea(item.SourceX, item.SourceY, sw, sh, item.Color);
            }
            else if (item.SourceX == 0 && item.SourceY == 0 && sw == texture.Width && sh == texture.Height)
            {
                image = texture.Bitmap;
            }
            else
            {
                image = texture.GetArea(item.SourceX, item.SourceY, sw, sh, Color.White);
            }
            // With SourceCopy (blend None), Mono replaces the whole target outside a whole-bitmap
            // draw too, unless clipped to it.
            bool clip = blendMode == SpriteBlendMode.None;
            if (item.Rotation == 0f)
            {
                RectangleF dest = new RectangleF(left, top, item.Width, item.Height);
                if (clip)
                {
                    g.SetClip(dest);
                }
                g.DrawImage(image, dest);
                if (clip)
                {
                    g.ResetClip();
                }
            }
            else
            {
                GraphicsState state = g.Save();
                g.TranslateTransform(item.X, item.Y);
                g.RotateTransform(item.Rotation * (float)(180.0 / Math.PI));
                RectangleF dest = new RectangleF(item.OffsetX, item.OffsetY, item.Width, item.Height);
                if (clip)
                {
                    g.SetClip(dest);
                }
                g.DrawImage(image, dest);
                g.Restore(state);
            }
        }
    }
}
