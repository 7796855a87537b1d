// Stand-in for Microsoft XNA Framework 3.1: game components, their interfaces (3.1 shapes) and collection.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Setting Enabled, UpdateOrder, Visible or DrawOrder to a new value raises its event.
    /// Disposing a component removes it from its game's Components and then raises Disposed. A
    /// drawable component calls LoadContent in its first Initialize, and on Dispose it calls
    /// UnloadContent once. The collection rejects null and duplicate components.
    /// </summary>
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        event EventHandler EnabledChanged;
        event EventHandler UpdateOrderChanged;
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        int DrawOrder { get; }
        bool Visible { get; }
        event EventHandler DrawOrderChanged;
        event EventHandler VisibleChanged;
        void Draw(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        private readonly Game _game;
        private bool _enabled = true;
        private int _updateOrder;

        public GameComponent(Game game)
        {
            _game = game;
        }

        public Game Game
        {
            get { return _game; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnEnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                if (_updateOrder != value)
                {
                    _updateOrder = value;
                    OnUpdateOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler EnabledChanged;
        public event EventHandler UpdateOrderChanged;
        public event EventHandler Disposed;

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void OnEnabledChanged(object sender, EventArgs args)
        {
            if (EnabledChanged != null)
            {
                EnabledChanged(sender, args);
            }
        }

        protected virtual void OnUpdateOrderChanged(object sender, EventArgs args)
        {
            if (UpdateOrderChanged != null)
            {
                UpdateOrderChanged(sender, args);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_game != null)
                {
                    _game.Components.Remove(this);
                }
                if (Disposed != null)
                {
                    Disposed(this, EventArgs.Empty);
                }
            }
        }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        private bool _visible = true;
        private int _drawOrder;
        private bool _contentLoaded;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game == null ? null : Game.GraphicsDevice; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnVisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                if (_drawOrder != value)
                {
                    _drawOrder = value;
                    OnDrawOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler VisibleChanged;
        public event EventHandler DrawOrderChanged;

        public override void Initialize()
        {
            base.Initialize();
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void OnVisibleChanged(object sender, EventArgs args)
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(sender, args);
            }
        }

        protected virtual void OnDrawOrderChanged(object sender, EventArgs args)
        {
            if (DrawOrderChanged != null)
            {
                DrawOrderChanged(sender, args);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _contentLoaded)
            {
                _contentLoaded = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        /// <summary>
        /// XNA raises public ComponentAdded and ComponentRemoved events. This stub has only this
        /// internal hook for additions, and a removal notifies nothing.
        /// </summary>
        internal Action<IGameComponent> ItemAdded;

        protected override void InsertItem(int index, IGameComponent item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (IndexOf(item) >= 0)
            {
                throw new ArgumentException("Cannot add the same game component to a game component collection multiple times.");
            }
            base.InsertItem(index, item);
            if (ItemAdded != null)
            {
                ItemAdded(item);
            }
        }

        protected override void SetItem(int index, IGameComponent item)
        {
            throw new NotSupportedException();
        }
    }
}
