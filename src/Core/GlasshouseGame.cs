/*
 * Runs a play session over an ordered list of levels read from a content manifest. StartGame or
 * LoadGame picks an index into that manifest, and LoadLevel rebuilds physics, loads the level,
 * places the player and shows a title screen whose fade-out hands control back. Each Update steps
 * the physics, then tests the player's position against the level's death, checkpoint, tooltip and
 * level-end volumes. Reaching the end fades in a black screen whose played-in event advances the
 * index and either loads the next level or, once past the last entry, pauses and shows the
 * credits.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Settings;
using GlasshouseEngine.Helpers;
using GlasshouseEngine.GameScreens;
using GlasshouseShared;
using IO = System.IO;
using GlasshouseEngine.Managers;
using JigLibX.Physics;
using GlasshouseEngine.Events;
using System.Security.Cryptography;
using GlasshouseEngine.SceneObject;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace GlasshouseEngine.Core
{
    public class GlasshouseGame
    {
        #region "State and events"

        /// <summary>
        /// Backing field for Enabled; HandleInput reads it directly to decide whether the player
        /// receives input.
        /// </summary>
        private bool _isActive;        
        /// <summary>
        /// Set once the credits have been shown, so a later level-end callback neither shows them
        /// again nor indexes past the end of the manifest.
        /// </summary>
        private bool _creditsReached = false;
        public event EventHandler<EventArgs> GameComplete;
        public event EventHandler<SingleStringEventArgs> LevelComplete;
        #endregion

        #region "Members"
        private const  string LEVEL_MANIFEST_NAME = "LevelManifest";
        private const string DEV_LEVEL_MANIFEST_NAME = "DevComLevelManifest";
        /// <summary>
        /// Index of the level being played. SaveGame, ReloadLevel and HandleNewLevel all index the
        /// manifest with it, so it must match whatever level LoadLevel was last given.
        /// </summary>
        private int _currentLevel;
        /// <summary>
        /// Downward Y acceleration that InitializePhysics reads each time a level loads, so a
        /// change only affects levels loaded afterwards.
        /// </summary>
        public static float GRAVITY = -14.8f;
        private PhysicsSystem _physics;

        private GlasshouseLevel _level;
        private GlasshousePlayer _player;
        private GlasshouseLevelManifest _levelManifest;
        private TitleScreen _titleScreen;
        private TooltipScreen _tooltipScreen;
        private BackgroundScreen _blackScreen;

        #endregion

        #region "Constructor"
        public GlasshouseGame()
        {
            //if we are playing the developer commentary, load the commentary
            //levels
            var manifestName = GlasshouseEngine.IsDeveloperCommentary ? DEV_LEVEL_MANIFEST_NAME : LEVEL_MANIFEST_NAME;
            _levelManifest = GlasshouseEngine.ContentManager.Load<GlasshouseLevelManifest>(Directories.GetContentPath(manifestName));

            //set up default levels
            _currentLevel = 0;

            //Create our user
            this.Player = new GlasshousePlayer(this);

            //create our screens
            _tooltipScreen = new TooltipScreen("", false, ScreenManager.MediumFont);
            // One title screen is reused for every level; LoadLevel sets its message and wires its
            // handlers again on each load.
            _titleScreen = new TitleScreen("");
            _blackScreen = new BackgroundScreen(Directories.GetTexturePath("Generic/Colors/Black"));
        }
        #endregion

        #region "Properties"
        public bool IsPaused { get; set; }

        public GlasshousePlayer Player
        {
            get
            {
                return _player;
            }
            set
            {
                _player = value;
            }
        }
        public GlasshouseLevel Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }
        /// <summary>
        /// Setting Enabled also switches the scripting manager, so scripted events only run while
        /// the player has control.
        /// </summary>
        public bool Enabled { 
        get
        {
            return _isActive;
        }
        private set
        {
            _isActive = value;
            GlasshouseEngine.ScriptingManager.Enabled = _isActive;
        }
    }

        /// <summary>
        /// ResetGame replaces this with a new system on every level load, so a reference held from
        /// before a load points at the old system.
        /// </summary>
        public PhysicsSystem Physics
        {
            get { return _physics; }
        }
        #endregion

        #region "Methods"
        public void LoadLevel(GlasshouseLevelManifestItem level)
        {
            // Checkpoint 0 is the start of the level.
            this.LoadLevel(level, 0);
        }
        public void LoadLevel(GlasshouseLevelManifestItem level, int checkPoint)
        {
            // Unloads the previous level, if there is one, and builds a new physics system before
            // any new level content is created.
            ResetGame();

            //Load the new level
            _level = new GlasshouseLevel();
            _level.LoadLevel(level);
            // Update raises this by one each time the player enters the next checkpoint volume.
            _level.CurrentCheckpoint = checkPoint;

            // Drops tweens left over from the previous level so they no longer drive its objects.
            GlasshouseEngine.TweenManager.Clear();

            //garbage collect all the junk left behind by the level loading
            GC.Collect();

            //Create the player's weapon
            Player.CreateWeapon();

            // Registers the weapon under names that scripts resolve through
            // ScriptingManager.GetObjectByName.
            ScriptingManager.ScriptedItemList.Add("EMA", Player.Weapon);
            ScriptingManager.ScriptedItemList.Add("EMASpindle", Player.WeaponSpindle);

            //Place the player in the level
            CameraManager.ActiveCamera.RotateTo(level.Orientation);

            //Place player in level
            Player.IsAlive = true;

            // The player starts at the centre of the level's start bounding box.
            Player.Position = BoundingBoxHelper.GetCenter(_level.StartBoundingBox);

            SceneGraphManager.SetEnabled(true);

            // The mouse is enabled and play is disabled while the title shows; TitleFadingOut
            // reverses both.
            GlasshouseEngine.Input.EnableMouse(true);
            Enabled = false;

            //set our Title
            _titleScreen.Message = level.Title;
            // Both handlers are subscribed on every load, and each one unsubscribes itself when it
            // fires, so a single load gets one call of each.
            _titleScreen.Exited += EnableGame;
            _titleScreen.FadingOut += TitleFadingOut;
            _titleScreen.ShowScreen();
            ScreenManager.AddScreen(_titleScreen);

            //dirty hack
            SceneGraphManager.SetEnabled(false);
            // The scene graph is disabled here and only re-enabled when the IntervalManager
            // timeout of 100 fires.
            IntervalManager.SetTimeout(() =>                                      
            {
                SceneGraphManager.SetEnabled(true);
            }, 100);
            
        }

        /// <summary>
        /// Gives control back as soon as the title starts fading, before the screen has finished
        /// exiting.
        /// </summary>
        private void TitleFadingOut(object sender, EventArgs e)
        {
            Enabled = true;
            _titleScreen.FadingOut -= TitleFadingOut;
            GlasshouseEngine.Input.EnableMouse(false);
        }

        /// <summary>
        /// Runs after the title has fully exited and takes it off the screen stack.
        /// </summary>
        private void EnableGame(object sender, EventArgs e)
        {
            _titleScreen.Exited -= EnableGame;
            ScreenManager.RemoveScreen(_titleScreen);
        }

        public void StartGame(string level)
        {
            // Finds the entry whose Path matches so that _currentLevel is set. If no path matches,
            // Find returns null and IndexOf gives -1.
            GlasshouseLevelManifestItem theLevel = _levelManifest.Items.Find(s => s.Path == level);
            _currentLevel = _levelManifest.Items.IndexOf(theLevel);
                        
            LoadLevel(_levelManifest.GetLevelWithName(level));
        }

        public void StartGame()
        {
            _currentLevel = 0;
            LoadLevel(_levelManifest[_currentLevel]);
        }

        public void ResetGame()
        {
            if (_level != null)
            {
                _level.UnloadContent();
            }
            // A fresh physics system for each level, so no bodies carry over from the previous
            // level.
            this.InitializePhysics();
        }

        private void InitializePhysics()
        {
            _physics = new PhysicsSystem();
            // Freezing lets bodies at rest stop being simulated, and the SAP (sweep and prune)
            // collision system does the broad-phase tests.
            Physics.EnableFreezing = true;
            Physics.CollisionSystem = new JigLibX.Collision.CollisionSystemSAP();
            Physics.SolverType = PhysicsSystem.Solver.Normal;
            Physics.Gravity = new Vector3(0f, GRAVITY, 0f); 
        }

        public void HandleInput(InputManager input)
        {
            // F12 quick-saves and F9 quick-loads with the empty default file name. Tilde toggles
            // the console only while input is enabled, and the player only gets input while play
            // is enabled.
            if (input.KeyboardKeyJustPressed(Keys.F12))
            {
                SaveGame();
            }
            if (input.KeyboardKeyJustPressed(Keys.F9))
            {
                LoadGame();
            }
            if (input.KeyboardKeyJustPressed(Keys.OemTilde) && input.Enabled)
            {
                GlasshouseEngine.ToggleConsole();
            }
            if (_isActive)
            {
                Player.HandleInput(input);
            }
        }

        public void Draw(GameTime gameTime)
        {
        }

        public void Update(GameTime gameTime)
        {
            // While paused nothing advances, not even physics.
            if (IsPaused)
            {
                return;
            }

                // Steps physics by the real frame time in seconds; at 60 frames per second that is
                // about 0.0167.
                PhysicsSystem.CurrentPhysicsSystem.Integrate((float) gameTime.ElapsedGameTime.TotalSeconds);

                SceneGraphManager.UpdateSentryGuns(gameTime, this.Player);


            if (_player != null)
            {
                //if the player isnt already dead, well lets kill the sonofabitch
                _player.Update(gameTime);
                // Entering a death volume while alive disables play, clears any tooltip that is
                // showing and kills the player.
                if (Player.IsAlive && _level.IsInDeathGeometry(Player.Position))
                {
                    Enabled = false;

                    //remove tooltip screen if it is still displaying
                    _tooltipScreen.Reset();

                    _player.KillPlayer();
                }

                // Each entry into the next checkpoint volume advances the checkpoint and saves to
                // the default file.
                if (Player.IsAlive && _level.IsInNextCheckpoint(Player.Position))
                {
                    _level.CurrentCheckpoint += 1;
                    SaveGame();

                }

                // Each tooltip is shown only once per level, because Viewed is set the first time
                // it is displayed.
                var tip = _level.IsInToolTip(Player.Position);

                //display the tooltip if needed
                if (Player.IsAlive && tip != null && !tip.Viewed)
                {
                    //tooltip has been viewed
                    tip.Viewed = true;

                    //Reset position
                    _tooltipScreen.TransitionPosition = 0f;
                    // A "!" anywhere in the text marks a credit line, which uses the credit font
                    // with every "!" removed; for example "Thanks!" shows as "Thanks" in
                    // CreditFont.
                    _tooltipScreen.IsCredit = tip.Message.Contains("!");
                    _tooltipScreen.Font = _tooltipScreen.IsCredit ? ScreenManager.CreditFont : ScreenManager.MediumFont;
                    _tooltipScreen.Message = tip.Message.Replace("!", "");
                    ScreenManager.AddScreen(_tooltipScreen);
                    _tooltipScreen.ShowScreen();

                }

                // Requiring Enabled makes the level end fire once: Enabled turns false at once, so
                // later frames spent in the volume do not subscribe HandleNewLevel again.
                if (Player.IsAlive && _level.IsInLevelEndGeometry(Player.Position) && Enabled == true)
                {
                    //Level is complete
                    Enabled = false;

                    _tooltipScreen.Reset();

                    _blackScreen.Reset();
                    // HandleNewLevel runs when the black screen has finished playing in.
                    _blackScreen.PlayedIn += HandleNewLevel;
                    
                    ScreenManager.AddScreen(_blackScreen);

                    
                }
                
            }
        }
        

        /// <summary>
        /// Advances to the next manifest entry. With 3 levels, finishing index 2 makes
        /// _currentLevel 3, IsGameOver returns true and the credits are shown instead of a level
        /// load.
        /// </summary>
        private void HandleNewLevel(object sender, EventArgs e)
        {
            _blackScreen.PlayedIn -= HandleNewLevel;

            _currentLevel++;
            if (IsGameOver() && !_creditsReached)
            {
                _creditsReached = true;

                PauseGame(true);
                ShowCreditsScreen();

            }
            else if (!_creditsReached)
            {                
                if (this.LevelComplete != null)
                {
                    // LevelComplete carries the path of the level about to load, not the one just
                    // finished.
                    LevelComplete(this, new SingleStringEventArgs(_levelManifest[_currentLevel].Path));
                }
                LoadLevel(_levelManifest[_currentLevel]);
            }


            // The black screen is removed in every branch.
            ScreenManager.RemoveScreen(_blackScreen);

        }

        /// <summary>
        /// Play stays paused until the credits exit, and then GameComplete is raised.
        /// </summary>
        private void ShowCreditsScreen()
        {
            var creditScreen = new CreditsScreen();
            creditScreen.Exited += OnCreditsExitedDebug;
            ScreenManager.AddScreen(creditScreen);
        }

        private void OnCreditsExitedDebug(object sender, EventArgs e)
        {

            PauseGame(false);
            if (GameComplete != null)
            {
                GameComplete(this, EventArgs.Empty);
            }
        }

        private bool IsGameOver()
        {
            // True once the index has moved past the last manifest entry.
            return _currentLevel >= _levelManifest.Items.Count;
        }


        public void UnloadContent()
        {
            _level.UnloadContent();
        }

        public void PauseGame(bool isPaused)
        {
            IsPaused = isPaused;
            // Pausing also disables the camera manager, so the view stops updating along with the
            // game.
            GlasshouseEngine.CameraManager.Enabled = !isPaused;
        }

        

        public void SaveGame()
        {
            // Uses the empty file name, the same save that F12 and checkpoints write.
            SaveGame("");
        }

        public void SaveGame(string fileName)
        {
            GlasshouseSaveGame.Initialize();

            // The level path stored here is what LoadGame later resolves back to a manifest entry
            // and index.
            GlasshouseSaveGame.Default.CurrentLevel = _levelManifest[_currentLevel].Path;
            GlasshouseSaveGame.Default.LevelName = _levelManifest[_currentLevel].Title;
            GlasshouseSaveGame.Default.CurrentTime = DateTime.Now;
            GlasshouseSaveGame.Default.DeveloperCommentary = GlasshouseEngine.IsDeveloperCommentary;
            GlasshouseSaveGame.Save(fileName);
        }

        public void ReloadLevel()
        {
            // Restarts the current level from checkpoint 0. The title background then fades from
            // transparent to white over 500 and to black over 2000, in ColorTo's time units.
            LoadLevel(_levelManifest[_currentLevel]);
            _titleScreen.Background.Color = new Color(0, 0, 0, 0);
            _titleScreen.Background.ColorTo(Color.White, 500, 0, t =>
                {
                    _titleScreen.Background.ColorTo(Color.Black, 2000);
                });
        }

        public void LoadGame()
        {
            LoadGame("");
        }

        public void LoadGame(string fileName)
        {
            // If the save cannot be loaded, the current level is left untouched.
            if (GlasshouseSaveGame.Load(fileName) == null)
                return;
            GlasshouseLevelManifestItem item = _levelManifest.GetLevelWithName(GlasshouseSaveGame.Default.CurrentLevel);
            // Turns the saved path back into an index so that advancing and saving continue from
            // the loaded level.
            _currentLevel = _levelManifest.Items.IndexOf(item);
            LoadLevel(item);
        }

        public void GraphicsSettingsUpdated()
        {
            // Keeps the title background the size of the viewport after the graphics settings
            // change.
            _titleScreen.Background.Width = GlasshouseEngine.Device.Viewport.Width;
            _titleScreen.Background.Height = GlasshouseEngine.Device.Viewport.Height;
        }
        #endregion
    }
}
