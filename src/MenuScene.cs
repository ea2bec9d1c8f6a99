/*
 * Singleton scene whose only state is a root SceneNode. LoadContent, Initialize and DeviceReset
 * are empty virtual hooks, and unloading on the explicit path unloads the root node. The private
 * constructor leaves Instance as the only object.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace App
{
    internal class MenuScene : IScene, IUnloadable
    {
        public static MenuScene Instance
        {
            get { return instance; }
        }

        public SceneNode Components
        {
            get { return components; }
        }

        SceneNode IScene.Root
        {
            get { return components; }
        }

        private MenuScene(): base()
        {
            components = new SceneNode(this, 0);
        }

        ~MenuScene()
        {
            Unload(false);
        }

        public void Unload()
        {
            Unload(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the finalizer path nothing is unloaded, because the node tree may already be
        /// finalized.
        /// </summary>
        virtual protected void Unload(bool flag)
        {
            if (flag == true)
            {
                Components.Unload();
            }
        }

        public virtual void LoadContent(GraphicsDevice graphicsDevice)
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void DeviceReset(GraphicsDevice graphicsDevice)
        {
        }

        private SceneNode components;
        private static MenuScene instance = new MenuScene();
    }
}
