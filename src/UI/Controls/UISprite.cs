/*
 * A UI control that draws one texture stretched into its Rect with a tint colour, which is white
 * unless one is given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public class UISprite : AbstractUI
    {
        private Texture2D _texture;

        public Texture2D Texture
        {
            get { return _texture; }
            // Assigning a texture resets Rect and _realRect to the texture's own pixel size at the
            // current Position, discarding any earlier size.
            set { _texture = value; Rect = _realRect = new Rectangle((int)Position.X, (int)Position.Y, _texture.Width, _texture.Height);}
        }
            
        public UISprite(Vector2 position, Texture2D texture) : this(position, texture, Color.White)
        {
        }

        public UISprite(Rectangle positionRect, Texture2D texture) : this(positionRect, texture, Color.White)
        {
        }

        public UISprite(Vector2 position, Texture2D texture, Color color)
        {
            // Position has to be set before Texture, because the Texture setter reads it to place
            // the rectangle.
            Position = position;
            Color = color;
            Texture = texture;
            Rect = _realRect = new Rectangle((int)position.X, (int)position.Y, this._texture.Width, this._texture.Height);
        }

        public UISprite(Rectangle positionRect, Texture2D texture, Color color)
        {
            this.Position = new Vector2(positionRect.X, positionRect.Y);
            this.Color = color;
            Texture = texture;
            Rect = _realRect = new Rectangle((int)Position.X, (int)Position.Y, this._texture.Width, this._texture.Height);
            // From positionRect, only X and Y are used while the Texture setter sizes Rect. Its
            // Width and Height are applied afterwards through the base properties.
            Width = positionRect.Width;
            Height = positionRect.Height;
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            batch.Draw(this.Texture, this.Rect, this.Color);
        }
    }
}
