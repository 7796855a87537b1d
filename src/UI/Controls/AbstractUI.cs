/*
 * Base for UI controls. It stores position and size in one rectangle and color with alpha in one
 * Color, and it gives subclasses empty input, update and draw hooks. A per-pixel alpha test checks
 * whether a screen point hits a texture drawn at the control's position. The tween helpers animate
 * position and color by registering tweens with the engine's TweenManager.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public abstract class AbstractUI
    {
        protected Vector2 _position;
        protected Rectangle _sizeRect;
        protected Rectangle _realRect;
        Color _color = Color.White;

        protected AbstractUI()
        {
        }

        protected AbstractUI(Vector2 pos)
        {
            Position = pos;
        }

        protected AbstractUI(Vector2 pos, Color col)
        {
            Position = pos;
            Color = col;
        }

        #region Properties

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float Alpha
        {
            // Alpha is a byte value from 0 to 255, read from and written to the color's A channel,
            // while AlphaTo below takes 0 to 1 instead.
            get { return _color.A; }
            set { _color = new Color(_color.R, _color.G, _color.B, (byte)value); }
        }

        public Vector4 Vector4Color
        {
            get { return _color.ToVector4(); }
            set { _color = new Color(value); }
        }

        public Vector2 Position
        {
            // Position is kept in the X and Y of the size rectangle, so setting it truncates to
            // whole pixels: 10.7 becomes 10. Because of this, Rect, Position and the hit test
            // always use the same corner.
            get { return new Vector2(_sizeRect.X, _sizeRect.Y); }
            set
            {
                _sizeRect.X = (int)value.X;
                _sizeRect.Y = (int)value.Y;
            }
        }

        public Rectangle Rect
        {
            get { return _sizeRect; }
            set { _sizeRect = value; }
        }

        public int Width
        {
            get { return _sizeRect.Width; }
            set { _sizeRect.Width = value; }
        }

        public int Height
        {
            get { return _sizeRect.Height; }
            set { _sizeRect.Height = value; }
        }

        #endregion

        #region Input, Updating and Drawing

        public virtual void HandleInput(InputManager input)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch batch)
        {
        }

        protected bool PerPixelCollisionCheck(Texture2D texture, Vector2 mousePosition)
        {
            // Converts the mouse point into coordinates relative to the control's top-left corner,
            // and rejects points outside the texture before any pixel is read.
            Vector2 localPosition = mousePosition - Position;
            if (localPosition.X < 0 || localPosition.Y < 0 || localPosition.X >= texture.Width || localPosition.Y >= texture.Height)
                return false;
            uint[] pixel = new uint[1];
            // Reads only the one pixel under the point as a packed value. Its top byte is taken as
            // alpha and compared with 20, so an alpha of 128 counts as a hit and 10 does not.
            texture.GetData(0, new Rectangle((int)localPosition.X, (int)localPosition.Y, 1, 1), pixel, 0, 1);

            // the pixel counts as a hit when its alpha is above the threshold
            return ((pixel[0] & 0xFF000000) >> 24) > 20;
        }

        #endregion

        #region Tweening

        public void SlideTo(Vector2 position, int duration)
        {
            SlideTo(position, duration, 0, null);
        }

        public void SlideTo(Vector2 position, int duration, int delay)
        {
            SlideTo(position, duration, delay, null);
        }

        public void SlideTo(Vector2 position, int duration, int delay, Tweener.onCompleteFunction callback)
        {
            // The tween keys name this class's Position and Vector4Color properties, so keep them
            // in step if those properties are renamed.
            TweenPairs pairs = new TweenPairs { { "Position", position } };
            Tweener tween = new Tweener(this, pairs, TweenManager.easeOutExpo, duration, delay) { OnComplete = callback };
            GlasshouseEngine.TweenManager.Add(tween);
        }

        public void AlphaTo(float alpha, int duration)
        {
            AlphaTo(alpha, duration, 0, null);
        }

        public void AlphaTo(float alpha, int duration, int delay)
        {
            AlphaTo(alpha, duration, delay, null);
        }

        public void AlphaTo(float alpha, int duration, int delay, Tweener.onCompleteFunction callback)
        {
            // Scales the 0 to 1 alpha to a byte, so 0.5 gives 127, and tweens the whole color with
            // its RGB unchanged.
            ColorTo(new Color(Color.R, Color.G, Color.B, (byte)(alpha * 255)), duration, delay, callback);
        }

        public void ColorTo(Color col, int duration)
        {
            ColorTo(col, duration, 0, null);
        }

        public void ColorTo(Color col, int duration, int delay)
        {
            ColorTo(col, duration, delay, null);
        }

        public void ColorTo(Color col, int duration, int delay, Tweener.onCompleteFunction callback)
        {
            TweenPairs pairs = new TweenPairs { { "Vector4Color", col.ToVector4() } };
            Tweener tween = new Tweener(this, pairs, TweenManager.easeOutExpo, duration, delay) { OnComplete = callback };
            GlasshouseEngine.TweenManager.Add(tween);
        }

        #endregion
    }
}
