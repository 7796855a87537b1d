/*
 * Implements the loading handoff described in the comment above the class. Load asks every current
 * screen to exit and adds a loading screen that holds the screens to show next. The handoff is
 * split across two calls: Draw sets a flag once this screen is fully played in and alone in the
 * manager, and the following Update removes the loading screen and adds the waiting screens. When
 * loading is flagged as slow, a centred loading message and a random tip fade in and out with the
 * screen's transition alpha.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI;
using GlasshouseEngine.Helpers;

namespace GlasshouseEngine.GameScreens
{
    // The loading screen coordinates transitions between the menu system and the
    // game itself. Normally one screen will transition off at the same time as
    // the next screen is transitioning on, but for larger transitions that can
    // take a longer time to load their data, we want the menu system to be entirely
    // gone before we start loading the game. This is done as follows:
    //
    // - Tell all the existing screens to transition off.
    // - Activate a loading screen, which will transition on at the same time.
    // - The loading screen watches the state of the previous screens.
    // - When it sees they have finished transitioning off, it activates the real
    //   next screen, which may take a long time to load its data. The loading
    //   screen will be the only thing displayed while this load is taking place.

    class LoadingScreen : GameScreen
    {
        #region Fields

        private const string _message = "Loading...";

        /// <summary>
        /// When this is false nothing is drawn, so quick loads show no text.
        /// </summary>
        private bool _loadingIsSlow;
        private bool _otherScreensAreGone;

        private Vector2 _tipPosition;
        private Vector2 _loadingPosition;

        private Color _textColor;

        private readonly string _tip;
        private readonly GameScreen[] _screensToLoad;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this._loadingIsSlow = loadingIsSlow;
            this._screensToLoad = screensToLoad;

            this._textColor = Color.White;

            Random random = new Random();
            // Picks one tip uniformly from the string library's list. An empty list makes Next
            // return 0 and the index lookup throw.
            _tip = Helpers.StringLibrary.loadingScreenTips[random.Next(Helpers.StringLibrary.loadingScreenTips.Count)];
            // Positions depend on the measured size of the chosen tip, so this call must come
            // after _tip is set.
            CalculatePositions();
        }
        #endregion Constructors

        #region Public Methods

        public static void Load(bool loadingIsSlow, params GameScreen[] screensToLoad)
        {
            // Screens with a zero TransitionOffTime leave the manager during this call. The others
            // fade out while the loading screen fades in.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                screen.ExitScreen();
            }
            var loadingScreen = new LoadingScreen(loadingIsSlow, screensToLoad);

            ScreenManager.AddScreen(loadingScreen);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The flag is set in Draw, so the handoff happens on the first Update after a Draw
            // that found this screen active and alone.
            if (this._otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);
                foreach (GameScreen screen in this._screensToLoad)
                {
                    // Null entries in the params array are skipped rather than added.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            if (this.ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                this._otherScreensAreGone = true;
            }

            if (_loadingIsSlow)
            {
                // Only the alpha byte changes, so the white text fades together with the screen.
                this._textColor.A = TransitionAlpha;
                batch.DrawString(ScreenManager.MediumFont, _message, _loadingPosition, this._textColor);
                batch.DrawString(ScreenManager.MediumFont, _tip, _tipPosition, this._textColor);
            }

            // Sets device state for 3D drawing: no face culling, depth testing on, and alpha
            // blending and alpha testing off.
            GlasshouseEngine.Device.RenderState.CullMode = CullMode.None;
            GlasshouseEngine.Device.RenderState.DepthBufferEnable = true;
            GlasshouseEngine.Device.RenderState.AlphaBlendEnable = false;
            GlasshouseEngine.Device.RenderState.AlphaTestEnable = false;
        }

        public override void GraphicsSettingsUpdated()
        {
            CalculatePositions();
            base.GraphicsSettingsUpdated();
        }

        private void CalculatePositions()
        {
            // Centres the message on both axes by subtracting half its measured width and height
            // from the screen centre.
            _loadingPosition.X = ScreenPositions.ScreenCenter.X - (ScreenManager.MediumFont.MeasureString(_message).X / 2f);
            _loadingPosition.Y = ScreenPositions.ScreenCenter.Y - (ScreenManager.MediumFont.MeasureString(_message).Y / 2f);

            _tipPosition.X = ScreenPositions.ScreenCenter.X - (ScreenManager.MediumFont.MeasureString(_tip).X / 2f);
            // Places the tip two text heights above the bottom margin. For example, a margin Y of
            // 680 and a tip height of 20 give Y = 640.
            _tipPosition.Y = ScreenPositions.BottomRightMargin.Y - (ScreenManager.MediumFont.MeasureString(_tip).Y * 2);
        }

        #endregion Public Methods
    }
}
