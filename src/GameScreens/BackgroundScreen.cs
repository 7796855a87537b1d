/*
 * Shows one texture stretched over the whole viewport as a screen backdrop, fading with the
 * screen's transition. LoadContent must run before Update, Draw or GraphicsSettingsUpdated,
 * because it creates the UI manager and sprite they use. The texture name defaults to "background"
 * unless a constructor supplies another. The constructors can also set the screen's maximum alpha.
 */
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using GlasshouseEngine.UI;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    public class BackgroundScreen : GameScreen
    {
        private UISprite _background;
        private UIManager _manager;
        private Texture2D _texture;
        /// <summary>
        /// Resolved through Directories.GetTexturePath in LoadContent, so it is a name relative to
        /// the texture directory rather than a full path.
        /// </summary>
        private readonly string _textureFileName = "background";

        public BackgroundScreen()
        {
        }

        public BackgroundScreen(int maxAlpha)
        {
            MaxScreenAlpha = maxAlpha;
        }

        public BackgroundScreen(int maxAlpha, string backgroundFileName)
        {
            MaxScreenAlpha = maxAlpha;
            _textureFileName = backgroundFileName;
        }

        public BackgroundScreen(string backgroundFileName)
        {
            _textureFileName = backgroundFileName;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _manager = new UIManager(false);
            _texture = TextureManager.GetTexture2D(Directories.GetTexturePath(_textureFileName));
            // The sprite is sized to the current viewport here, and again in
            // GraphicsSettingsUpdated when the resolution changes.
            _background = new UISprite(Vector2.Zero, _texture)
                              {
                                  Width = GlasshouseEngine.Device.Viewport.Width, 
                                  Height = GlasshouseEngine.Device.Viewport.Height
                              };
            _manager.AddUIElement(_background);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            _manager.Update(gameTime);
            // The covered flag is always passed on as false, so the base transition logic is never
            // told this screen is covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            // Copied each frame so the backdrop fades in and out with the screen's transition.
            _background.Alpha = TransitionAlpha;
            _manager.Draw(gameTime, batch);

            base.Draw(gameTime);
        }

        public override void GraphicsSettingsUpdated()
        {
            _background.Width = GlasshouseEngine.Device.Viewport.Width;
            _background.Height = GlasshouseEngine.Device.Viewport.Height;
        }
    }
}
