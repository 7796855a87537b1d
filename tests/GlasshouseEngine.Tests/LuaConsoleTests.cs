/*
 * Checks the in-game Lua console by reaching its Windows Forms form through private fields and
 * driving its text box as a player would. The constructor runs for every test and starts a game
 * each time. It then takes the LuaConsole from GlasshouseEngine's static _console field and its
 * form from _consoleForm. Type sets the input text and calls OnKeyUp by reflection, then lets two
 * frames pass before any check reads the history, the input box or the game's state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.UI;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// The Lua console: opened with ~ during play, each line typed into it run by LuaManager.
    /// </summary>
    [Collection("Game")]
    public class LuaConsoleTests
    {
        /// <summary>
        /// Covers both instance and static private members, so one set of flags finds the static
        /// _console, the instance _consoleForm, OnKeyUp and the static noGrav.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly GameFixture _game;
        private readonly GlasshouseGame _play;
        private readonly Form _console;

        public LuaConsoleTests(GameFixture game)
        {
            _game = game;
            _play = _game.Play();
            var console = (LuaConsole)typeof(GlasshouseEngine).GetField("_console", Private).GetValue(null);
            _console = (Form)typeof(LuaConsole).GetField("_consoleForm", Private).GetValue(console);
        }

        private TextBox Input
        {
            // The input box is the form's first control and the history its second; reordering the
            // form's controls breaks both properties.
            get { return (TextBox)_console.Controls[0]; }
        }

        private string History
        {
            get { return _game.Do(() => _console.Controls[1].Text); }
        }

        /// <summary>
        /// Types a line into the console and presses the key, as a player does.
        /// </summary>
        private void Type(string line, Keys key = Keys.Return)
        {
            _game.Do(() =>
            {
                if (line != null)
                    Input.Text = line;
                // Calls the protected OnKeyUp of Control on the input box with the given key; a
                // null line leaves the text as it is.
                typeof(Control).GetMethod("OnKeyUp", Private).Invoke(Input, new object[] { new KeyEventArgs(key) });
            });
            _game.Frames(2);
        }

        [Fact]
        public void TildeOpensTheConsoleAndExitClosesItAndPlayTakesInputAgain()
        {
            _game.Press(Microsoft.Xna.Framework.Input.Keys.OemTilde);
            Assert.True(_game.Do(() => _console.Visible));
            // While the console is open the engine's input is disabled, and the console must stay
            // open over five more frames.
            Assert.False(_game.Do(() => global::GlasshouseEngine.GlasshouseEngine.Input.Enabled));
            _game.Frames(5);
            Assert.True(_game.Do(() => _console.Visible));

            Type("exit");
            Assert.False(_game.Do(() => _console.Visible));
            Assert.True(_game.Do(() => global::GlasshouseEngine.GlasshouseEngine.Input.Enabled));
        }

        [Fact]
        public void EnterRunsTheLineAndKeepsItUpRecallsItAndARejectedLineSaysSo()
        {
            Type("lines(true)");
            Assert.Contains("lines(true)", History);
            Assert.Equal("", _game.Do(() => Input.Text));
            // Up with an empty box must bring back the last line run.
            Type("", Keys.Up);
            Assert.Equal("lines(true)", _game.Do(() => Input.Text));

            // An incomplete line and a call to an unknown function must both end the history with
            // the same error text. The last line turns the debug lines off again.
            Type("lines(");
            Assert.EndsWith("error please try again", History);
            Type("nosuchcommand()");
            Assert.EndsWith("error please try again", History);
            Type("lines(false)");
        }

        [Fact]
        public void LevelLoadsTheNamedLevel()
        {
            Type("level(\"Level2\")");
            Assert.Equal("Level2", _game.Do(() => _play.Level.LevelName));
        }

        [Fact]
        public void TweenMovesAVector3PropertyOfANamedObject()
        {
            var door = _game.Do(() => (GlasshouseSceneObject)ScriptingManager.ScriptedItemList["Door1"]);
            Type("tween(\"Door1\", 300, 0, \"Position\", \"2 8 -40.5\")");
            _game.WaitFor(() => door.Position.Y > 7.99f, 3000);
            Assert.Equal(2f, _game.Do(() => door.Position.X), 2);
        }

        [Fact]
        public void LinesShowsAndHidesTheDebugLines()
        {
            Type("lines(true)");
            Assert.True(_game.Do(() => global::GlasshouseEngine.GlasshouseEngine.LineManager.Enabled));
            Type("lines(false)");
            Assert.False(_game.Do(() => global::GlasshouseEngine.GlasshouseEngine.LineManager.Enabled));
        }

        [Fact]
        public void NoclipTogglesNoClippingForThePlayer()
        {
            Type("noclip()");
            bool first = _game.Do(() => _play.Player.NoClipping);
            Type("noclip()");
            Assert.Equal(!first, _game.Do(() => _play.Player.NoClipping));
        }

        [Fact]
        public void NogravTogglesItsFlag()
        {
            // noGrav is a private static field of LuaManager, read directly by reflection before
            // and after the command.
            FieldInfo flag = typeof(LuaManager).GetField("noGrav", Private);
            bool before = (bool)flag.GetValue(null);
            Type("nograv()");
            Assert.Equal(!before, (bool)flag.GetValue(null));
        }

        [Fact]
        public void FfileRunsTheLuaFileReadFromDriveC()
        {
            // Makes a folder named C: under a fresh temp folder and writes script.lua into it. The
            // temp folder is the current directory only while ffile runs, and the finally block
            // restores the directory and deletes the folder even if Type throws.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "C:"));
            File.WriteAllText(Path.Combine(Path.Combine(folder, "C:"), "script.lua"), "lines(true)\n");
            string current = Environment.CurrentDirectory;
            // The debug lines are switched off first, so finding them on afterwards can only come
            // from the script's lines(true).
            Type("lines(false)");
            try
            {
                Environment.CurrentDirectory = folder;
                Type("ffile(\"script.lua\")");
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
            Assert.True(_game.Do(() => global::GlasshouseEngine.GlasshouseEngine.LineManager.Enabled));
            Type("lines(false)");
        }
    }
}
