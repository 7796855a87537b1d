// Stand-in for Microsoft XNA Framework 3.1: GraphicsDeviceManager (creates the back-buffer device, sizes the game window).
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
        public DeviceType DeviceType { get; set; }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        private readonly GraphicsDeviceInformation _information;

        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            _information = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation
        {
            get { return _information; }
        }
    }

    public class GraphicsDeviceManager : IDisposable
    {
        private readonly Game _game;
        private GraphicsDevice _device;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            _game = game;
            // Here the manager only sets this field on the game. XNA's constructor adds the
            // manager to game.Services as IGraphicsDeviceManager and IGraphicsDeviceService, and
            // throws ArgumentException if one is already there.
            _game.GraphicsManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            PreferredBackBufferFormat = SurfaceFormat.Color;
            PreferredDepthStencilFormat = DepthFormat.Depth24;
            SynchronizeWithVerticalRetrace = true;
            MinimumPixelShaderProfile = ShaderProfile.PS_1_1;
            MinimumVertexShaderProfile = ShaderProfile.VS_1_1;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return _device; }
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public SurfaceFormat PreferredBackBufferFormat { get; set; }
        public DepthFormat PreferredDepthStencilFormat { get; set; }
        public bool IsFullScreen { get; set; }
        /// <summary>
        /// Prepare never reads SynchronizeWithVerticalRetrace or the two shader profiles. XNA takes
        /// the present interval from the first and rejects adapters that fall below the profiles.
        /// </summary>
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }
        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;
        public event EventHandler DeviceReset;

        public void ApplyChanges()
        {
            if (_device == null)
            {
                CreateDevice();
                return;
            }
            GraphicsDeviceInformation info = Prepare();
            _device.Reset(info.PresentationParameters);
            _game.ApplyWindow(info.PresentationParameters.BackBufferWidth, info.PresentationParameters.BackBufferHeight, info.PresentationParameters.IsFullScreen);
            if (DeviceReset != null)
            {
                DeviceReset(this, EventArgs.Empty);
            }
        }

        internal void CreateDevice()
        {
            GraphicsDeviceInformation info = Prepare();
            _device = new GraphicsDevice(info.Adapter, info.DeviceType, info.PresentationParameters);
            _game.ApplyWindow(info.PresentationParameters.BackBufferWidth, info.PresentationParameters.BackBufferHeight, info.PresentationParameters.IsFullScreen);
        }

        private GraphicsDeviceInformation Prepare()
        {
            PresentationParameters pp = new PresentationParameters();
            pp.BackBufferWidth = Math.Max(1, PreferredBackBufferWidth);
            pp.BackBufferHeight = Math.Max(1, PreferredBackBufferHeight);
            pp.BackBufferFormat = PreferredBackBufferFormat;
            pp.AutoDepthStencilFormat = PreferredDepthStencilFormat;
            pp.IsFullScreen = IsFullScreen;
            GraphicsDeviceInformation info = new GraphicsDeviceInformation();
            info.Adapter = GraphicsAdapter.DefaultAdapter;
            info.DeviceType = DeviceType.Hardware;
            info.PresentationParameters = pp;
            if (PreparingDeviceSettings != null)
            {
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            }
            return info;
        }

        public void Dispose()
        {
            if (_device != null)
            {
                _device.Dispose();
                _device = null;
            }
        }
    }
}
