/*
 * Drives the running game through the shared GameFixture the way a player would, with key presses,
 * mouse moves and clicks, and checks which screens end up on the stack. Each test builds a new
 * instance, so the constructor first returns the game to the main menu. Tests that change the
 * settings file, the resolution or the window's closing behaviour set them back at the end,
 * because every test in the "Game" collection shares one game.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GlasshouseEngine.Core;
using GlasshouseEngine.GameScreens;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// What a player sees from the start: window, splash screens, main menu and its screens.
    /// </summary>
    [Collection("Game")]
    public class StartAndMenuTests
    {
        private readonly GameFixture _game;

        public StartAndMenuTests(GameFixture game)
        {
            _game = game;
            // Each test starts from the main menu with its first entry highlighted; the menu test
            // relies on that starting point.
            _game.ToMainMenu();
        }

        [Fact]
        public void StartPicksTheSmallestResolutionOfTheScreenAndFadesTheSplashScreensInTurn()
        {
            // With no settings file, Initialize falls back to defaults, so the startup check has
            // to pick a resolution itself and then write the file again.
            File.Delete(Path.Combine(StorageContainer.TitleLocation, "GameSetting.xml"));
            _game.Do(() =>
            {
                GameSettings.Initialize();
                _game.Game.Components.OfType<GlasshouseRenderingEngine>().Single().CheckStartupResolution();
            });
            // Two frames pass before the window size is read; the assert expects 640 x 480.
            _game.Frames(2);
            Assert.Equal(new System.Drawing.Size(640, 480), _game.Do(() => _game.Window.ClientSize));
            Assert.True(File.Exists(Path.Combine(StorageContainer.TitleLocation, "GameSetting.xml")));

            _game.Do(() =>
            {
                // Clearing every screen before running the start sequence again leaves only the
                // screens that start-up pushes, listed bottom to top.
                ScreenManager.RemoveAllScreens();
                _game.Game.BeginRunAgain();
            });
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen", "SplashScreen", "SplashScreen" },
                _game.Do(() => ScreenManager.GetScreens().Select(s => s.GetType().Name).ToArray()));
            // Escape ends only the top splash within 5 s; the second one must then fade out by
            // itself within 15 s, with no key pressed, leaving the main menu on top.
            _game.Press(Keys.Escape);
            _game.WaitFor(() => ScreenManager.GetScreens().OfType<SplashScreen>().Count() == 1, 5000);
            _game.WaitFor(() => !ScreenManager.GetScreens().OfType<SplashScreen>().Any(), 15000);
            Assert.IsType<MainMenuScreen>(_game.Top);
        }

        [Fact]
        public void MainMenuListsItsEntriesAndMovesTheHighlightByKeysAndMouse()
        {
            var menu = (MainMenuScreen)_game.Top;
            Assert.Equal(new[] { "Play", "Developer Commentary", "Load", "Options", "Controls", "Exit" },
                _game.Do(() => GameFixture.Entries(menu).Select(e => e.Message).ToArray()));

            // From the first entry, Down twice moves the highlight 0 → 1 → 2, and Up moves it back
            // to 1.
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            Assert.True(_game.Do(() => GameFixture.Entries(menu)[2].Highlighted));
            _game.Press(Keys.Up);
            Assert.True(_game.Do(() => GameFixture.Entries(menu)[1].Highlighted));

            var options = _game.Do(() => GameFixture.Entries(menu)[3].Rect);
            // The pointer rests 3 px inside the Options entry with the button released, so the
            // entry is hovered and not clicked; Enter then acts on the entry the mouse
            // highlighted.
            _game.MoveMouse(options.X + 3, options.Y + 3, ButtonState.Released);
            Assert.True(_game.Do(() => GameFixture.Entries(menu)[3].Highlighted));
            _game.Press(Keys.Enter);
            Assert.IsType<OptionsScreen>(_game.Top);
        }

        [Fact]
        public void ExitAsksFirstCancelReturnsToTheMenuAndOkEndsTheGame()
        {
            // Up from the first entry has to land on Exit, the last of the six, for Enter to open
            // the confirmation box.
            _game.Press(Keys.Up);
            _game.Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(_game.Top);
            _game.Press(Keys.Escape);
            _game.WaitFor(() => ScreenManager.GetScreens().Last() is MainMenuScreen, 5000);

            bool closing = false;
            // The handler records that closing began and cancels it, so the window, which later
            // tests share, stays open; it is removed again at the end.
            FormClosingEventHandler veto = (sender, e) => { closing = true; e.Cancel = true; };
            _game.Do(() => _game.Window.FormClosing += veto);
            _game.ClickEntry("Exit");
            Assert.IsType<MessageBoxScreen>(_game.Top);
            _game.Press(Keys.Enter);
            _game.WaitFor(() => closing, 5000);
            _game.Do(() => _game.Window.FormClosing -= veto);
        }

        [Fact]
        public void OptionsAreSavedOnReturnAndReadBackAtTheNextStart()
        {
            string file = Path.Combine(StorageContainer.TitleLocation, "GameSetting.xml");
            // Deleting the file makes Initialize use defaults, where Bloom is on.
            File.Delete(file);
            _game.Do(() => GameSettings.Initialize());
            _game.ClickEntry("Options");
            var options = (OptionsScreen)_game.Top;
            Assert.True(_game.Do(() => GameSettings.SavedSettings.Bloom));

            // The checkbox is a private field of OptionsScreen, so reflection is the only way to
            // read where it is drawn.
            var bloom = _game.Do(() => ((UI.Controls.UICheckBox)typeof(OptionsScreen).GetField("_bloomCheckbox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(options)).Rect);
            // Press on the box, drag 200 px off it, release there, then come back still released:
            // this must not toggle Bloom.
            _game.MoveMouse(bloom.X + 2, bloom.Y + 2, ButtonState.Pressed);
            _game.MoveMouse(bloom.X + 200, bloom.Y + 2, ButtonState.Pressed);
            _game.MoveMouse(bloom.X + 200, bloom.Y + 2, ButtonState.Released);
            _game.MoveMouse(bloom.X + 2, bloom.Y + 2, ButtonState.Released);
            Assert.True(_game.Do(() => GameSettings.SavedSettings.Bloom), "a press dragged off the box is no click");
            _game.Click(bloom.X + 2, bloom.Y + 2);
            // Leaving Options with Escape writes the file, which must now hold Bloom off;
            // Initialize then reads that value back.
            _game.Press(Keys.Escape);
            Assert.Contains("<Bloom>false</Bloom>", File.ReadAllText(file));

            _game.Do(() => GameSettings.Initialize());
            Assert.False(_game.Do(() => GameSettings.SavedSettings.Bloom));
            _game.Do(() =>
            {
                // Puts back Bloom on and 640 x 480 so later tests see the same saved settings.
                GameSettings.SavedSettings.Bloom = true;
                GameSettings.SavedSettings.ResolutionWidth = 640;
                GameSettings.SavedSettings.ResolutionHeight = 480;
                GameSettings.Save();
            });
        }

        [Fact]
        public void PickingAResolutionResizesTheWindowAlsoOnAScreenShapeTheTableLacks()
        {
            _game.ClickEntry("Options");
            var options = (OptionsScreen)_game.Top;
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var resolutions = _game.Do(() => (UI.Controls.UIComboBox)typeof(OptionsScreen).GetField("_resolutionSettings", flags).GetValue(options));
            // Forces the private aspect ratio to 5/3 (about 1.667) before the list opens.
            _game.Do(() => typeof(OptionsScreen).GetField("_aspectRatio", flags).SetValue(options, 5f / 3f));

            var box = _game.Do(() => resolutions.Rect);
            _game.Click(box.X + 3, box.Y + 3);
            // Once the box is open, the third item reads "800 x 600", and clicking it must resize
            // the window's client area to exactly that.
            Assert.Equal("800 x 600", _game.Do(() => resolutions[2].Message));
            var item = _game.Do(() => resolutions[2].Rect);
            _game.Click(item.X + 3, item.Y + 3);
            Assert.Equal(new System.Drawing.Size(800, 600), _game.Do(() => _game.Window.ClientSize));

            _game.Do(() =>
            {
                GameSettings.SavedSettings.ResolutionWidth = 640;
                GameSettings.SavedSettings.ResolutionHeight = 480;
                GameSettings.Save();
                // Saving 640 x 480 and applying it returns the shared window to its starting size.
                global::GlasshouseEngine.GlasshouseEngine.ApplyResolutionChange();
            });
        }

        [Fact]
        public void ControlsShowsThePictureUntilReturn()
        {
            _game.ClickEntry("Controls");
            var controls = Assert.IsType<ControlsScreen>(_game.Top);
            _game.Press(Keys.Escape);
            // Escape starts the transition off at once; the screen leaves the stack only after it
            // finishes.
            Assert.Equal(ScreenState.TransitionOff, _game.Do(() => controls.ScreenState));
            _game.WaitFor(() => ScreenManager.GetScreens().Last() is MainMenuScreen, 5000);
        }

        [Fact]
        public void LoadWithNoSavedGameSaysSoAndGoesBack()
        {
            // Deleting every save file makes the load list show only "No Saved Games" and
            // "Return".
            foreach (string save in Directory.GetFiles(StorageContainer.TitleLocation, "*_SaveGame.xml"))
                File.Delete(save);

            _game.ClickEntry("Load");
            var load = (LoadGameScreen)_game.Top;
            Assert.Equal(new[] { "No Saved Games", "Return" }, _game.Do(() => GameFixture.Entries(load).Select(e => e.Message).ToArray()));
            _game.Press(Keys.Enter);
            _game.WaitFor(() => ScreenManager.GetScreens().Last() is MainMenuScreen, 5000);
        }

        [Fact]
        public void EachPrintScreenSavesANewPng()
        {
            // Creating the folder first lets Directory.GetFiles count zero files instead of
            // throwing when the folder is missing.
            Directory.CreateDirectory(Directories.ScreenshotsDirectory);
            int before = Directory.GetFiles(Directories.ScreenshotsDirectory, "*.png").Length;

            _game.Press(Keys.PrintScreen);
            _game.Press(Keys.PrintScreen);

            // Two presses must give two more files, so the second shot may not overwrite the
            // first.
            Assert.Equal(before + 2, Directory.GetFiles(Directories.ScreenshotsDirectory, "*.png").Length);
        }
    }
}
