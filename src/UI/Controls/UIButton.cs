/*
 * A clickable control drawn from up to three textures: normal, highlighted and disabled. The
 * constructors chain down to the single-texture one, which sizes the control to its texture and
 * enables it. The mouse logic comes from AbstractMouseUI, and hit testing can switch to per-pixel
 * checks.
 */
using System;
using System.Linq;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    /// <summary>
    /// A generic Button class.
    /// </summary>
    public class UIButton : AbstractMouseUI
    {
        protected Texture2D _texture;
        protected Texture2D _highlight;
        protected Texture2D _disabled;

        protected bool _usePerPixel;

        #region I hate constructors 

        public UIButton(Vector2 position, Texture2D texture, Texture2D highlightTexture, Texture2D disabledTexture)
            : this(position, texture, highlightTexture)
        {
            _disabled = disabledTexture;
        }

        public UIButton(Vector2 position, Texture2D texture, Texture2D highlightTexture)
            : this(position, texture)
        {
            _highlight = highlightTexture;
        }

        public UIButton(Vector2 position, Texture2D texture)
            : base(position)
        {
            _position = position;
            _texture = texture;

            // The texture must not be null, because its width and height set both rectangles at
            // the given position.
            _sizeRect = _realRect = new Rectangle((int)position.X, (int)position.Y, _texture.Width, _texture.Height);
            _enabled = true;
        }
        #endregion

        protected override bool IsMouseOver(Vector2 pos)
        {
            // Per-pixel checks use whichever texture is currently shown, so the hit shape follows
            // the highlight and disabled states.
            if (this.UsePerPixelCollisions)
            {
                return PerPixelCollisionCheck(this.Texture, pos);
            }

            if (Rect.Contains((int)pos.X, (int)pos.Y))
            {
                return true;
            }

            return false;
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // The texture is stretched into Rect and tinted with Color.
            batch.Draw(this.Texture, Rect, this.Color);
        }

        public bool UsePerPixelCollisions
        {
            get
            {
                return _usePerPixel;
            }
            set
            {
                _usePerPixel = value;
            }
        }

        private Texture2D Texture
        {
            get
            {
                // Priority order: the disabled texture while disabled, then the highlight while
                // pressed or highlighted, then the normal texture. A missing optional texture
                // falls through to the next choice.
                if (!_enabled && _disabled != null)
                {
                    return _disabled;
                }

                if (_highlight != null)
                {
                    if (Pressed || Highlighted)
                    {
                        return _highlight;
                    }
                }

                return _texture;
            }
        }
    }
}
