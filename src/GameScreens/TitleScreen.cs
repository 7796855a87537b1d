/*
 * Shows a centered message over a full-screen black sprite. ShowScreen starts timers that fade the
 * text in after one second, then fade everything out and exit the screen after four seconds.
 * FadingOut is raised when that fade begins, and input is ignored for the whole time.
 */
using System;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    class TitleScreen : MenuScreen
    {
        readonly UITextField _title;
        readonly UISprite _background;
        public EventHandler<EventArgs> FadingOut; 

        public TitleScreen(string message)
            : base("")
        {
            // Zero transition times leave all fading to the sprite and text alpha below.
            TransitionOnTime = TimeSpan.Zero;
            TransitionOffTime = TimeSpan.Zero;

            OtherScreenHasFocus = true;
            IsPopup = true;

            Viewport v = GlasshouseEngine.Device.Viewport;

            // A white texture tinted black through Color, stretched to the viewport size when the
            // screen is built.
            Texture2D white = TextureManager.GetTexture(Directories.GetTexturePath("Generic/Colors/White")).BaseTexture as Texture2D;
            _background = new UISprite(new Rectangle(0, 0, v.Width, v.Height), white);
            _background.Color = Color.Black;

            _title = new UITextField(Vector2.Zero, ScreenManager.MediumFont, message);
      
            _uiManager.AddUIElement(_background);
            _uiManager.AddUIElement(_title);

            CalculateTextPosition();

            // The text is placed while still invisible and stays hidden until ShowScreen fades it
            // in.
            _title.Alpha = 0f;
        }

        public string Message
        {
            get { return _title.Message; }

            set
            {
                // Repositions the text after a change, since its size, and so its centered spot,
                // depend on the message.
                _title.Message = value;
                CalculateTextPosition();
            }
        }

        public UISprite Background
        {
            get { return _background; }
        }

        public void ShowScreen()
        {
            _background.Alpha = 255f;
            _title.Alpha = 0f;

            // These timeouts count from the call: the text fades in over 1000 ms starting at 1 s,
            // and the fade-out begins at 4 s.
            IntervalManager.SetTimeout(new IntervalManager.IntervalManagerDelegate(() => { _title.AlphaTo(1.0f, 1000); }), 1000);
            IntervalManager.SetTimeout(new IntervalManager.IntervalManagerDelegate(() => { this.FadeOutScreen(); }), 4000);
        }

        private void FadeOutScreen()
        {
            // Input is blocked before listeners hear FadingOut, so nothing reacts while the screen
            // leaves.
            IgnoreInput = true;
            if (this.FadingOut != null)
            {
                this.FadingOut(this, EventArgs.Empty);
            }
            _title.AlphaTo(0f, 500);
            // The lambda given to the background's AlphaTo is what calls ExitScreen and removes
            // this screen.
            _background.AlphaTo(0f, 500, 500, (x) => { this.ExitScreen(); });
        }

        /// <summary>
        /// Left empty so no key or button can dismiss the card; only the timers end it.
        /// </summary>
        public override void HandleInput(InputManager input)
        {

        }

        void CalculateTextPosition()
        {
            Viewport v = GlasshouseEngine.Device.Viewport;
            Vector2 viewportSize = new Vector2(v.Width, v.Height);

            // Centres the text; a 200x40 text in a 1280x720 viewport lands at (540, 340).
            _title.Position = (viewportSize - _title.Size)/2;
        }
    }
}
