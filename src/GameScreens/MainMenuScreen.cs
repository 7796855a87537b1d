/*
 * Builds the title menu: six entries in the order Play, Developer Commentary, Load, Options,
 * Controls, Exit, plus a title sprite kept in the inherited UI manager. Update keeps the title
 * faded with the screen transition and placed just above the first entry. Play and Developer
 * Commentary set the engine-wide commentary flag, then share HandleGenericPlay, which exits this
 * screen and, once it has gone, clears the stack and loads a new GameplayScreen. Options, Load and
 * Controls push their own screens on top. Cancelling asks for confirmation before the application
 * exits. The entries are protected and the handlers virtual so a subclass can relabel and rewire
 * them.
 */
using System;
using Microsoft.Xna.Framework;
using GlasshouseEngine.UI.Controls;
using GlasshouseEngine.UI;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;

namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields
        protected MenuEntry _playGameMenuEntry;
        protected MenuEntry _developerCommentaryMenuEntry;
        protected MenuEntry _controlsMenuEntry;
        protected MenuEntry _loadGameMenuEntry;
        protected MenuEntry _exitMenuEntry;
        protected MenuEntry _optionsMenuEntry;

        protected UISprite _titleSprite;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("")
        {
            _playGameMenuEntry = new MenuEntry("Play");
            _developerCommentaryMenuEntry = new MenuEntry("Developer Commentary");
            _loadGameMenuEntry = new MenuEntry("Load");
            _controlsMenuEntry = new MenuEntry("Controls");
            _exitMenuEntry = new MenuEntry("Exit");

            _playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            _developerCommentaryMenuEntry.Selected += DeveloperCommentaryMenuEntrySelected;
            _loadGameMenuEntry.Selected += LoadGameMenuEntrySelected;
            _controlsMenuEntry.Selected += ControlsMenuEntrySelected;
            // Exit reuses OnCancel, so choosing Exit and pressing cancel both lead to the same
            // confirmation.
            _exitMenuEntry.Selected += OnCancel;

            AddMenuEntry(_playGameMenuEntry);
            AddMenuEntry(_developerCommentaryMenuEntry);
            AddMenuEntry(_loadGameMenuEntry);

            _optionsMenuEntry = new MenuEntry("Options");
            _optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            AddMenuEntry(_optionsMenuEntry);
            AddMenuEntry(_controlsMenuEntry);
            AddMenuEntry(_exitMenuEntry);

            // The title texture is the TextureManager entry's BaseTexture cast with as, so a
            // texture of another type leaves tex null.
            Microsoft.Xna.Framework.Graphics.Texture2D tex = TextureManager.GetTexture(Directories.GetTexturePath("MainTitle")).BaseTexture as Microsoft.Xna.Framework.Graphics.Texture2D;

            _titleSprite = new UISprite(Vector2.Zero, tex);

            // Adding the sprite to the inherited _uiManager lets the base screen update and draw
            // it with the menu.
            _uiManager.AddUIElement(_titleSprite);
        }

        #endregion

        #region UI Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Following TransitionAlpha makes the title fade in and out with the menu.
            _titleSprite.Alpha = TransitionAlpha;

            // The title sits 4 pixels left of the first entry, with its bottom 10 pixels above it.
            // For example, an entry at (100,300) and a title 80 high give (96,210). In
            // InGameMenuScreen the first entry is Continue.
            _titleSprite.Position = _menuEntries[0].Position - new Vector2(4, 10 + _titleSprite.Height);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region Handle Input
        #region Main Buttons



        private void DeveloperCommentaryMenuEntrySelected(object sender, EventArgs e)
        {
            // The flag is engine-wide and stays set until PlayGameMenuEntrySelected clears it.
            GlasshouseEngine.IsDeveloperCommentary = true;

            HandleGenericPlay();
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        protected virtual void PlayGameMenuEntrySelected(object sender, EventArgs e)
        {
            GlasshouseEngine.IsDeveloperCommentary = false; 

            HandleGenericPlay();
        }

        private void HandleGenericPlay()
        {
            // ExitScreen only starts the transition out. The handler added next is meant to run
            // when Exited is raised later, and each call adds another anonymous handler.
            ExitScreen();

            Exited += delegate(object s, EventArgs ev)
            {
                // Once this screen has finished exiting, every screen is removed and a
                // GameplayScreen with no level name is loaded through LoadingScreen.
                ScreenManager.RemoveAllScreens();

                LoadingScreen.Load(true, new GameplayScreen());
            };
        }



        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        protected virtual void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen());
        }


        #endregion

        protected virtual void ControlsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new ControlsScreen());
        }

        protected virtual void LoadGameMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new LoadGameScreen());
        }

        /// <summary>
        /// Cancel never exits directly; it pushes a confirmation box, and only Accepted closes the
        /// application.
        /// </summary>
        protected override void OnCancel()
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit?");

            confirmExitMessageBox.Accepted += ExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "confirm exit"
        /// message box.
        /// </summary>
        protected static void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Static, so it can be subscribed without an instance; it ends the whole game through
            // the engine.
            GlasshouseEngine.Game.Exit();
        }

        #endregion
    }
}
