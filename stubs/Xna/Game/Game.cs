// Stand-in for Microsoft XNA Framework 3.1: the Game class, its Windows Forms window and fixed 60 Hz loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SD = System.Drawing;
using Keys = System.Windows.Forms.Keys;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public class GameTime
    {
        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
            : this(totalRealTime, elapsedRealTime, totalGameTime, elapsedGameTime, false)
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime, bool isRunningSlowly)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
            IsRunningSlowly = isRunningSlowly;
        }

        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
        public bool IsRunningSlowly { get; private set; }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// Accepts a null provider, or one that is not of the given type, without complaint; XNA's
        /// GameServiceContainer throws ArgumentNullException or ArgumentException for those.
        /// </summary>
        public void AddService(Type type, object provider)
        {
            _services.Add(type, provider);
        }

        public object GetService(Type serviceType)
        {
            object service;
            return _services.TryGetValue(serviceType, out service) ? service : null;
        }
    }

    public class GameWindow
    {
        private readonly Form _form;

        internal GameWindow(Form form)
        {
            _form = form;
        }

        public IntPtr Handle
        {
            get { return _form.Handle; }
        }

        public Rectangle ClientBounds
        {
            get
            {
                SD.Rectangle r = _form.IsHandleCreated ? _form.RectangleToScreen(_form.ClientRectangle) : new SD.Rectangle(_form.Location, _form.ClientSize);
                return new Rectangle(r.X, r.Y, r.Width, r.Height);
            }
        }

        public string Title
        {
            get { return _form.Text; }
            set { _form.Text = value; }
        }
    }

    // The window: passes every key to the game, tracks mouse buttons and focus, shows the back buffer.
    internal sealed class GameForm : Form
    {
        private readonly Game _game;

        internal GameForm(Game game)
        {
            _game = game;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            Text = AppDomain.CurrentDomain.FriendlyName.Replace(".exe", "");
            BackColor = SD.Color.Black;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new SD.Size(800, 600);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            InputTracker.KeyDown((int)(keyData & Keys.KeyCode));
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            InputTracker.KeyDown((int)e.KeyCode);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            InputTracker.KeyUp((int)e.KeyCode);
            base.OnKeyUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            InputTracker.MouseButton(e.Button, true);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            InputTracker.MouseButton(e.Button, false);
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            InputTracker.Wheel += e.Delta;
            base.OnMouseWheel(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            _game.SetActive(true);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            InputTracker.Clear();
            _game.SetActive(false);
        }

        // Without a window manager only focus events arrive, so they count as (de)activation too.
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _game.SetActive(true);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            InputTracker.Clear();
            _game.SetActive(false);
        }

        // Windows gives the focus back to a window when a window it owns hides; without a window
        // manager, do that here.
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (Form owned in OwnedForms)
            {
                Form form = owned;
                form.VisibleChanged += delegate
                {
                    if (!form.Visible && !Focused)
                    {
                        Activate();
                        Focus();
                    }
                };
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _game.Present(e.Graphics);
        }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private const int MaxUpdatesPerFrame = 5;

        private readonly GameComponentCollection _components = new GameComponentCollection();
        private readonly GameServiceContainer _services = new GameServiceContainer();
        private readonly ContentManager _content;
        private readonly GameForm _form;
        private readonly GameWindow _window;
        private readonly Stopwatch _clock = new Stopwatch();
        private Timer _timer;
        internal GraphicsDeviceManager GraphicsManager;
        private bool _initialized;
        private bool _isActive;
        private bool _isMouseVisible;
        private bool _cursorHidden;
        private bool _exitRequested;
        private bool _running;
        private ExceptionDispatchInfo _failure;
        private TimeSpan _totalGameTime;
        private TimeSpan _lastFrameRealTime;
        private TimeSpan _lastTickTime;
        private TimeSpan _accumulated;

        public Game()
        {
            _content = new ContentManager(_services);
            _content.RootDirectory = "";
            _form = new GameForm(this);
            _form.FormClosed += delegate { _exitRequested = true; };
            _form.Shown += delegate
            {
                ApplyMouseVisible();
                _form.Activate();
            };
            _window = new GameWindow(_form);
            InputTracker.Window = _form;
            _components.ItemAdded = OnComponentAdded;
            IsFixedTimeStep = true;
        }

        public GameComponentCollection Components
        {
            get { return _components; }
        }

        public GameServiceContainer Services
        {
            get { return _services; }
        }

        public ContentManager Content
        {
            get { return _content; }
        }

        public GameWindow Window
        {
            get { return _window; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsManager == null ? null : GraphicsManager.GraphicsDevice; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// This value is only stored, and Tick always runs fixed 1/60 s steps; in XNA, setting it
        /// to false makes the game call Update once per frame with the measured elapsed time.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }

        public bool IsMouseVisible
        {
            get { return _isMouseVisible; }
            set
            {
                _isMouseVisible = value;
                ApplyMouseVisible();
            }
        }

        public event EventHandler Activated;
        public event EventHandler Deactivated;

        public void Run()
        {
            if (GraphicsManager != null && GraphicsManager.GraphicsDevice == null)
            {
                GraphicsManager.CreateDevice();
            }
            Initialize();
            _initialized = true;
            BeginRun();
            _clock.Start();
            _timer = new Timer();
            _timer.Interval = 15;
            _timer.Tick += OnTick;
            _running = true;
            try
            {
                if (!_exitRequested)
                {
                    _timer.Start();
                    Application.Run(_form);
                }
            }
            finally
            {
                _running = false;
                _timer.Stop();
                _timer.Dispose();
            }
            if (_failure != null)
            {
                ExceptionDispatchInfo failure = _failure;
                _failure = null;
                failure.Throw();
            }
            EndRun();
            UnloadContent();
        }

        // Closes the window; the loop stops once it is closed.
        public void Exit()
        {
            if (_running && _form.IsHandleCreated && !_form.IsDisposed)
            {
                _form.BeginInvoke(new MethodInvoker(delegate { _form.Close(); }));
            }
            else
            {
                _exitRequested = true;
            }
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in _components.ToArray())
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void BeginRun()
        {
        }

        protected virtual void EndRun()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable component in _components.OfType<IUpdateable>().OrderBy(c => c.UpdateOrder).ToArray())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual bool BeginDraw()
        {
            return GraphicsDevice != null;
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable component in _components.OfType<IDrawable>().OrderBy(c => c.DrawOrder).ToArray())
            {
                if (component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        protected virtual void EndDraw()
        {
            if (_form.IsHandleCreated && !_form.IsDisposed && _form.Visible)
            {
                using (SD.Graphics g = _form.CreateGraphics())
                {
                    Present(g);
                }
            }
        }

        protected virtual void OnActivated(object sender, EventArgs args)
        {
            if (Activated != null)
            {
                Activated(sender, args);
            }
        }

        protected virtual void OnDeactivated(object sender, EventArgs args)
        {
            if (Deactivated != null)
            {
                Deactivated(sender, args);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            foreach (IGameComponent component in _components.ToArray())
            {
                IDisposable disposable = component as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _content.Dispose();
            if (GraphicsManager != null)
            {
                GraphicsManager.Dispose();
            }
            if (!_form.IsDisposed)
            {
                _form.Dispose();
            }
            if (InputTracker.Window == _form)
            {
                InputTracker.Window = null;
            }
        }

        private void OnComponentAdded(IGameComponent component)
        {
            if (_initialized)
            {
                component.Initialize();
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (_exitRequested || _failure != null)
            {
                return;
            }
            try
            {
                Tick();
            }
            catch (Exception ex)
            {
                // XNA lets an exception in Update or Draw leave Run(); do the same after the loop ends.
                _failure = ExceptionDispatchInfo.Capture(ex);
                _exitRequested = true;
                _timer.Stop();
                _form.Close();
            }
        }

        private void Tick()
        {
            TimeSpan now = _clock.Elapsed;
            _accumulated += now - _lastTickTime;
            _lastTickTime = now;
            if (_accumulated < Step)
            {
                return;
            }
            TimeSpan elapsedReal = now - _lastFrameRealTime;
            _lastFrameRealTime = now;
            int updates = 0;
            GameTime gameTime = null;
            while (_accumulated >= Step && updates < MaxUpdatesPerFrame && !_exitRequested)
            {
                _accumulated -= Step;
                _totalGameTime += Step;
                updates++;
                gameTime = new GameTime(now, elapsedReal, _totalGameTime, Step, updates > 1);
                Update(gameTime);
                InputTracker.EndFrame();
            }
            if (_accumulated >= Step)
            {
                _accumulated = TimeSpan.Zero;
            }
            if (!_exitRequested && gameTime != null && BeginDraw())
            {
                Draw(gameTime);
                EndDraw();
            }
        }

        internal void Present(SD.Graphics g)
        {
            GraphicsDevice device = GraphicsDevice;
            if (device != null)
            {
                device.Present(g);
            }
            else
            {
                g.Clear(SD.Color.Black);
            }
        }

        internal void SetActive(bool active)
        {
            if (_isActive == active)
            {
                return;
            }
            _isActive = active;
            if (active)
            {
                OnActivated(this, EventArgs.Empty);
            }
            else
            {
                OnDeactivated(this, EventArgs.Empty);
            }
        }

        // Sizes the window to the back buffer: borderless at the primary screen's corner when full screen.
        internal void ApplyWindow(int width, int height, bool fullScreen)
        {
            if (_form.IsDisposed)
            {
                return;
            }
            // The display mode never changes here, unlike XNA, which puts the device into
            // exclusive full-screen mode at the back-buffer size.
            if (fullScreen)
            {
                _form.FormBorderStyle = FormBorderStyle.None;
                _form.StartPosition = FormStartPosition.Manual;
                _form.Location = Screen.PrimaryScreen.Bounds.Location;
                _form.ClientSize = new SD.Size(width, height);
            }
            else
            {
                bool wasFullScreen = _form.FormBorderStyle == FormBorderStyle.None;
                _form.FormBorderStyle = FormBorderStyle.FixedSingle;
                _form.ClientSize = new SD.Size(width, height);
                if (_form.Visible || wasFullScreen)
                {
                    SD.Rectangle area = Screen.PrimaryScreen.WorkingArea;
                    _form.StartPosition = FormStartPosition.Manual;
                    _form.Location = new SD.Point(area.X + Math.Max(0, (area.Width - _form.Width) / 2), area.Y + Math.Max(0, (area.Height - _form.Height) / 2));
                }
            }
            _form.Invalidate();
        }

        private void ApplyMouseVisible()
        {
            if (!_form.Visible)
            {
                return;
            }
            if (_isMouseVisible && _cursorHidden)
            {
                Cursor.Show();
                _cursorHidden = false;
            }
            else if (!_isMouseVisible && !_cursorHidden)
            {
                Cursor.Hide();
                _cursorHidden = true;
            }
        }
    }
}
