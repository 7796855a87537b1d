using System;
using System.Collections.Generic;
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// The screen for selecting which slot to save the game to
    /// </summary>
    class SaveGameScreen : MenuScreen
    {
        #region fields
        GlasshouseGame _game;
        List<GlasshouseSaveGame> _savedGames;
        const int SAVE_SLOTS = 9;

        int _slotToSave;
        #endregion

        #region Initialization

        /// <summary>
        /// Like the load game menu screen we reference to the calling Glasshouse Game screen
        /// and get a view of all the saved games as well, then do the same as the load game screen
        /// it also creates a 'return' menu item that allows you to bail our before you've saved
        /// </summary>
        public SaveGameScreen(GlasshouseGame game, string title)
            : base(title)
        {

            // Create our menu entries.
            this._game = game;
            _savedGames = SaveGameList();
            CreateSlotList();

            MenuEntry returnMenu = new MenuEntry("Return", ScreenManager.MediumFont);
            returnMenu.Selected += OnCancel;
            AddMenuEntry(returnMenu);

        }

        /// <summary>
        /// Goes through the fixed number of save slots and create an entry into the
        /// UI to represent it - should a save not exists for whats is come across then
        /// we can instead just mark it as 'free' for you to fill with a new saved game
        /// </summary>
        void CreateSlotList()
        {
            // first update our list of saved games
            _savedGames = SaveGameList();

            // now create MenuEntry objects for each.
            for (int i = 1; i <= _savedGames.Count; i++)
            {
                MenuEntry entry = _savedGames[i - 1] == null ? new MenuEntry("Slot " + i, ScreenManager.MediumFont) : new MenuEntry(GlasshouseSaveGame.GetFriendlySaveName(_savedGames[i - 1]), ScreenManager.MediumFont);
                entry.Selected += OnMenuEntrySelected;
                AddMenuEntry(entry);
            }
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when a save is selected
        /// Gets the slot to save the game to (1-n having and offset of -1 in it's array format)
        /// If the current slot has a saved game in it she'll will ask the user if they want to 
        /// overwrite it before allowing them to save
        /// </summary>
        void OnMenuEntrySelected(object sender, EventArgs e)
        {
            MenuEntry entry = (MenuEntry)sender;

            _slotToSave = _menuEntries.IndexOf(entry) + 1;
            if (_savedGames[_slotToSave - 1] != null)
            {
                var messageBox = new MessageBoxScreen("This will overwrite your previously saved game. \nAre you sure you want to continue?");
                messageBox.Accepted += OnSaveAccepted;
                ScreenManager.AddScreen(messageBox);
            }
            else
            {
                string saveName = GlasshouseSaveGame.SaveGamePrepend + _slotToSave;
                _game.SaveGame(saveName);
                OnCancel();
            }

        }

        void OnSaveAccepted(object sender, EventArgs e)
        {
            string saveName = GlasshouseSaveGame.SaveGamePrepend + _slotToSave;
            _game.SaveGame(saveName);
            OnCancel();
        }

        List<GlasshouseSaveGame> SaveGameList()
        {
            List<GlasshouseSaveGame> list = new List<GlasshouseSaveGame>();

            for (int i = 1; i <= SAVE_SLOTS; i++)
            {
                list.Add(GlasshouseSaveGame.LoadSavedSlot(i));
            }

            return list;
        }
        #endregion
    }
}
