/*
 * Builds a menu of every saved game that loads, with the quick save placed first, and starts
 * gameplay at the level of the chosen save. Each entry carries its loaded save object in Tag,
 * which the selection handler reads back.
 */
using System;
using System.Collections.Generic;
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.GameScreens
{
    class LoadGameScreen : MenuScreen
    {
        /// <summary>
        /// Label prefix for the save whose file name equals GlasshouseSaveGame.SaveGameFilename.
        /// </summary>
        private const string _quickSaveName = "Quick Saved Game";
        private readonly Dictionary<string, string> _namePathDictionary; 

        public LoadGameScreen()
            : base("Load Game")
        {
            _namePathDictionary = new Dictionary<string, string>();

            //the loaded saved game is stored in the menuEntry.Tag
            var savedGames = GlasshouseSaveGame.GetSaveGameFileNames();

            //if there are no saved games, still display the screen but without the saved game entries        
            if (savedGames.Count == 0)
            {
                MenuEntry noSavedGames = new MenuEntry("No Saved Games");
                // The placeholder entry behaves like Return.
                noSavedGames.Selected += onReturnSelected;
                AddMenuEntryAt(0, noSavedGames);
            }
            
            for (int i = 0; i < savedGames.Count; i++)
            {
                var gameName = savedGames[i];
                
                // Splits on backslashes so that only the last path segment, the file name, is
                // compared.
                var name = gameName.Split('\\');

                var game = GlasshouseSaveGame.LoadInstance(gameName);
                // A save that fails to load is left out of the menu.
                if (game == null)
                    continue;
                MenuEntry menuEntry;

                if (name[name.Length - 1] == GlasshouseSaveGame.SaveGameFilename)
                {
                    menuEntry = new MenuEntry(_quickSaveName + " - " + GlasshouseSaveGame.GetFriendlySaveName(game));
                    // The quick save is inserted at index 0; every other save is appended in the
                    // order the file names were returned.
                    AddMenuEntryAt(0, menuEntry);
                }
                else
                {
                    menuEntry = new MenuEntry(GlasshouseSaveGame.GetFriendlySaveName(game));
                    AddMenuEntry(menuEntry);

                }

                menuEntry.Tag = game;
                menuEntry.Selected += onLoadGameSelected;
            }

            MenuEntry returnEntry = new MenuEntry("Return");
            returnEntry.Selected += onReturnSelected;
            AddMenuEntry(returnEntry);
        }

        void onLoadGameSelected(object sender, EventArgs e)
        {
            // Clears every menu screen before the loading screen takes over.
            ScreenManager.RemoveAllScreens();

            MenuEntry menuEntry = sender as MenuEntry;
            GlasshouseSaveGame selected = menuEntry.Tag as GlasshouseSaveGame;
            // The commentary flag is restored before the gameplay screen is built, because the
            // game chooses its level manifest from this flag when it is constructed.
            GlasshouseEngine.IsDeveloperCommentary = selected.DeveloperCommentary;
            LoadingScreen.Load(true, new GameplayScreen(selected.CurrentLevel));
        }

        void onReturnSelected(object sender, EventArgs e)
        {
            ExitScreen();
        }

    }
}
