/*
 * Singleton bitmap font built from fixed font resource names with the large capacity setting; its
 * disposal simply defers to the base class.
 */
using Microsoft.Xna.Framework.Content;

namespace App
{
    internal class FontContent : BitmapFont
    {
        public static FontContent Instance
        {
            get { return instance; }
        }

        public FontContent()
            : base("font_fuv", "font0_dds", Capacities.LargeCapacity)
        {
        }
        
        override protected void DisposeChildren(bool flag)
        {
            base.DisposeChildren(flag);
        }

        private static FontContent instance = new FontContent();
    }
}
