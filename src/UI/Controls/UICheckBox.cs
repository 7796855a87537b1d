/*
 * A button that toggles a Checked flag on mouse-up. When checked, it draws a check-mark sprite
 * over itself. An optional text label sits to its right, vertically centred on the check sprite.
 * Update, HandleInput and Alpha forward to the check sprite and label, so they move, react and
 * fade with the box.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls
{
    public class UICheckBox : UIButton
    {
        private UISprite _checkedSprite;
        private UITextField _label;
        private float _labelMargin = 8f;
        
        public UICheckBox(Vector2 position, Texture2D texture, Texture2D checkedTexture, Texture2D highlightTexture, Texture2D disabledTexture)
            : base(position, texture, highlightTexture, disabledTexture)
        {
            // Created at the start position; Update keeps it on the box's position afterwards.
            _checkedSprite = new UISprite(position, checkedTexture);
        }
		
        /// <summary>
        /// Passes null for the disabled texture.
        /// </summary>
        public UICheckBox(Vector2 position, Texture2D texture, Texture2D checkedTexture, Texture2D highlightTexture)
            : this(position, texture, checkedTexture, highlightTexture, null)
        {
        }

        public UITextField Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public float LabelMargin
        {
            get { return _labelMargin; }
            set { _labelMargin = value; }
        }

        public bool Checked { get; set; }

        /// <summary>
        /// Checked flips before the base trigger runs, so anything the base does sees the new
        /// state.
        /// </summary>
        protected override void TriggerMouseUp()
        {
            Checked = !Checked;
            base.TriggerMouseUp();
        }

        /// <summary>
        /// This hides the base Alpha rather than overriding it, so the label and check mark fade
        /// only when Alpha is set through a UICheckBox-typed reference.
        /// </summary>
        public new float Alpha
        {
            get { return base.Alpha; }
            set
            {
                base.Alpha = value;
                if (_label != null)
                {
                    _label.Alpha = base.Alpha;
                }
                _checkedSprite.Alpha = base.Alpha;
            }
        }

        public override void Update(GameTime gameTime)
        {
            _checkedSprite.Position = Position;
            if (_label != null)
            {
                _label.Update(gameTime);
            }
            _checkedSprite.Update(gameTime);
            base.Update(gameTime);
        }

        public override void HandleInput(InputManager input)
        {
            if (_label != null)
            {
                _label.HandleInput(input);
            }
            _checkedSprite.HandleInput(input);
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            base.Draw(gameTime, batch);

            if (Checked)
            {
                _checkedSprite.Draw(gameTime, batch);
            }

            if (_label != null)
            {
                // Places the label LabelMargin right of the check sprite and centres it on the
                // sprite, plus 1 px. With Position (100,50), a 20x20 sprite, a margin of 8 and
                // text 16 high, it lands at (128,53).
                _label.Position = new Vector2(Position.X + _checkedSprite.Width + LabelMargin, Position.Y + _checkedSprite.Height/2 - (_label.Font.MeasureString(_label.Message).Y / 2) + 1);
                _label.Draw(gameTime, batch);
            }
        }

        /// <summary>
        /// Also hides the base member. The getter reads the top-left of _sizeRect, while the setter
        /// defers to the base Position.
        /// </summary>
        public new Vector2 Position
        {
            get { return new Vector2(_sizeRect.X, _sizeRect.Y); }
            set
            {
                base.Position = value;
            }
        }
    }
}
