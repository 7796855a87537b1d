/*
 * Keeps an ordered list of on-screen controls and routes the per-frame calls to them. HandleInput
 * first raises the manager's own mouse-down and mouse-up events and then hands the input to each
 * control. Update advances each control, and Draw renders them in list order inside one
 * SpriteBatch pass. Controls are held in insertion order, and that order sets both layering and
 * input priority: the last control added is drawn on top and handles input first. Setting Alpha
 * passes one value to every control currently held.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI.Controls;

namespace GlasshouseEngine.UI
{
    public class UIManager : IDrawable
    {
        #region Fields

        private List<AbstractUI> _elements;
        /// <summary>
        /// Assigned only when the constructor is asked to create a batch; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private readonly SpriteBatch _batch;

        #endregion Fields

        #region Events

        public event EventHandler<EventArgs> OnMouseDown;
        public event EventHandler<EventArgs> OnMouseUp;

        #endregion Events

        #region Constructors

        public UIManager(bool createNewSpriteBatch)
        {
            _elements = new List<AbstractUI>();
            if (createNewSpriteBatch)
            {
                _batch = new SpriteBatch(GlasshouseEngine.Device);
            }
        }

        public UIManager()
            : this(false)
        {
        }

        #endregion Constructors

        #region Public Methods

        public void AddUIElement(AbstractUI ui)
        {
            _elements.Add(ui);
        }

        public void RemoveUIElement(AbstractUI ui)
        {
            _elements.Remove(ui);
        }

        public void HandleInput(InputManager input)
        {
            if (input.LeftMouseJustPressed() && OnMouseDown != null)
            {
                OnMouseDown(this, EventArgs.Empty);
            }
            if (input.LeftMouseJustReleased() && OnMouseUp != null)
            {
                OnMouseUp(this, EventArgs.Empty);
            }

            // Walking from the end lets the topmost control react first. A control that removes
            // itself from the list during its call also does not make the loop skip the next one.
            for (int i = _elements.Count - 1; i >= 0; i--)
            {
                _elements[i].HandleInput(input);
            }
        }

        public void Update(GameTime gameTime)
        {
            for (int i = _elements.Count - 1; i >= 0; i--)
            {
                _elements[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Uses the manager's own batch, so it needs an instance built with createNewSpriteBatch
        /// set to true. Callers that already have a batch open use the other overload.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Deferred sorting keeps draw calls in list order, so later controls cover earlier
            // ones.
            _batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            foreach (var element in _elements)
            {
                element.Draw(gameTime, _batch);
            }

            _batch.End();
        }

        public void Draw(GameTime gameTime, SpriteBatch batch)
        {
            foreach (var element in _elements)
            {
                element.Draw(gameTime, batch);
            }
        }

        public void Clear()
        {
            _elements.Clear();
        }

        private float _alpha;
        public float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                // Only the controls held now receive the value; controls added afterwards keep
                // their own alpha.
                foreach (var element in _elements)
                {
                    element.Alpha = value;
                }
            }
        }

        public int DrawOrder
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public event EventHandler DrawOrderChanged;

        public bool Visible
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public event EventHandler VisibleChanged;
        #endregion Public Methods
    }
}
