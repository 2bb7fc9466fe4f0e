// Stand-in for Microsoft's XNA framework: the game, its window and its graphics device manager.
// The window is a WinForms form; Run creates the device, initialises the game and runs the
// WinForms message loop, calling Update and Draw about 60 times a second until Exit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> m_Services = new Dictionary<Type, object>();
        /// <summary>
        /// A second service of the same type replaces the first here; XNA's container throws an
        /// ArgumentException instead.
        /// </summary>
        public void AddService(Type p_Type, object p_Provider) { m_Services[p_Type] = p_Provider; }
        public object GetService(Type p_Type) { object l_S; return m_Services.TryGetValue(p_Type, out l_S) ? l_S : null; }
    }

    public class GameWindow
    {
        internal Form m_Form;
        private bool m_AllowUserResizing;

        internal GameWindow(Form p_Form) { m_Form = p_Form; }

        public IntPtr Handle { get { return m_Form.Handle; } }

        public bool AllowUserResizing
        {
            get { return m_AllowUserResizing; }
            set
            {
                m_AllowUserResizing = value;
                m_Form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }
    }

    public class GraphicsDeviceManager : Graphics.IGraphicsDeviceService
    {
        private Game m_Game;
        /// <summary>
        /// XNA 4.0 defaults the back buffer to 800 by 480; this stub starts at 800 by 600.
        /// </summary>
        public int PreferredBackBufferWidth = 800;
        public int PreferredBackBufferHeight = 600;
        public GraphicsDevice GraphicsDevice { get; private set; }

        public GraphicsDeviceManager(Game p_Game)
        {
            m_Game = p_Game;
            m_Game.m_GraphicsManager = this;
            m_Game.Services.AddService(typeof(Graphics.IGraphicsDeviceService), this);
        }

        internal void CreateDevice()
        {
            PresentationParameters l_Params = new PresentationParameters();
            l_Params.DeviceWindowHandle = m_Game.Window.Handle;
            GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.Reach, l_Params);
            ApplyChanges();
        }

        /// <summary>Resizes the back buffer and the viewport to the preferred size.</summary>
        public void ApplyChanges()
        {
            if (GraphicsDevice == null)
                return;
            GraphicsDevice.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            GraphicsDevice.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDevice.Reset();
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager m_GraphicsManager;
        private Form m_Form = new GameForm();
        private volatile bool m_ExitRequested;
        private Stopwatch m_Clock = new Stopwatch();
        private TimeSpan m_LastTick;

        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return m_GraphicsManager == null ? null : m_GraphicsManager.GraphicsDevice; }
        }

        public Game()
        {
            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
            Window = new GameWindow(m_Form);
            m_Form.Text = GetType().Name;
            m_Form.KeyPreview = true;
            m_Form.KeyDown += (s, e) => Keyboard.SetKey(Keyboard.FromWindow(e.KeyCode), true);
            m_Form.KeyUp += (s, e) => Keyboard.SetKey(Keyboard.FromWindow(e.KeyCode), false);
            m_Form.MouseMove += (s, e) => Mouse.SetFromWindow(e, null);
            m_Form.MouseDown += (s, e) => Mouse.SetFromWindow(e, true);
            m_Form.MouseUp += (s, e) => Mouse.SetFromWindow(e, false);
            m_Form.MouseWheel += (s, e) => Mouse.SetFromWindow(e, null);
            m_Form.Paint += (s, e) => { if (GraphicsDevice != null) e.Graphics.DrawImageUnscaled(GraphicsDevice.BackBuffer, 0, 0); };
            m_Form.ClientSizeChanged += (s, e) => OnClientSizeChanged();
        }

        private void OnClientSizeChanged()
        {
            if (Window.AllowUserResizing && m_GraphicsManager != null && GraphicsDevice != null && m_Form.ClientSize.Width > 0 && m_Form.ClientSize.Height > 0)
            {
                m_GraphicsManager.PreferredBackBufferWidth = m_Form.ClientSize.Width;
                m_GraphicsManager.PreferredBackBufferHeight = m_Form.ClientSize.Height;
                m_GraphicsManager.ApplyChanges();
            }
        }

        public void Run()
        {
            if (m_GraphicsManager != null)
                m_GraphicsManager.CreateDevice();
            Initialize();
            if (!m_ExitRequested)
            {
                if (GraphicsDevice != null)
                    m_Form.ClientSize = new System.Drawing.Size(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
                using (Timer l_Timer = new Timer())
                {
                    // Update and Draw run once per WinForms timer tick, not in XNA's fixed-step
                    // loop, so game time follows the timer and no extra Update calls are made to
                    // catch up.
                    l_Timer.Interval = 16;
                    l_Timer.Tick += (s, e) => Tick();
                    m_Clock.Start();
                    l_Timer.Start();
                    Application.Run(m_Form);
                    l_Timer.Stop();
                }
            }
            UnloadContent();
        }

        private void Tick()
        {
            if (m_ExitRequested)
            {
                m_Form.Close();
                return;
            }
            TimeSpan l_Now = m_Clock.Elapsed;
            GameTime l_Time = new GameTime(l_Now, l_Now - m_LastTick);
            m_LastTick = l_Now;
            Update(l_Time);
            if (m_ExitRequested)
                return;
            Draw(l_Time);
            if (GraphicsDevice != null && m_Form.Visible)
                using (System.Drawing.Graphics l_G = m_Form.CreateGraphics())
                    l_G.DrawImageUnscaled(GraphicsDevice.BackBuffer, 0, 0);
        }

        /// <summary>Ends the game; it may be called from any thread.</summary>
        public void Exit() { m_ExitRequested = true; }

        protected virtual void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Dispose()
        {
            m_Form.Dispose();
        }

        private class GameForm : Form
        {
            public GameForm()
            {
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
                StartPosition = FormStartPosition.Manual;
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
            }
        }
    }
}
