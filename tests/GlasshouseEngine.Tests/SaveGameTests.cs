/*
 * Checks quick saves, slot saves and the Load screen through the running game, reading and writing
 * the save XML files in StorageContainer.TitleLocation. Each file is named by a prefix followed by
 * _SaveGame.xml: an empty prefix for the quick save and SlotN for slot N. The constructor deletes
 * every such file, so each test starts with no saves. The files' XML is checked with plain string
 * matches, not parsed.
 */
using System.IO;
using System.Linq;
using GlasshouseEngine.Core;
using GlasshouseEngine.GameScreens;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// Quick save and load, slot saves and the Load screen, in the folder beside the exe.
    /// </summary>
    [Collection("Game")]
    public class SaveGameTests
    {
        private readonly GameFixture _game;

        public SaveGameTests(GameFixture game)
        {
            _game = game;
            foreach (string save in Directory.GetFiles(StorageContainer.TitleLocation, "*_SaveGame.xml"))
                File.Delete(save);
        }

        /// <summary>
        /// An empty name gives the quick save file, "Slot3" gives _Slot3_SaveGame.xml's name
        /// without the underscore, that is Slot3_SaveGame.xml.
        /// </summary>
        private static string SaveFile(string name)
        {
            return Path.Combine(StorageContainer.TitleLocation, name + "_SaveGame.xml");
        }

        [Fact]
        public void F12QuickSavesTheLevelItsTitleTheTimeAndTheCommentaryFlag()
        {
            // Play is given true as its second argument here, and the quick save must then record
            // DeveloperCommentary as true.
            _game.Play(null, true);
            File.Delete(SaveFile(""));

            _game.Press(Keys.F12);

            string save = File.ReadAllText(SaveFile(""));
            Assert.Contains("<CurrentLevel>Level1</CurrentLevel>", save);
            Assert.Contains("<LevelName>Level 1: The Plate</LevelName>", save);
            Assert.Contains("<DeveloperCommentary>true</DeveloperCommentary>", save);
            // Only the date part of CurrentTime is compared, taken from the clock when the check
            // runs.
            Assert.Contains("<CurrentTime>" + System.DateTime.Now.ToString("yyyy-MM-dd"), save);
        }

        [Fact]
        public void F9QuickLoadsTheSavedLevelAndTheGameGoesOnFromIt()
        {
            _game.Play("Level2");
            _game.Press(Keys.F12);
            string quickSave = File.ReadAllText(SaveFile(""));
            // Starting Level1 comes between the save and the load, so the Level2 quick save text
            // is written back just before F9 whatever that start did to the file.
            GlasshouseGame game = _game.Play();
            File.WriteAllText(SaveFile(""), quickSave);

            _game.Press(Keys.F9);
            _game.WaitFor(() => game.Level.LevelName == "Level2", 10000);
            // Deleting the quick save and saving again shows that the game now runs Level2 after
            // the load.
            File.Delete(SaveFile(""));
            _game.Press(Keys.F12);
            Assert.Contains("<CurrentLevel>Level2</CurrentLevel>", File.ReadAllText(SaveFile("")));
        }

        [Fact]
        public void F9WithNoOrAnEmptyQuickSaveGoesOnPlayingAndLoadLeavesTheEmptySaveOut()
        {
            GlasshouseGame game = _game.Play("Level2");
            // The first F9 finds no quick save, since the constructor deleted it, and the second
            // finds an empty file. Neither may change the level, and the Load screen must list
            // only Return, with no entry for the empty file.
            _game.Press(Keys.F9);
            File.WriteAllText(SaveFile(""), "");
            _game.Press(Keys.F9);
            _game.Frames(5);
            Assert.Equal("Level2", _game.Do(() => game.Level.LevelName));

            _game.ToMainMenu();
            _game.ClickEntry("Load");
            Assert.Equal(new[] { "Return" }, _game.Do(() => GameFixture.Entries((MenuScreen)ScreenManager.GetScreens().Last()).Select(e => e.Message)));
        }

        [Fact]
        public void SaveWritesAFreeSlotAtOnceAndAsksBeforeOverwritingAUsedOne()
        {
            GlasshouseGame game = _game.Play();
            _game.Press(Keys.Escape);
            _game.ClickEntry("Save");
            // The Save screen lists Slot 1 to Slot 9 and then Return; a free slot is written at
            // once, and play must resume with only a title screen left among the menus.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => "Slot " + i).Concat(new[] { "Return" }),
                _game.Do(() => GameFixture.Entries((MenuScreen)ScreenManager.GetScreens().Last()).Select(e => e.Message)));
            _game.ClickEntry("Slot 3");
            Assert.Contains("<CurrentLevel>Level1</CurrentLevel>", File.ReadAllText(SaveFile("Slot3")));
            _game.WaitFor(() => !game.IsPaused && !ScreenManager.GetScreens().OfType<MenuScreen>().Any(s => !(s is TitleScreen)), 5000);

            // Replacing the stored title marks slot 3 as holding an older game, and its entry,
            // third in the list, then starts with "Old Game - ". Choosing it asks first: Escape
            // must leave the file as it was, and Enter must overwrite it with the current level's
            // title.
            File.WriteAllText(SaveFile("Slot3"), File.ReadAllText(SaveFile("Slot3")).Replace("Level 1: The Plate", "Old Game"));
            _game.Press(Keys.Escape);
            _game.ClickEntry("Save");
            string used = _game.Do(() => GameFixture.Entries((MenuScreen)ScreenManager.GetScreens().Last())[2].Message);
            Assert.StartsWith("Old Game - ", used);
            _game.ClickEntry(used);
            Assert.IsType<MessageBoxScreen>(_game.Top);
            _game.Press(Keys.Escape);
            Assert.Contains("Old Game", File.ReadAllText(SaveFile("Slot3")));

            _game.ClickEntry(used);
            _game.Press(Keys.Enter);
            _game.WaitFor(() => File.ReadAllText(SaveFile("Slot3")).Contains("Level 1: The Plate"), 5000);
        }

        [Fact]
        public void LoadListsTheQuickSaveFirstThenTheSlotsAndStartsTheChosenLevelWithItsCommentaryFlag()
        {
            _game.Play();
            _game.Press(Keys.Escape);
            _game.ClickEntry("Save");
            _game.ClickEntry("Slot 1");
            _game.Play("Level2", true);
            _game.Press(Keys.F12);

            _game.ToMainMenu();
            _game.ClickEntry("Load");
            // The Load list holds the quick save first, then the slot 1 save, then Return. Loading
            // the quick save, made from Level2 with commentary on, must start Level2 with
            // IsDeveloperCommentary set.
            string[] entries = _game.Do(() => GameFixture.Entries((MenuScreen)ScreenManager.GetScreens().Last()).Select(e => e.Message).ToArray());
            Assert.Equal(3, entries.Length);
            Assert.StartsWith("Quick Saved Game - Level 2: The Sentry - ", entries[0]);
            Assert.StartsWith("Level 1: The Plate - ", entries[1]);
            Assert.Equal("Return", entries[2]);

            _game.ClickEntry(entries[0]);
            _game.WaitFor(() => _game.Gameplay != null && _game.Gameplay.GGame != null && _game.Gameplay.GGame.Enabled, 20000);
            Assert.Equal("Level2", _game.Do(() => _game.Gameplay.GGame.Level.LevelName));
            Assert.True(global::GlasshouseEngine.GlasshouseEngine.IsDeveloperCommentary);
        }
    }
}
