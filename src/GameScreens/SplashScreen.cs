/*
 * Shows a logo centred on a full-screen black backdrop as a popup with no transition time.
 * ShowScreen makes the backdrop opaque and schedules FadeOutScreen after a delay. That fade raises
 * FadingOut, blocks input, fades the backdrop to zero and then exits the screen. Each update
 * copies the backdrop's alpha to the logo so both fade together. A menu-cancel press exits at
 * once.
 */
using System;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.GameScreens
{
    // ReSharper disable UnusedMember.Local
    // ReSharper disable ValueParameterNotUsed
    internal class SplashScreen : MenuScreen
    {
        private readonly UISprite _background;
        private readonly UISprite _logo;

        // ReSharper disable MemberCanBePrivate.Local
        public EventHandler<EventArgs> FadingOut;
        // ReSharper restore MemberCanBePrivate.Local

        public SplashScreen(string logoStr) : base("")
        {
            TransitionOnTime = TimeSpan.Zero;
            TransitionOffTime = TimeSpan.Zero;
            // Together with IsPopup, this marks the splash as a popup that starts as if another
            // screen has focus.
            OtherScreenHasFocus = true;
            IsPopup = true;

            Microsoft.Xna.Framework.Graphics.Viewport viewport = GlasshouseEngine.Device.Viewport;
            
            // A white texture stretched to the viewport and tinted black serves as the backdrop.
            Microsoft.Xna.Framework.Graphics.Texture2D pixel = TextureManager.GetTexture(Directories.GetTexturePath("Generic/Colors/White")).BaseTexture as Microsoft.Xna.Framework.Graphics.Texture2D;
            Microsoft.Xna.Framework.Graphics.Texture2D logo = TextureManager.GetTexture(Directories.GetTexturePath(logoStr)).BaseTexture as Microsoft.Xna.Framework.Graphics.Texture2D;

            _background = new UISprite(new Rectangle(0, 0, viewport.Width, viewport.Height), pixel)
                              {
                                  Color = Microsoft.Xna.Framework.Graphics.Color.Black
                              };

            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            _logo = new UISprite(new Rectangle(0, 0, logo.Width, logo.Height), logo, Microsoft.Xna.Framework.Graphics.Color.White);
            // Centres the logo; for an 800x600 viewport and a 256x128 logo it lands at (272,236).
            _logo.Position = new Vector2(screenSize.X / 2 - _logo.Width / 2f, screenSize.Y / 2 - _logo.Height / 2f);
            
            _uiManager.AddUIElement(_background);
            _uiManager.AddUIElement(_logo);
        }

        public UISprite Background
        {
            get { return _background; }
        }

        public void ShowScreen(int delay)
        {
            // The backdrop becomes fully opaque before the timeout is set, so each call restarts
            // from full visibility.
            _background.Alpha = 255;

            IntervalManager.IntervalManagerDelegate callback = FadeOutScreen;           
            IntervalManager.SetTimeout(callback, delay);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The logo has no fade of its own; it mirrors the backdrop, so AlphaTo on the backdrop
            // fades both.
            _logo.Alpha = _background.Alpha;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Input is blocked before listeners hear FadingOut; the screen exits only from the AlphaTo
        /// completion callback.
        /// </summary>
        private void FadeOutScreen()
        {
            IgnoreInput = true;
            if(FadingOut != null) FadingOut(this, EventArgs.Empty);
            _background.AlphaTo(0, 500, 500, delegate { ExitScreen(); });
        }

        /// <summary>
        /// Replaces the menu's input handling entirely: base.HandleInput is not called, so only
        /// cancel is acted on.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            if (input.MenuCancel)
            {
                ExitScreen();
            }
        }
    }
    // ReSharper restore ValueParameterNotUsed
    // ReSharper restore UnusedMember.Local
}
