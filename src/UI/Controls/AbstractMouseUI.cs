/*
 * Turns per-frame mouse states into mouse events for a rectangular control. HandleInput compares
 * the current mouse state with the one saved on the previous call to find button edges and pointer
 * entry or exit. It then updates Pressed and Highlighted and raises events through the virtual
 * Trigger methods, which subclasses override. It should run once per frame, because each call
 * shifts the saved state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.UI.Controls
{
    public class AbstractMouseUI : AbstractUI
    {
        public AbstractMouseUI(Vector2 position)
            : base(position)
        {
        }

        protected bool _pressed;
        public bool Pressed
        {
            get
            {
                return _pressed;
            }
            set
            {
                _pressed = value;
            }
        }

        protected bool _highlighted;
        public bool Highlighted
        {
            get
            {
                return _highlighted;
            }
            set
            {
                _highlighted = value;
            }
        }

        /// <summary>
        /// _enabled starts false, so a control raises no mouse over, out, down or up events until
        /// it is enabled.
        /// </summary>
        protected bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public event EventHandler<EventArgs> OnMouseDown;
        public event EventHandler<EventArgs> OnMouseUp;
        public event EventHandler<EventArgs> OnMouseOver;
        public event EventHandler<EventArgs> OnMouseOut;
        public event EventHandler<EventArgs> OnStageClicked;

        protected MouseState _currentState;
        /// <summary>
        /// On the first call this is a default MouseState, whose buttons read Released, so a button
        /// already held at that point counts as a new press.
        /// </summary>
        protected MouseState _previousState;

        public override void HandleInput(InputManager input)
        {
            _previousState = _currentState;
            _currentState = input.CurrentMouseState;

            // This fires on any new left press anywhere on screen, whatever the pointer position
            // or Enabled, and before the control's own events.
            if (_currentState.LeftButton == ButtonState.Pressed && _previousState.LeftButton == ButtonState.Released)
            {
                TriggerStageClicked();
            }

            if (IsMouseOver(new Vector2(_currentState.X, _currentState.Y)) && this.Enabled)
            {
                #region let's save some processing
                // Mouse over fires only on the frame the pointer enters, when the previous
                // position was outside.
                if (!IsMouseOver(new Vector2(_previousState.X, _previousState.Y)))
                {
                    this.TriggerMouseOver();
                }
                #endregion

                // Holding the button clears the highlight. Mouse down needs a fresh press edge, so
                // pressing outside and dragging in raises nothing.
                if (_currentState.LeftButton == ButtonState.Pressed)
                {
                    this.Highlighted = false;
                    if (!this.Pressed && _previousState.LeftButton == ButtonState.Released)
                    {
                        this.TriggerMouseDown();
                    }
                }
                else
                {
                    // Releasing over the control after a mouse down raises mouse up, which
                    // completes a click.
                    this.Highlighted = true;
                    if (this.Pressed)
                    {
                        this.TriggerMouseUp();
                    }
                }
            }
            else
            {
                if (IsMouseOver(new Vector2(_previousState.X, _previousState.Y)) && this.Enabled)
                {
                    this.TriggerMouseOut();
                }

                // Leaving the control, or being disabled, drops the press without a mouse up, so
                // dragging off cancels a click.
                this.Highlighted = false;
                this.Pressed = false;
            }
        }

        protected virtual void TriggerMouseOver()
        {
            if (OnMouseOver != null && _enabled)
            {
                OnMouseOver(this, EventArgs.Empty);
            }
        }

        protected virtual void TriggerMouseOut()
        {
            if (OnMouseOut != null && _enabled)
            {
                OnMouseOut(this, EventArgs.Empty);
            }
        }

        protected virtual void TriggerMouseDown()
        {
            if (!_enabled)
            {
                return;
            }

            // Pressed is set before the handlers run, so they already see the new state.
            this.Pressed = true;
            if (OnMouseDown != null)
            {
                OnMouseDown(this, EventArgs.Empty);
            }
        }

        protected virtual void TriggerMouseUp()
        {
            if (!_enabled)
            {
                return;
            }

            this.Pressed = false;
            if (OnMouseUp != null)
            {
                OnMouseUp(this, EventArgs.Empty);
            }
        }

        protected virtual void TriggerStageClicked()
        {
            if (OnStageClicked != null)
            {
                OnStageClicked(this, EventArgs.Empty);
            }
        }

        protected virtual bool IsMouseOver(Vector2 pos)
        {
            // Float coordinates are truncated to ints before the rectangle test.
            if (Rect.Contains((int)pos.X, (int)pos.Y))
            {
                return true;
            }

            return false;
        }
    }
}
