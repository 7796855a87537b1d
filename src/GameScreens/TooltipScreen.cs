/*
 * Shows a message centred horizontally in the lower part of the viewport, or shifted right for
 * credits, over a translucent black rounded rectangle. It is a popup that ignores input and closes
 * itself after a timeout. The text position and backing rectangle are worked out from the viewport
 * and font in the constructor and again whenever Message is set through this class. ShowScreen
 * plays the screen in and schedules ExitScreen through IntervalManager; credits stay up twice as
 * long.
 */
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    class TooltipScreen : MessageBoxScreen
    {
        #region Properties

        Vector2 _textPosition;

        UIRoundedRectangle _rect;

        /// <summary>
        /// Padding in pixels between the text and the rectangle edge on each side.
        /// </summary>
        int _rectMargin = 15;

        bool _isCredit;
        public bool IsCredit
        {
            get { return _isCredit; }
            set { _isCredit = value; }
        }

        /// <summary>
        /// new hides the base Message, so assigning through a TooltipScreen reference recomputes
        /// the layout. Assigning through a MessageBoxScreen reference does not.
        /// </summary>
        new public string Message
        {
            get { return base.Message; }
            set
            {
                base.Message = value;

                CalculateTextPosition();
            }
        }

        SpriteFont _font = ScreenManager.MediumFont;

        public SpriteFont Font
        {
            get { return _font; }
            set { _font = value; }
        }

        #endregion


        public TooltipScreen(string message, bool isCredit, SpriteFont font)
            : base(message, "")
        {
            // The screen starts hidden and ignoring input; it appears only once ShowScreen calls
            // PlayIn.
            OtherScreenHasFocus = true;
            IsPopup = true;
            IgnoreInput = true;
            ScreenState = ScreenState.Hidden;
            IsCredit = isCredit;
            Font = font;

            _rect = new UIRoundedRectangle();

            CalculateTextPosition();
        }

        public void ShowScreen()
        {
            IntervalManager.IntervalManagerDelegate exitCallback = new IntervalManager.IntervalManagerDelegate(ExitScreen);

            // The default timeout; credits use twice this value.
            int time = 4000;

            if (_isCredit)
            {
                time = 8000;
            }
            IntervalManager.SetTimeout(exitCallback, time);
            PlayIn();
        }

        /// <summary>
        /// Left empty so the popup never reacts to input.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
        }
        
        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // The text alpha follows the transition, while the rectangle uses half of it, so the
            // box is always fainter than the text.
            Color color = new Color(255, 255, 255, TransitionAlpha);

            _rect.Alpha = TransitionAlpha/2;

            _rect.Draw(gameTime, batch);

            batch.DrawString(Font, Message, _textPosition, color);
        }

        private void CalculateTextPosition()
        {
            Viewport viewPort = GlasshouseEngine.Device.Viewport;

            Vector2 viewportSize = new Vector2(viewPort.Width, viewPort.Height);
            Vector2 textSize = Font.MeasureString(Message);
            // Centres the text, then moves it down by half the viewport minus 100. For example, a
            // 1280x720 viewport and 200x40 text centre at (540,340); Y then becomes 600, and a
            // credit's X becomes 1030.
            _textPosition = (viewportSize - textSize) / 2;

            if (IsCredit)
            {
                _textPosition.X += viewportSize.X / 2 - 150;
            }


            _textPosition.Y += viewportSize.Y / 2 - 100;

            _rect.Color = Color.Black;

            // The rectangle grows by _rectMargin on every side. Text at (540,600) sized 200x40
            // gives the rect (525,585,230,70).
            _rect.Rect = new Rectangle((int)_textPosition.X - _rectMargin, (int)_textPosition.Y - _rectMargin, (int)textSize.X + _rectMargin * 2, (int)textSize.Y + _rectMargin * 2);
        }
    }



   
}
