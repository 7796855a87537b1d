/*
 * Runs a GlasshouseGame inside the screen stack and draws it with a centred reticule sprite and a
 * bloom post-process whose settings are tweened between presets. LoadContent builds the effect and
 * UI, then CreateGame starts the game, either fresh or at a named level, and subscribes to its
 * completion, death and blinding events. Death and blinding tween bloom toward a preset and tween
 * back to default when that tween completes; death also reloads the level. ReturnToMenu input
 * pauses the game, blurs the bloom and pushes an InGameMenuScreen, whose Exiting and Exited events
 * restore the bloom and resume play. While the menu shows, bloom is drawn beneath the UI in Draw;
 * otherwise it is drawn in PostUIDraw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GlasshouseEngine.Effects;
using GlasshouseEngine.UI.Controls;
using GlasshouseEngine.UI;
using GlasshouseEngine.Settings;
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Events;

namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// This screen runs the actual game.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Default is the resting state that ResetBloom tweens back to; the other three are the
        /// targets of the pause-menu, death and blinding transitions.
        /// </summary>
        private const BloomSettings.BloomPreset _defaultPreset = BloomSettings.BloomPreset.Default;
        private const BloomSettings.BloomPreset _menuPreset = BloomSettings.BloomPreset.Blurry;
        private const BloomSettings.BloomPreset _deathPreset = BloomSettings.BloomPreset.Death;
        private const BloomSettings.BloomPreset _blindPreset = BloomSettings.BloomPreset.Blinded;

        InGameMenuScreen _inGameMenu;
        BloomEffect _effect;

        /// <summary>
        /// The one bloom tween in flight. TweenBloom removes it from the TweenManager before
        /// starting another, so two tweens never drive the same settings object at once.
        /// </summary>
        Tweener _bloomTweener;

        UIManager _uiManager;
        UISprite _reticule;

        /// <summary>
        /// Set by OnShowMenu and cleared by OnGameResume; it decides whether bloom is drawn in Draw
        /// or in PostUIDraw.
        /// </summary>
        bool _menuShowing;

        /// <summary>
        /// Null makes CreateGame call the parameterless StartGame; any other value is passed to
        /// StartGame as the level to start.
        /// </summary>
        string _levelToLoad;

        #endregion

        #region Properties

        public GlasshouseGame GGame { get; set; }

        #endregion


        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);

            GlasshouseEngine.CameraManager.Enabled = true;

            GlasshouseEngine.ShowMouse(false);

            _levelToLoad = null;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but it keeps a level name for CreateGame.
        /// </summary>
        public GameplayScreen(string levelToLoad)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);

            GlasshouseEngine.CameraManager.Enabled = true;

            GlasshouseEngine.ShowMouse(false);

            _levelToLoad = levelToLoad;

        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            _effect = new BloomEffect();

            // Starting from the default preset means the first tween begins from the resting
            // values.
            _effect.Settings = BloomSettings.GetBloomPreset(_defaultPreset);

            Vector2 pos;
            Texture2D tex;

            tex = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath("Interface/reticule"));
            // Top-left is the screen centre minus half the texture size, with integer division.
            // For example, a centre of (640,360) and a 32x32 texture give (624,344).
            pos = new Vector2(ScreenPositions.ScreenCenter.X - tex.Width / 2, ScreenPositions.ScreenCenter.Y - tex.Height / 2);

            _reticule = new UISprite(pos, tex);

            _uiManager = new UIManager();

            _uiManager.AddUIElement(_reticule);

            // Called last because the event handlers it wires use _effect and _reticule, which
            // must already exist.
            CreateGame();
        }

        /// <summary>
        /// Each call replaces GGame with a new instance. Events are subscribed only after
        /// StartGame, so GGame.Player must exist once StartGame returns.
        /// </summary>
        public void CreateGame()
        {
            GGame = new GlasshouseGame();

            if (_levelToLoad == null)
            {
                GGame.StartGame();
            }
            else
            {
                GGame.StartGame(_levelToLoad);
            }

            GGame.GameComplete += OnGameComplete;
            GGame.Player.PlayerDied += OnPlayerDeath;
            GGame.Player.PlayerBlinded += OnPlayerBlinded;
        }

        #region Events

        /// <summary>
        /// Unloads the game, shows the mouse again, and replaces this screen with a background and
        /// the main menu.
        /// </summary>
        void OnGameComplete(object sender, EventArgs e)
        {
            GGame.UnloadContent();
            GlasshouseEngine.ShowMouse(true);

            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }

        void OnPlayerDeath(object sender, EventArgs e)
        {
            // With bloom turned off in the saved settings, death skips the 2000 tween and reloads
            // at once, passing null in place of a tweener.
            if (GameSettings.SavedSettings.Bloom)
            {
                TweenBloom(_deathPreset, 2000, OnDeathOutroComplete);
            }
            else
            {
                OnDeathOutroComplete(null);
            }
        }

        /// <summary>
        /// Runs when the death tween finishes, or straight away. It reloads the level, then tweens
        /// back to default. ResetBloom runs even with bloom disabled; in that case only the
        /// settings values change.
        /// </summary>
        void OnDeathOutroComplete(Tweener t)
        {
            GGame.ReloadLevel();

            ResetBloom(2000);
        }

        /// <summary>
        /// Scales the blind preset's intensity and saturation by e.Value but keeps its threshold
        /// and blur. For example, a value of 0.5 and a preset intensity of 4 tween intensity to 2.
        /// Unlike death, this path does not check the Bloom setting.
        /// </summary>
        void OnPlayerBlinded(object sender, SingleFloatEventArgs e)
        {
            BloomSettings bs = BloomSettings.GetBloomPreset(_blindPreset);

            TweenBloom(e.Value * bs.BloomIntensity, bs.BloomThreshold, e.Value * bs.BloomSaturation, bs.BlurAmount, 100, OnPlayerBlindComplete);
        }

        void OnPlayerBlindComplete(Tweener t)
        {
            ResetBloom(100);
        }

        #region Bloom Tweening

        /// <summary>
        /// Tweens four values of _effect.Settings, named by the string keys, with easeOutExpo over
        /// the given duration. The key strings must match the BloomSettings member names.
        /// </summary>
        void TweenBloom(float intensity, float threshold, float saturation, float blurAmount, int duration, Tweener.onCompleteFunction function)
        {
            TweenPairs tweenPairs = new TweenPairs();

            tweenPairs.Add("BloomIntensity", intensity);
            tweenPairs.Add("BloomThreshold", threshold);
            tweenPairs.Add("BloomSaturation", saturation);
            tweenPairs.Add("BlurAmount", blurAmount);

            // Any running bloom tween is removed first, so the new one starts from the current
            // values instead of competing with the old one.
            if (_bloomTweener != null)
            {
                GlasshouseEngine.TweenManager.Remove(_bloomTweener);
                _bloomTweener = null;
            }

            _bloomTweener = new Tweener(_effect.Settings, tweenPairs, TweenManager.easeOutExpo,
                                                                    duration, 0);
            // A null callback leaves OnComplete unset, as ResetBloom needs.
            if (function != null)
            {
                _bloomTweener.OnComplete = function;
            }

            GlasshouseEngine.TweenManager.Add(_bloomTweener);
        }

        void TweenBloom(BloomSettings.BloomPreset preset, int duration, Tweener.onCompleteFunction function)
        {
            BloomSettings bloom = BloomSettings.GetBloomPreset(preset);

            TweenBloom(bloom.BloomIntensity, bloom.BloomThreshold, bloom.BloomSaturation, bloom.BlurAmount, duration, function);
        }

        void ResetBloom(int duration)
        {
            TweenBloom(_defaultPreset, duration, null);
        }

        #endregion

        #endregion

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Unloads the game before the bloom effect, then lets the base class finish.
            GGame.UnloadContent();

            _effect.UnloadContent();

            base.UnloadContent();
        }

        /// <summary>
        /// The game gets input every call. ReturnToMenu then opens the menu, and OnShowMenu does
        /// nothing while the game is disabled.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            GGame.HandleInput(input);

            if (input.ReturnToMenu)
            {
                OnShowMenu();
            }
        }
        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game and the interface.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update runs first, then the game, then the reticule and other UI.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            GGame.Update(gameTime);

            _uiManager.Update(gameTime);
        }

        private void OnShowMenu()
        {
            // A disabled game cannot be paused, so no menu is opened.
            if (!GGame.Enabled)
            {
                return;
            }

            GGame.PauseGame(true);

            _menuShowing = true;

            // AlwaysShow stays set for as long as the menu is open and is cleared in OnGameResume.
            AlwaysShow = true;

            TweenBloom(_menuPreset, 500, null);

            GlasshouseEngine.Input.EnableMouse(true);
            // Scripted events are paused along with the game, and OnGameResume unpauses both
            // together.
            ScriptingManager.PauseEvents(true);

            // The reticule fades out here and fades back in over the same 300 in OnGameResume.
            _reticule.AlphaTo(0, 300);
            _inGameMenu = new InGameMenuScreen();
            // Exiting starts the bloom reset while the menu is still closing. Exited resumes the
            // game only once the menu has gone.
            _inGameMenu.Exiting += OnMenuExiting;
            _inGameMenu.Exited += OnGameResume;

            // The menu needs the game instance to pass it on to the save screen.
            _inGameMenu.Game = GGame;

            ScreenManager.AddScreen(_inGameMenu);
        }

        void OnGameResume(object sender, EventArgs e)
        {
            GGame.PauseGame(false);

            _menuShowing = false;

            AlwaysShow = false;

            _reticule.AlphaTo(1, 300);

            GlasshouseEngine.Input.EnableMouse(false);
            ScriptingManager.PauseEvents(false);
        }

        void OnMenuExiting(object sender, EventArgs e)
        {
            ResetBloom(500);
        }

        /// <summary>
        /// Draws the game, with the bloom effect beneath the interface while the menu is showing.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            GGame.Draw(gameTime);

            // With the menu up, the caller's SpriteBatch is ended so the bloom pass can run, then
            // reopened in immediate mode so the reticule draws over the blurred frame.
            if (_menuShowing && GameSettings.SavedSettings.Bloom)
            {
                batch.End();
                _effect.Draw(gameTime);
                batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            }


            _uiManager.Draw(gameTime, batch);
        }

        public override void PostUIDraw(GameTime gameTime)
        {
            // Outside the menu, bloom is applied here instead. The opposite _menuShowing checks
            // mean bloom runs at most once per frame.
            if (!_menuShowing && GameSettings.SavedSettings.Bloom)
            {
                _effect.Draw(gameTime);
            }

            base.PostUIDraw(gameTime);
        }

        public override void GraphicsSettingsUpdated()
        {
            base.GraphicsSettingsUpdated();
            // After a resolution change the reticule is recentred with the same half-size formula,
            // the game is told, and the bloom render targets are rebuilt.
            _reticule.Position = new Vector2(ScreenPositions.ScreenCenter.X - _reticule.Width / 2, ScreenPositions.ScreenCenter.Y - _reticule.Height / 2);
            GGame.GraphicsSettingsUpdated();

            _effect.BuildRenderTargets();
        }

        #endregion
    }
}
