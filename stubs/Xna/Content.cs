// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Content): a ContentManager; the game
// loads nothing through it.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider)
        {
        }

        /// <summary>Nothing is loaded through this manager, so there is nothing to release.</summary>
        public void Unload()
        {
        }
    }
}
