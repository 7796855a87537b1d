/*
 * A UI element that draws one string at its position in its colour. It keeps its Rect sized to the
 * measured text whenever Message changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public class UITextField : AbstractUI
    {
        #region Properties
        private SpriteFont _font;

        public SpriteFont Font
        {
            get { return _font; }
            set { _font = value; }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;

                // Rect is rebuilt on every assignment, using the Position at that moment.
                CalculateRect(_message);
            }            
        }

        public Vector2 Size
        {
            // Measured afresh on every read, not cached.
            get { return _font.MeasureString(Message); }
        }
        #endregion


        public UITextField(Vector2 position, SpriteFont font) : this(position, font, "")
        {
        }

        public UITextField(Vector2 position, SpriteFont font, string text)
        {
            // Position and Font are set before Message because the setter's CalculateRect reads
            // both.
            _position = position;
            Font = font;
            Message = text;
            CalculateRect(text);
        }

        private void CalculateRect(string text)
        {
            Vector2 messageSize = Font.MeasureString(text);

            // The measured size is truncated to whole pixels.
            Rect = new Rectangle((int)Position.X, (int)Position.Y, (int)messageSize.X, (int)messageSize.Y);
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // Draws at Position with the inherited Color; Rect does not affect drawing.
            batch.DrawString(Font, Message, Position, Color);
        }
    }
}
