/*
 * Builds the graphics device manager, creates the engine's managers (most of them added as game
 * components) and exposes them through static properties, so other code can reach shared services
 * without holding the game instance. The order of construction matters: settings are initialized
 * before the resolution is applied and before input reads its key map. A resolution change only
 * raises a flag, and Draw applies the device changes after the frame is drawn, then notifies the
 * screens and the renderer. Window activation and deactivation save and restore mouse visibility.
 */
using System;

using GlasshouseEngine.GameScreens;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GlasshouseEngine.Core;
using System.Windows.Forms;
using GlasshouseEngine.GameComponents;
using GlasshouseEngine.Settings;
using GlasshouseShared;

namespace GlasshouseEngine
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
    public class GlasshouseEngine : Game
    {
        /// <summary>
        /// Set by ApplyResolutionChange and cleared in Draw after ApplyChanges runs, so several
        /// resolution changes within one frame cause only one device update.
        /// </summary>
        static bool _applyDeviceChanges;
        public const bool FULLSCREEN = true;

        readonly GlasshouseRenderingEngine _renderingEngine;

        public static bool IsDeveloperCommentary;

        static Color _backgroundColor = Color.Black;
        public static Color BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

        /// <summary>
        /// Read once, when the type is first initialized.
        /// </summary>
        public static PlatformID CurrentPlatform = System.Environment.OSVersion.Platform;

        private static Game _game;
        private static TextureManager _textureManager;
        private static ScreenManager _screenManager;
        private static SceneGraphManager _sceneGraphManager;
        private static ModelManager _modelManager;
        private static LightManager _lightManager;
        private static AudioManager _audioManager;
        private static LuaConsole _console;

        protected static GraphicsDeviceManager _graphicsDeviceManager;
        private static ContentManager _contentManager;
        private static InputManager _input;
        private static LineManager _lineManager;
        private static LineManager _lineManagerAlwaysOn;
        private static TweenManager _tweenManager;
        private static CameraManager _cameraManager;
        public static ScreenshotCapturer _screenshotCapturer;
        private static MaterialManager _materialManager;
        private static ScriptingManager _scriptingManager;
              
        /// <summary>
        /// Reads through the manager on every access, so it returns the current device rather than
        /// a copy held from startup.
        /// </summary>
        public static GraphicsDevice Device { get { return _graphicsDeviceManager.GraphicsDevice; } }
        public static ContentManager ContentManager { get { return _contentManager; } }
        public static InputManager Input { get { return _input; } }
        public static LineManager LineManager { get { return _lineManager; } }
        public static LineManager LineManagerAlwaysOn { get { return _lineManagerAlwaysOn; } }
        public static TweenManager TweenManager { get { return _tweenManager; } }
        public static CameraManager CameraManager { get { return _cameraManager; } }
        public static ScreenshotCapturer ScreenshotCapturer { get { return _screenshotCapturer; } }
        public static MaterialManager MaterialManager { get { return _materialManager; } }
        public static ScriptingManager ScriptingManager { get { return _scriptingManager; } }

        public static Game Game { get { return _game; } }

        public GlasshouseEngine()
        {
            // Setup Rendering
            _graphicsDeviceManager = new GraphicsDeviceManager(this);
            // The device manager uses these minimum shader profiles when it picks a device for
            // this game.
            _graphicsDeviceManager.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;
            _graphicsDeviceManager.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
            _graphicsDeviceManager.PreparingDeviceSettings += GraphicsDeviceManagers_PreparingDeviceSettings;
            // The depth format is chosen from the default adapter before any device exists;
            // SelectStencilMode throws if none of its four formats fits.
            _graphicsDeviceManager.PreferredDepthStencilFormat = SelectStencilMode();

            // Init game settings
            GameSettings.Initialize();
            // Must come after GameSettings.Initialize because it reads SavedSettings; it also
            // raises the pending flag, so Draw applies the resolution after the first frame.
            ApplyResolutionChange();
            // With vertical sync off and a fixed time step, Update runs at the fixed rate while
            // Draw is not tied to the display refresh.
            _graphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
            IsFixedTimeStep = true;

            // Init game systems
            _contentManager = new ContentManager(Services);
            _lightManager = new LightManager(this);
            Components.Add(_lightManager);
            _scriptingManager = new ScriptingManager(this);
            Components.Add(_scriptingManager);
            _input = new InputManager(this);
            _input.EnableMouse(true);
            // The key map also comes from the saved settings, which is another reason settings are
            // initialized first.
            _input.LoadKeyMap(GameSettings.SavedSettings.KeyMap);
            Components.Add(_input);
            _audioManager = new AudioManager(this);
            Components.Add(_audioManager);
            _cameraManager = new CameraManager(this);
            Components.Add(_cameraManager);
            _textureManager = new TextureManager(this);
            Components.Add(_textureManager);
            _renderingEngine = new GlasshouseRenderingEngine(this) { Settings = GameSettings.SavedSettings };
            Components.Add(_renderingEngine);
            // Runs right after the renderer has been given the saved settings and added as a
            // component.
            _renderingEngine.CheckStartupResolution();
            
            // Starts disabled; the second line manager below stays enabled and uses the smoky
            // technique.
            _lineManager = new LineManager(this) { Enabled = false };
			Components.Add(_lineManager);
            _lineManagerAlwaysOn = new LineManager(this) { RenderTechnique = LineManagerRenderTechnique.SmokeyLineRendering };
            Components.Add(_lineManagerAlwaysOn);

            _screenManager = new ScreenManager(this);
            Components.Add(_screenManager);
            _sceneGraphManager = new SceneGraphManager(this);
            Components.Add(_sceneGraphManager);
            _modelManager = new ModelManager(this);
            Components.Add(_modelManager);
            // Not stored in a field, so it can only be reached through Components.
            var intervalManager = new IntervalManager(this);
            Components.Add(intervalManager);

            _tweenManager = new TweenManager(this);
            Components.Add(_tweenManager);

            _screenshotCapturer = new ScreenshotCapturer(this);
            Components.Add(_screenshotCapturer);

            _materialManager = new MaterialManager(this);
            Components.Add(_materialManager);

            IsMouseVisible = true;

            // Static members such as ShowMouse, OnActivated and OnDeactivated use _game, so they
            // depend on this assignment.
            _game = this;
            // The console is created last and is not added to Components.
            _console = new LuaConsole(this);
		}

        public static void ToggleConsole()
        {
            // _console is null until the constructor has finished.
            _console.ToggleConsole();
        }

        /// <summary>
        /// Begins the game loop
        /// </summary>
        protected override void BeginRun()
        {
            // This will add a background image and page until we leave the program
            ScreenManager.AddScreen(new BackgroundScreen());
            // Both splash screens are added after the main menu; the logo splash is added last and
            // shown with the shorter time.
            ScreenManager.AddScreen(new MainMenuScreen());

            const int timeToFadeInAndHold1 = 4000;
            const int timeToFadeInAndHold2 = 8000;

            var splash = new SplashScreen( "introScreens-02" );
            ScreenManager.AddScreen(splash);
            splash.ShowScreen(timeToFadeInAndHold2);

            // Add the game logo
            var splash2 = new SplashScreen( "introScreens-01" );
            ScreenManager.AddScreen(splash2);
            splash2.ShowScreen(timeToFadeInAndHold1);

            base.BeginRun();
        }

        /// <summary>
        /// Tries formats from the most depth and stencil bits to the fewest and returns the first
        /// that the hardware accepts, using the current display format as both the adapter and the
        /// render target format.
        /// </summary>
        private static DepthFormat SelectStencilMode()
        {
            GraphicsAdapter adapter = GraphicsAdapter.DefaultAdapter;
            var surfaceFormat = adapter.CurrentDisplayMode.Format;

            if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, surfaceFormat, surfaceFormat, DepthFormat.Depth24Stencil8))
                return DepthFormat.Depth24Stencil8;
            if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, surfaceFormat, surfaceFormat, DepthFormat.Depth24Stencil8Single))
                return DepthFormat.Depth24Stencil8Single;
            if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, surfaceFormat, surfaceFormat, DepthFormat.Depth24Stencil4))
                return DepthFormat.Depth24Stencil4;
            if (adapter.CheckDepthStencilMatch(DeviceType.Hardware, surfaceFormat, surfaceFormat, DepthFormat.Depth15Stencil1))
                return DepthFormat.Depth15Stencil1;
            throw new InvalidOperationException("Could Not Find Stencil Buffer for Default Adapter");
        }

        /// <summary>
        /// Hook in here to modify of the graphics device settings as needed by your game
        /// </summary>
        /// <param name="sender">the graphics device manager</param>
        /// <param name="e">The device settings</param>
        private static void GraphicsDeviceManagers_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // This is necessary to enable us to take screenshots.
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }

        /// <summary>
        /// Changes the resolution (both full screen and window)
        /// </summary>
        public static void ApplyResolutionChange()
        {
            // A stored size of zero or less in either dimension falls back to the desktop mode.
            // For example, a stored 0 by 768 on a 1920 by 1080 desktop gives 1920 by 1080, because
            // both values are replaced.
            int width = GameSettings.SavedSettings.ResolutionWidth;
            int height = GameSettings.SavedSettings.ResolutionHeight;

            if ((width <= 0) || (height <= 0))
            {
                DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                width = mode.Width;
                // Reads the display mode a second time; the result equals mode.Height.
                height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            }

            // The full-screen flag is cleared and then set again, so it goes through a change even
            // when the game is already full screen.
            _graphicsDeviceManager.IsFullScreen = false; // force a swap
            _graphicsDeviceManager.PreferredBackBufferWidth = width;
            _graphicsDeviceManager.PreferredBackBufferHeight = height;
            _graphicsDeviceManager.IsFullScreen = FULLSCREEN;
            // The saved setting is overwritten with the constant, so the value saved before is
            // never kept.
            GameSettings.SavedSettings.Fullscreen = FULLSCREEN;
            // Nothing reaches the device here; Draw calls ApplyChanges at the end of the next
            // frame.
            _applyDeviceChanges = true;
        }

        protected override  void Initialize()
        {
            // base.Initialize initializes the components. The handler is attached afterwards and
            // then called once by hand, so the cameras get the aspect ratio of the initial
            // viewport without waiting for a reset.
            base.Initialize();
            _graphicsDeviceManager.DeviceReset += GraphicsDeviceManagers_DeviceReset;
            GraphicsDeviceManagers_DeviceReset(null, EventArgs.Empty);
        }
        
        /// <summary>
        /// Forces an update to the camera whenever the device is reset
        /// </summary>
        static void GraphicsDeviceManagers_DeviceReset(object sender, EventArgs e)
        {
            // Every camera's projection uses the viewport ratio, for example 1280 by 720 gives
            // about 1.78.
            CameraManager.SetAllCamerasProjectionMatrix(_graphicsDeviceManager.GraphicsDevice.Viewport.AspectRatio);            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The frame is drawn first, so pending device changes apply between frames. The screen
            // manager and the renderer are then told about the new device, and the flag is cleared
            // last.
            base.Draw(gameTime);

            if (_applyDeviceChanges)
            {
                _graphicsDeviceManager.ApplyChanges();
                ScreenManager.GraphicsDeviceUpdated();
                _renderingEngine.GraphicsDeviceUpdated();
                _applyDeviceChanges = false;
            }
        }

        public static void ShowMouse(bool b)
        {
            _game.IsMouseVisible = b;
            _input.EnableMouse(b);
        }

        protected override void OnActivated(Object sender, EventArgs args)
        {
            // Restores visibility only after a deactivation has been recorded and only if it
            // differs from the current state. ShowMouse also updates the input manager's mouse
            // state.
            if (_needsActivatingUpdating && (_game.IsMouseVisible != _mouseStateBeforeDeactivated))
            {
                ShowMouse(_mouseStateBeforeDeactivated);
            }
            _needsActivatingUpdating = false;

            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(Object sender, EventArgs args)
        {
            // Remembers the visibility before forcing the cursor on, so OnActivated can restore
            // it.
            _mouseStateBeforeDeactivated = _game.IsMouseVisible;
            _needsActivatingUpdating = true;
            ShowMouse(true);

            base.OnDeactivated(sender, args);
        }

        /// <summary>
        /// Both fields are written only by OnDeactivated and read or reset by OnActivated.
        /// </summary>
        bool _mouseStateBeforeDeactivated;
        bool _needsActivatingUpdating;
    }
}
