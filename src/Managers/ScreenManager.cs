using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GlasshouseEngine.GameScreens;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Textures;
using GlasshouseEngine.Settings;

namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// Represents an application-wide screen manager.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Whether the ScreenManager has been initialized.
        /// </summary>
        private static bool _initialized = false;
        private static readonly List<GameScreen> _screens = new List<GameScreen>();
        private static readonly List<GameScreen> _screensToUpdate = new List<GameScreen>();
        private static SpriteBatch _spriteBatch;
        private static SpriteFont _creditFont;
        private static SpriteFont _mediumFont;
        private static SpriteFont _largeFont;
        private bool _traceEnabled;

        public static GameScreen[] GetScreens()
        {
            return _screens.ToArray();
        }

        #endregion

        #region Properties

        public static bool Initialized { get { return _initialized; } }

        public static SpriteBatch SpriteBatch { get { return _spriteBatch; } }

        public static SpriteFont CreditFont { get { return _creditFont; } }

        public static SpriteFont MediumFont { get { return _mediumFont; } }

        public static SpriteFont LargeFont { get { return _largeFont; } }

        public bool TraceEnabled { get { return _traceEnabled; } set { _traceEnabled = value; } }

        #endregion

        #region ScreenManager Constructor

        public ScreenManager( Game game )
            : base( game )
        {
            this.Enabled = true;
        }
        #endregion

        #region ScreenManager Logic

        protected override void LoadContent()
        {
            base.LoadContent();

            _spriteBatch = new SpriteBatch( GlasshouseEngine.Device );
            _mediumFont = GlasshouseEngine.ContentManager.Load<SpriteFont>( Directories.GetFontPath( "GlasshouseMedium" ) );
            _largeFont = GlasshouseEngine.ContentManager.Load<SpriteFont>( Directories.GetFontPath( "GlasshouseLarge" ) );
            _creditFont = GlasshouseEngine.ContentManager.Load<SpriteFont>( Directories.GetFontPath( "GlasshouseCredits" ) );

            foreach ( GameScreen screen in _screens )
                screen.LoadContent();
        }

        /// <summary>
        /// Unloads all the content
        /// </summary>
        protected override void UnloadContent()
        {
            foreach ( GameScreen screen in _screens )
                screen.UnloadContent();

            base.UnloadContent();
        }

        /// <summary>
        /// Initializes the screen manager.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _initialized = true;
        }

        /// <summary>
        /// Allows the game screen manager to run logic such
        /// as updating the transition position and the visibility
        /// if existent.
        /// </summary>
        /// <param name="gameTime">Information about the time of the
        /// current game.</param>
        public override void Update( GameTime gameTime )
        {
            // Make a copy of the screens array opposed to the list itself so we can modify the list while
            // enumerating.
            _screensToUpdate.Clear();

            foreach ( GameScreen screen in _screens )
                _screensToUpdate.Add( screen );

           

            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Handle input on all screens
            while ( _screensToUpdate.Count > 0 )
            {
                // Get a screen to handle input
                GameScreen currentScreen = _screensToUpdate[_screensToUpdate.Count - 1];
                _screensToUpdate.RemoveAt( _screensToUpdate.Count - 1 );

                // Update the current screen
                currentScreen.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen );

                // If the current screen is either running or transitioning, update it
                if ( currentScreen.ScreenState == ScreenState.TransitionOn || currentScreen.ScreenState == ScreenState.Active )
                {
                    if ( !currentScreen.IgnoreInput && !otherScreenHasFocus )
                    {
                        // Handle input
                        currentScreen.HandleInput( GlasshouseEngine.Input );

                        // Input was successfully handled, lock input out
                        otherScreenHasFocus = true;
                    }

                    // If the current screen is non-popup, lock out the next screens as they cannot
                    // receieve any input
                    if ( !currentScreen.IsPopup )
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Allows the screen manager to logically draw its contents. Delegates
        /// to the visibile screens and their respective draw methods.
        /// </summary>
        /// <param name="gameTime">Information about the current game time.</param>
        public override void Draw( GameTime gameTime )
        {
            _spriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None );

            foreach ( GameScreen screen in _screens )
            {
                if ( screen.ScreenState == ScreenState.Hidden )
                    continue;

                // Draw the Glasshouse screen
                screen.Draw( gameTime, _spriteBatch );
            }

            _spriteBatch.End();

            foreach ( GameScreen screen in _screens )
            {
                if ( screen.ScreenState == ScreenState.Hidden )
                    continue;

                screen.PostUIDraw( gameTime );
            }
        }

        #endregion

        #region Screen List Related Operations

        public static void AddScreen( GameScreen screen )
        {
            _screens.Add( screen );

            if ( _initialized )
                screen.LoadContent();
        }

        public static void AddScreenAt( int index, GameScreen screen )
        {
            _screens.Insert( index, screen );

            if ( _initialized )
                screen.LoadContent();
        }

        public static int GetScreenIndex( GameScreen screen )
        {
            return _screens.IndexOf( screen );
        }

        public static void RemoveScreen( GameScreen screen )
        {
            if ( _initialized )
                screen.UnloadContent();

            _screens.Remove( screen );
            _screensToUpdate.Remove( screen );
        }

        public static void RemoveAllScreens()
        {
            for ( int i = _screens.Count - 1; i >= 0; i-- )
            {
                GameScreen s = _screens[ i ];

                if ( _initialized )
                    s.UnloadContent();

                _screens.Remove( s );
                _screensToUpdate.Remove( s );
            }
        }

        #endregion

        #region ScreenManager Draw Helper Methods

        public static void FadeBackBufferToBlack( int alpha, SpriteBatch batch )
        {
            Viewport viewport = GlasshouseEngine.Device.Viewport;

            batch.Draw(
                TextureManager.GetTexture( Directories.GetTexturePath( "black" ) ).BaseTexture as Texture2D, 
                new Rectangle( 0, 0, viewport.Width, viewport.Height ), 
                new Color( (byte)0, (byte)0, (byte)0, (byte)alpha ) );
        }

        /// <summary>
        /// Called when the graphics device has changed and we need to
        /// update the settings.
        /// </summary>
        public static void GraphicsDeviceUpdated()
        {
            // Update all our screens
            foreach ( GameScreen screen in _screens )
            {
                screen.GraphicsSettingsUpdated();
            }
        }


        #endregion


    }
}
