/*
 * Turns the main menu into a pause menu. After the base builds its entries, LoadContent relabels
 * Play as New, inserts Continue and Save, redirects Exit, and pushes a black background screen
 * just below itself. Continue, the cancel input and a closed save screen all end in OnCancel,
 * which hides the mouse and exits both the backdrop and the menu. New reaches OnCancel too, once
 * its confirmation box is accepted. Game must be set before Save is chosen, because it is handed
 * to SaveGameScreen.
 */
using System;
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.GameScreens
{
    class InGameMenuScreen : MainMenuScreen
    {
        private BackgroundScreen _bgScreen;

        protected MenuEntry _saveGameMenuEntry;
        protected MenuEntry _continueMenuEntry;

        #region Properties
        private GlasshouseGame _game;

        public GlasshouseGame Game
        {
            get { return _game; }
            set { _game = value; }
        }
        #endregion


        public override void LoadContent()
        {
            base.LoadContent();

            // New now asks for confirmation first; PlayGameMenuEntrySelected runs only when the
            // message box is accepted.
            _playGameMenuEntry.Message = "New";
            _playGameMenuEntry.Selected -= PlayGameMenuEntrySelected;
            _playGameMenuEntry.Selected += NewGameMenuEntrySelected;

            // OnGameExit calls MainMenuScreen.OnCancel, so Exit still shows the quit-application
            // confirmation. This class's own OnCancel only closes the menu.
            _exitMenuEntry.Selected -= OnCancel;
            _exitMenuEntry.Selected += OnGameExit;


            _continueMenuEntry = new MenuEntry("Continue", ScreenManager.MediumFont);
            _continueMenuEntry.Selected += OnCancel;

            // Continue goes in at index 0 and Save at index 2. Starting from the base list, the
            // order becomes Continue, New, Save, Developer Commentary, Load, Options, Controls,
            // Exit.
            AddMenuEntryAt(0, _continueMenuEntry);

            _saveGameMenuEntry = new MenuEntry("Save");
            _saveGameMenuEntry.Selected += onSaveGameEntrySelected;

            AddMenuEntryAt(2, _saveGameMenuEntry);


            GlasshouseEngine.ShowMouse(true);

            _bgScreen = new BackgroundScreen(100, "black");

            // The backdrop is inserted one index below this screen so it draws between the game
            // and the menu. This needs this screen to be in the ScreenManager already when
            // LoadContent runs.
            ScreenManager.AddScreenAt(ScreenManager.GetScreenIndex(this)-1, _bgScreen);
        }

        private void NewGameMenuEntrySelected(object sender, EventArgs e)
        {
            MessageBoxScreen exit = new MessageBoxScreen("Are you sure you want to exit this game and start a new one?");

            exit.Accepted += PlayGameMenuEntrySelected;

            ScreenManager.AddScreen(exit);
        }

        private void onSaveGameEntrySelected(object sender, EventArgs e)
        {
            SaveGameScreen sgScreen = new SaveGameScreen(_game, "Save Game");

            // Closing the save screen also closes the pause menu and its backdrop.
            sgScreen.Exited += OnCancel;

            ScreenManager.AddScreen(sgScreen);
        }

        private void OnGameExit(object sender, EventArgs e)
        {
            base.OnCancel();
        }

        public override void HandleInput(InputManager input)
        {
            base.HandleInput(input);

            if (input.MenuCancel)
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Closes the pause menu and backdrop first. The base handler then exits again and, once
        /// exited, clears all screens and loads a fresh GameplayScreen.
        /// </summary>
        protected override void PlayGameMenuEntrySelected(object sender, EventArgs e)
        {
            OnCancel();

            base.PlayGameMenuEntrySelected(sender, e);
        }

        /// <summary>
        /// Replaces the quit confirmation: cancelling only closes this menu and its backdrop.
        /// GameplayScreen's Exited handler then resumes play.
        /// </summary>
        protected override void OnCancel()
        {
            GlasshouseEngine.ShowMouse(false);

            _bgScreen.ExitScreen();
            ExitScreen();
        }
    }
}
