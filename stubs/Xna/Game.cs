// Stand-in for XNA Framework 1.0 (Microsoft.Xna.Framework): Game, GameTime,
// GameServiceContainer and GraphicsDeviceManager. Game.Run shows a Windows Forms window, calls
// Update and Draw about 60 times a second on the thread that called Run, and shows the back
// buffer bitmap in the window after each Draw. A helper thread only paces the frames.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Bitmap = System.Drawing.Bitmap;
using GdiGraphics = System.Drawing.Graphics;
using GdiRectangle = System.Drawing.Rectangle;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode;
using Size = System.Drawing.Size;

namespace Microsoft.Xna.Framework
{
    /// <summary>Time of the frame being run.</summary>
    public class GameTime
    {
        private readonly TimeSpan totalGameTime;
        private readonly TimeSpan elapsedGameTime;

        public GameTime()
        {
        }

        internal GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            this.totalGameTime = totalGameTime;
            this.elapsedGameTime = elapsedGameTime;
        }

        /// <summary>Time since the first frame.</summary>
        public TimeSpan TotalGameTime
        {
            get { return totalGameTime; }
        }

        /// <summary>Time since the previous frame (1/60 s for the first).</summary>
        public TimeSpan ElapsedGameTime
        {
            get { return elapsedGameTime; }
        }
    }

    /// <summary>The game's services; the game registers none.</summary>
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type type)
        {
            return null;
        }
    }

    /// <summary>
    /// Holds the wanted back buffer size and full-screen flag, and the device that Game.Run
    /// creates from them (null before Run and after it returns).
    /// </summary>
    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            game.GraphicsManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public bool IsFullScreen { get; set; }

        public GraphicsDevice GraphicsDevice { get; internal set; }
    }

    /// <summary>
    /// The game loop. Run must be called once, from the thread that is to run the window; all
    /// the virtual methods are called on it. Exit may be called from any thread.
    /// </summary>
    public class Game : IDisposable
    {
        private static readonly TimeSpan FrameLength = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private readonly GameServiceContainer services = new GameServiceContainer();
        private volatile bool exitRequested;
        private volatile bool stopping;
        private bool running;
        private GameWindowForm form;
        private Thread pacer;
        private readonly AutoResetEvent frameDone = new AutoResetEvent(false);
        private Stopwatch clock;
        private TimeSpan lastFrame;
        private bool firstFrame;
        private ExceptionDispatchInfo failure;

        public GameServiceContainer Services
        {
            get { return services; }
        }

        internal GraphicsDeviceManager GraphicsManager { get; set; }

        /// <summary>
        /// Opens the window, creates the device, calls Initialize, then runs frames until the
        /// window is closed or Exit is called; then calls UnloadGraphicsContent(true) and returns.
        /// An exception thrown by Update or Draw ends the loop the same way and is rethrown here.
        /// </summary>
        public void Run()
        {
            if (running)
            {
                throw new InvalidOperationException("Run is already running.");
            }
            GraphicsDeviceManager manager = GraphicsManager;
            if (manager == null)
            {
                throw new InvalidOperationException("No GraphicsDeviceManager was created for this game.");
            }
            running = true;
            failure = null;
            GraphicsDevice device = null;
            try
            {
                int width = manager.PreferredBackBufferWidth;
                int height = manager.PreferredBackBufferHeight;
                device = new GraphicsDevice(width, height);
                form = new GameWindowForm(device.BackBuffer, manager.IsFullScreen, Title());
                manager.GraphicsDevice = device;

                Initialize();
                try
                {
                    if (!exitRequested)
                    {
                        clock = Stopwatch.StartNew();
                        firstFrame = true;
                        stopping = false;
                        form.FormClosed += OnFormClosed;
                        IntPtr handle = form.Handle; // BeginInvoke needs the window handle
                        pacer = new Thread(Pace);
                        pacer.IsBackground = true;
                        pacer.Name = "Game frame pacer";
                        pacer.Start(form);
                        Application.Run(form);
                    }
                }
                finally
                {
                    stopping = true;
                    if (pacer != null)
                    {
                        frameDone.Set();
                        pacer.Join(1000);
                        pacer = null;
                    }
                    if (failure == null)
                    {
                        UnloadGraphicsContent(true);
                    }
                    else
                    {
                        try
                        {
                            UnloadGraphicsContent(true);
                        }
                        catch (Exception)
                        {
                            // The first failure is the one reported.
                        }
                    }
                }
            }
            finally
            {
                manager.GraphicsDevice = null;
                if (form != null)
                {
                    form.Dispose();
                    form = null;
                }
                if (device != null)
                {
                    device.Dispose();
                }
                exitRequested = false;
                running = false;
            }
            if (failure != null)
            {
                ExceptionDispatchInfo f = failure;
                failure = null;
                f.Throw();
            }
        }

        /// <summary>Asks the loop to stop: the window closes before the next frame. Any thread.</summary>
        public void Exit()
        {
            exitRequested = true;
        }

        /// <summary>Called by Run once the device exists; this base calls LoadGraphicsContent(true).</summary>
        protected virtual void Initialize()
        {
            LoadGraphicsContent(true);
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        private static string Title()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.GetName().Name : "Game";
        }

        /// <summary>
        /// Runs on its own thread: every 1/60 s it has the window's thread run one frame
        /// (BeginInvoke) and waits until that frame is done. (A Windows Forms Timer ticks only
        /// about every 15 ms under Mono, too coarse for 60 frames a second.)
        /// </summary>
        private void Pace(object window)
        {
            Form target = (Form)window;
            Action frame = RunFrame;
            Stopwatch pace = Stopwatch.StartNew();
            TimeSpan due = TimeSpan.Zero;
            while (!stopping)
            {
                TimeSpan wait = due - pace.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                else if (-wait > FrameLength + FrameLength)
                {
                    // Far behind: restart the schedule rather than rush the missed frames.
                    due = pace.Elapsed;
                }
                due += FrameLength;
                if (stopping)
                {
                    break;
                }
                try
                {
                    target.BeginInvoke(frame);
                }
                catch (InvalidOperationException)
                {
                    break; // the window is gone
                }
                frameDone.WaitOne();
            }
        }

        /// <summary>One frame, on the window's thread: Update, then Draw and showing the back buffer.</summary>
        private void RunFrame()
        {
            try
            {
                if (stopping || form == null)
                {
                    return;
                }
                if (exitRequested)
                {
                    CloseWindow();
                    return;
                }
                TimeSpan now = clock.Elapsed;
                GameTime gameTime = new GameTime(now, firstFrame ? FrameLength : now - lastFrame);
                firstFrame = false;
                lastFrame = now;
                Update(gameTime);
                if (exitRequested)
                {
                    CloseWindow();
                    return;
                }
                Draw(gameTime);
                form.Present();
            }
            catch (Exception ex)
            {
                failure = ExceptionDispatchInfo.Capture(ex);
                CloseWindow();
            }
            finally
            {
                frameDone.Set();
            }
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            stopping = true;
            frameDone.Set();
        }

        private void CloseWindow()
        {
            stopping = true;
            form.Close();
        }
    }

    /// <summary>The game window: shows the back buffer, stretched to the client area, and feeds key events to Keyboard.</summary>
    internal sealed class GameWindowForm : Form
    {
        private readonly Bitmap backBuffer;

        public GameWindowForm(Bitmap backBuffer, bool fullScreen, string title)
        {
            this.backBuffer = backBuffer;
            Text = title;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            KeyPreview = true;
            if (fullScreen)
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                Bounds = Screen.PrimaryScreen.Bounds;
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
                StartPosition = FormStartPosition.CenterScreen;
                ClientSize = new Size(backBuffer.Width, backBuffer.Height);
            }
        }

        /// <summary>Draws the back buffer into the window now.</summary>
        public void Present()
        {
            if (!Visible || IsDisposed)
            {
                return;
            }
            using (GdiGraphics g = CreateGraphics())
            {
                DrawBackBuffer(g);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawBackBuffer(e.Graphics);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Input.Keyboard.SetFormsKeyState(e.KeyCode, true);
            e.Handled = true;
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Input.Keyboard.SetFormsKeyState(e.KeyCode, false);
            e.Handled = true;
            base.OnKeyUp(e);
        }

        /// <summary>Whole-bitmap draws, so that Mono stretches with nearest neighbour.</summary>
        private void DrawBackBuffer(GdiGraphics g)
        {
            Size client = ClientSize;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.DrawImage(backBuffer, new GdiRectangle(0, 0, client.Width, client.Height));
        }
    }
}
