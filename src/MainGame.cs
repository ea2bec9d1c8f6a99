/*
 * Hosts the game loop. The constructor creates the graphics and content managers at a 1024x768
 * preferred size. Initialize registers the shared singletons with SceneManager's Disposables and
 * Updaters lists, loads the shader effect and creates the SpriteBatch. Update runs every
 * registered disposable's update. Draw renders the scene tree, the queued sprites and the queued
 * text into the canvas render target, resolves it, and then draws to the back buffer. The graphics
 * content hooks give the device to TextureCache and to the scene tree, and take it back away.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace App
{
    internal class MainGame : Game, IDisposable
    {
        public static MainGame Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// Static access goes through Instance, so Instance must be assigned before any code reads
        /// Content.
        /// </summary>
        public static ContentManager Content
        {
            get { return Instance.content; }
        }

        public int BackBufferWidth
        {
            get { return graphics.PreferredBackBufferWidth; }
            set { graphics.PreferredBackBufferWidth = value; }
        }

        public int BackBufferHeight
        {
            get { return graphics.PreferredBackBufferHeight; }
            set { graphics.PreferredBackBufferHeight = value; }
        }

        public bool IsFullScreen
        {
            get { return graphics.IsFullScreen; }
            set { graphics.IsFullScreen = value; }
        }

        public MainGame()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            // These are preferred sizes, applied by the GraphicsDeviceManager when it creates the
            // device.
            graphics.PreferredBackBufferWidth = DefaultWidth;
            graphics.PreferredBackBufferHeight = DefaultHeight;
            ready = true;
        }

        void IDisposable.Dispose()
        {
            base.Dispose();
        }

        protected override void Initialize()
        {
            // Registration happens before base.Initialize, which in XNA leads to
            // LoadGraphicsContent. This lets LoadContentTree reach the nodes attached here.
            SceneManager.Instance.Disposables.Attach(CanvasScene.Instance, ItemSizes.Level8);
            SceneManager.Instance.Disposables.Attach(SpriteRenderer.Instance, ItemSizes.Level7);
            SceneManager.Instance.Disposables.Attach(Player.Instance, ItemSizes.Level2);
            SceneManager.Instance.Disposables.Attach(KeyboardInput.Instance, ItemSizes.Level6);
            SceneManager.Instance.Disposables.Attach(PerformanceMonitor.Instance, ItemSizes.Level20);

            SceneManager.Instance.Updaters.AttachOwner(CanvasScene.Instance);
            SceneManager.Instance.Updaters.AttachOwner(MenuScene.Instance);
            SceneManager.Instance.Updaters.AttachOwner(FontContent.Instance);
            SceneManager.Instance.Updaters.AttachOwner(Player.Instance);

            SimpleTexShader.Instance.LoadEffect(content);

            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            base.Initialize();
        }

        /// <summary>
        /// TextureCache gets the device before the scene tree loads, so nodes can fetch textures
        /// while loading.
        /// </summary>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            TextureCache.SetDevice(graphics.GraphicsDevice);
            SceneManager.Instance.Updaters.LoadContentTree(graphics.GraphicsDevice);
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            SceneManager.Instance.Updaters.UnloadContentTree();
            TextureCache.ClearDevice();

            // unloadAllContent is true only when all content is being released, not just device
            // resources, so only then are ContentManager assets dropped.
            if (unloadAllContent)
            {
                content.Unload();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            // Game logic updates through the Disposables list, while the Updaters list is used for
            // content loading and drawing.
            SceneManager.Instance.Disposables.UpdateAll();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Everything up to the resolve is rendered into the canvas target instead of the back
            // buffer.
            graphics.GraphicsDevice.SetRenderTarget(0, CanvasScene.Instance.RenderTargets.Canvas.RenderTarget);
            SceneManager.Instance.Updaters.DrawTree(graphics.GraphicsDevice);

            // Sprites queued with SpriteRenderer during Update are drawn inside a single
            // alpha-blended batch sorted by depth.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
            SpriteRenderer.Instance.DrawAll(graphics.GraphicsDevice);
            spriteBatch.End();

            TextRenderer.Instance.FlushDrawQueue(graphics.GraphicsDevice);
            // Resolving makes the canvas contents available as a texture before the target is
            // switched away.
            graphics.GraphicsDevice.ResolveRenderTarget(0);

            // Returns to the back buffer, clears it to the canvas clear colour, then calls ye and
            // qn with the device.
            graphics.GraphicsDevice.SetRenderTarget(0, null);
            graphics.GraphicsDevice.Clear(CanvasScene.Instance.ClearColor);
            CanvasScene.Instance.ye(graphics.GraphicsDevice);
            Player.Instance.qn(graphics.GraphicsDevice);

            base.Draw(gameTime);
        }

        private static MainGame instance;
        private static readonly int DefaultWidth = 1024;
        private static readonly int DefaultHeight = 768;
        private GraphicsDeviceManager graphics;
        private ContentManager content;
        private SpriteBatch spriteBatch;
        private bool ready;
    }
}
