using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;

namespace GlasshouseEngine.UI.Controls
{
    public class UIInteractiveTextField : AbstractMouseUI
    {
        #region Variables

        protected Color _currentColor;     // current text color.

        private SpriteFont _font;
        private string _message;
        private Color _highlightColor;      // highlight color

        #endregion Variables

        #region Properties

        /// <summary>
        /// The textfield's font
        /// </summary>
        public SpriteFont Font
        {
            get { return _font; }    // return the sprite font object.
            set
            {
                _font = value;      // set sprite font object.
                CalculateRect(Message);  // recalulate rectangle.
            }
        }

        /// <summary>
        /// The textfield's Message text
        /// </summary>
        public string Message
        {
            get { return _message; }    // return Message text.
            set
            {
                _message = value;      // set Message text.
                CalculateRect(_message);  // recalculate rectangle.
            }
        }

        /// <summary>
        /// The highlight color of the textfield.
        /// </summary>
        public Color HighlightColor
        {
            get { return _highlightColor; }  // return highlight color.
            set
            {
                _highlightColor = value;   // set highlight color.
            }
        }

        /// <summary>
        /// The size of the textfield.
        /// </summary>
        public Vector2 Size
        {
            get { return _font.MeasureString(Message); }
        }

        #endregion Properties

        #region Constructors

        public UIInteractiveTextField(Vector2 position, SpriteFont font) :
            this(position, font, "") { }

        public UIInteractiveTextField(Vector2 position, SpriteFont font, 
            string text) : this(position, font, text, Color.White, Color.White) { }

        public UIInteractiveTextField(Vector2 position, SpriteFont font,
            string text, Color color) : this(position, font, text, color, color) { }

        /// <summary>
        /// Create a textfield with the specified attributes.
        /// </summary>
        /// <param name="position">X,Y position of the textfield.</param>
        /// <param name="font">SpriteFont to be used.</param>
        /// <param name="text">Message to be displayed</param>
        /// <param name="color">Color of the default text.</param>
        /// <param name="highlightColor">Color of the text when highlighted.</param>
        public UIInteractiveTextField(Vector2 position, SpriteFont font,
            string text, Color color, Color highlightColor) : base(position)
        {
            Position = position;
            _message = text;
            _font = font;
            Color = _currentColor = color;
            _highlightColor = highlightColor;
            _enabled = true;

            this.CalculateRect(text);
        }

        #endregion Constructors

        #region Member functions.

        protected override void TriggerMouseOver()
        {
            if (!_enabled)
                return;
            Highlighted = true;
            base.TriggerMouseOver();
        }

        protected override void TriggerMouseOut()
        {
            if (!_enabled)
                return;
            Highlighted = false;
            base.TriggerMouseOut();
        }

        /// <summary>
        /// True when we want to mouse over to trigger.
        /// </summary>
        public new bool Highlighted
        {
            get { return base.Highlighted; }
            set
            {
                base.Highlighted = value;
                // Convert current color to highlight color or default color.
                _currentColor = Highlighted ? HighlightColor : Color;
            }
        }

        /// <summary>
        /// As opposed to Visible, this determines if the control is enabled
        /// or not. Another material change is that click handlers will fail
        /// if we're not enabled.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                if (!Enabled)
                    _currentColor = Color;
            }
        }

        /// <summary>
        /// Draws the textfield.
        /// </summary>
        /// <param name="gameTime">GameTime object.</param>
        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
         
            var c = new Color(_currentColor.R, _currentColor.G, _currentColor.B, (byte)Alpha);

            // Draw string without background.
            batch.DrawString(Font, Message, this.Position, c);
        }

        private void CalculateRect(string text)
        {
            Vector2 size = Font.MeasureString(text);
            Rect = new Rectangle((int)Position.X, (int)Position.Y,
                (int)size.X, (int)size.Y);
        }

        #endregion Member functions.
    }
}
