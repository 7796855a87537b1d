using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Form = System.Windows.Forms.Form;
using Control = System.Windows.Forms.Control;
using GlasshouseEngine.Core;
using GlasshouseEngine.GameScreens;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// Starts the game once, as Program does, on a thread of its own, and runs each test step on
    /// that thread between frames. Keys and mouse reach the game through its InputManager: a test
    /// component in the loop stands in for the keyboard and mouse it would poll.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        private TestGame _game;
        private Form _form;
        private InputDriver _driver;
        private Exception _failure;

        public GameFixture()
        {
            _thread = new Thread(RunGame);
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            _started.Wait(TimeSpan.FromSeconds(60));
            if (_failure != null)
                throw _failure;
            WaitFor(() => ScreenManager.GetScreens().OfType<MainMenuScreen>().Any(), 30000);
        }

        private void RunGame()
        {
            try
            {
                using (_game = new TestGame())
                {
                    _form = (Form)Control.FromHandle(_game.Window.Handle);
                    _driver = new InputDriver(_game);
                    _game.Components.Insert(_game.Components.IndexOf(global::GlasshouseEngine.GlasshouseEngine.Input) + 1, _driver);
                    _started.Set();
                    _game.Run();
                }
            }
            catch (Exception e)
            {
                _failure = e;
                _started.Set();
            }
        }

        public TestGame Game
        {
            get { return _game; }
        }

        public Form Window
        {
            get { return _form; }
        }

        public int Frame
        {
            get { return _driver.Frame; }
        }

        public T Do<T>(Func<T> step)
        {
            if (_failure != null)
                throw _failure;
            return (T)_form.Invoke(step);
        }

        public void Do(Action step)
        {
            Do(() => { step(); return true; });
        }

        public void Frames(int count)
        {
            int end = Frame + count;
            WaitFor(() => Frame >= end, 10000 + count * 100);
        }

        public void WaitFor(Func<bool> condition, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!Do(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for the game");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Holds the keys down from the next frame until Release.
        /// </summary>
        public void Hold(params Keys[] keys)
        {
            Do(() => _driver.Keys = new KeyboardState(keys));
            Frames(2);
        }

        public void Release()
        {
            Hold();
        }

        public void Press(params Keys[] keys)
        {
            Hold(keys);
            Release();
        }

        /// <summary>
        /// Moves the cursor to a point of the window, then presses and releases the left button.
        /// </summary>
        public void Click(int x, int y)
        {
            MoveMouse(x, y, ButtonState.Released);
            MoveMouse(x, y, ButtonState.Pressed);
            MoveMouse(x, y, ButtonState.Released);
        }

        public void SetMouse(MouseState mouse)
        {
            _driver.Mouse = mouse;
        }

        public void MoveMouse(int x, int y, ButtonState left)
        {
            Do(() => _driver.Mouse = new MouseState(x, y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Frames(2);
        }

        /// <summary>
        /// Brings the game back to the main menu, as after a start.
        /// </summary>
        public void ToMainMenu()
        {
            Do(() =>
            {
                _driver.Keys = new KeyboardState();
                ScreenManager.RemoveAllScreens();
                ScreenManager.AddScreen(new BackgroundScreen());
                ScreenManager.AddScreen(new MainMenuScreen());
            });
            WaitFor(() => ScreenManager.GetScreens().Last().ScreenState == ScreenState.Active, 10000);
        }

        public GameScreen Top
        {
            get { return Do(() => ScreenManager.GetScreens().Last()); }
        }

        internal static List<MenuEntry> Entries(MenuScreen screen)
        {
            return (List<MenuEntry>)typeof(MenuScreen).GetField("_menuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        /// <summary>
        /// Clicks a menu entry of the top screen.
        /// </summary>
        public void ClickEntry(string text)
        {
            WaitFor(() =>
            {
                var menu = ScreenManager.GetScreens().Last() as MenuScreen;
                return menu != null && menu.ScreenState == ScreenState.Active && Entries(menu).Any(e => e.Message == text);
            }, 5000);
            Rectangle rect = Do(() => Entries((MenuScreen)ScreenManager.GetScreens().Last()).First(e => e.Message == text).Rect);
            Click(rect.X + 3, rect.Y + 3);
        }

        /// <summary>
        /// Starts a level as the menus do (the manifest's first when none is named) and waits until
        /// play starts as its title fades.
        /// </summary>
        public GlasshouseGame Play(string level = null, bool developerCommentary = false)
        {
            ToMainMenu();
            Do(() =>
            {
                global::GlasshouseEngine.GlasshouseEngine.IsDeveloperCommentary = developerCommentary;
                ScreenManager.RemoveAllScreens();
                LoadingScreen.Load(true, level == null ? new GameplayScreen() : new GameplayScreen(level));
            });
            WaitFor(() => Gameplay != null && Gameplay.GGame != null && Gameplay.GGame.Enabled, 20000);
            WaitFor(() => !ScreenManager.GetScreens().OfType<TitleScreen>().Any(), 5000);
            return Gameplay.GGame;
        }

        public GameplayScreen Gameplay
        {
            get { return Do(() => ScreenManager.GetScreens().OfType<GameplayScreen>().FirstOrDefault()); }
        }

        /// <summary>
        /// Clears the names of the sound cues the game has played.
        /// </summary>
        public void ClearCues()
        {
            Do(() => _driver.Cues.Clear());
        }

        /// <summary>
        /// Waits until the game plays a cue whose name starts so.
        /// </summary>
        public void WaitForCue(string name)
        {
            WaitFor(() => _driver.Cues.Any(c => c.StartsWith(name)), 5000);
        }

        public void Dispose()
        {
            if (_failure == null && _thread.IsAlive)
            {
                Do(() => _game.Exit());
                _thread.Join(10000);
            }
        }

        /// <summary>
        /// The game as Program starts it, with a way to run its start-up screens again.
        /// </summary>
        public class TestGame : GlasshouseEngine
        {
            public void BeginRunAgain()
            {
                BeginRun();
            }
        }

        /// <summary>
        /// Runs after the InputManager in each frame: counts frames and, while the InputManager
        /// takes input, puts the test's keys and mouse in place of what it polled.
        /// </summary>
        private class InputDriver : GameComponent
        {
            public KeyboardState Keys;
            public MouseState Mouse;
            public int Frame;
            public readonly List<string> Cues = new List<string>();
            private readonly HashSet<AudioManager.Cue3D> _heard = new HashSet<AudioManager.Cue3D>();

            public InputDriver(Game game)
                : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                InputManager input = global::GlasshouseEngine.GlasshouseEngine.Input;
                if (input.Enabled)
                {
                    input.CurrentKeyboardState = Keys;
                    input.CurrentMouseState = Mouse;
                }
                foreach (AudioManager.Cue3D cue in AudioManager.ActiveCues)
                {
                    if (_heard.Add(cue))
                        Cues.Add(cue.Name);
                }
                _heard.IntersectWith(AudioManager.ActiveCues);
                Frame++;
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
