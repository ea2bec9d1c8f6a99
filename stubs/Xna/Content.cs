// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework.Content): a ContentManager that only
// holds its service provider; the game loads nothing through it.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        private readonly IServiceProvider serviceProvider;

        public ContentManager(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            this.serviceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        /// <summary>Nothing is loaded through this manager, so there is nothing to release.</summary>
        public void Unload()
        {
        }

        public void Dispose()
        {
            Unload();
        }
    }
}
