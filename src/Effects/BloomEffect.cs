/*
 * Draws a bloom over the finished frame in three full-screen passes. Draw first copies the back
 * buffer into a full-size resolve texture. It extracts the parts above BloomThreshold into a
 * half-size target, blurs that into a second half-size target, and finally combines the blur with
 * the copied frame back onto the back buffer. Every pass goes through DrawFullscreenQuad. Settings
 * is read on each Draw, so it must be set before the first Draw.
 */
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Effects
{
    /// <summary>
    /// A full-screen bloom over what is in the back buffer: its bright parts are extracted,
    /// blurred and combined with it again, as the live Settings give them.
    /// </summary>
    public class BloomEffect
    {
        private readonly SpriteBatch _spriteBatch;
        private readonly Effect _extractEffect;
        private readonly Effect _blurEffect;
        private readonly Effect _combineEffect;
        /// <summary>
        /// The untouched full-size frame: the source of the extract pass and the BaseTexture of the
        /// combine pass.
        /// </summary>
        private ResolveTexture2D _resolveTarget;
        /// <summary>
        /// Bright parts kept by the extract pass, at half size.
        /// </summary>
        private RenderTarget2D _renderTarget1;
        /// <summary>
        /// The blurred bright parts, at half size.
        /// </summary>
        private RenderTarget2D _renderTarget2;

        public BloomSettings Settings { get; set; }

        public BloomEffect()
        {
            _spriteBatch = new SpriteBatch(GlasshouseEngine.Device);
            _extractEffect = GlasshouseEngine.ContentManager.Load<Effect>(Directories.GetShaderPath("BloomExtract"));
            _blurEffect = GlasshouseEngine.ContentManager.Load<Effect>(Directories.GetShaderPath("GaussianBlur"));
            _combineEffect = GlasshouseEngine.ContentManager.Load<Effect>(Directories.GetShaderPath("BloomCombine"));
            BuildRenderTargets();
        }

        /// <summary>
        /// Makes the render targets for the size of the back buffer; the bloom works at half of it.
        /// </summary>
        public void BuildRenderTargets()
        {
            // Frees the previous targets so a rebuild does not keep the old ones; on the
            // constructor's call the fields are still null and nothing is freed.
            UnloadContent();

            GraphicsDevice device = GlasshouseEngine.Device;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;

            _resolveTarget = new ResolveTexture2D(device, width, height, 1, SurfaceFormat.Color);
            // Integer division halves each side, e.g. a 1280x720 back buffer gives 640x360 and a
            // width of 1025 gives 512.
            _renderTarget1 = new RenderTarget2D(device, width / 2, height / 2, 1, SurfaceFormat.Color);
            _renderTarget2 = new RenderTarget2D(device, width / 2, height / 2, 1, SurfaceFormat.Color);
        }

        public void UnloadContent()
        {
            // The three targets are always created together, so testing one stands for all.
            if (_resolveTarget != null)
            {
                _resolveTarget.Dispose();
                _renderTarget1.Dispose();
                _renderTarget2.Dispose();
            }
        }

        public void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GlasshouseEngine.Device;
            // The frame must be copied before any pass changes the render target.
            device.ResolveBackBuffer(_resolveTarget);

            _extractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            // The full-size frame is drawn into the smaller target, so the sprite batch scales it
            // down to half size.
            DrawFullscreenQuad(_resolveTarget, _renderTarget1, _extractEffect);

            _blurEffect.Parameters["BlurAmount"].SetValue(Settings.BlurAmount);
            DrawFullscreenQuad(_renderTarget1.GetTexture(), _renderTarget2, _blurEffect);

            _combineEffect.Parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            _combineEffect.Parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            _combineEffect.Parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            _combineEffect.Parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            // The combine shader gets the original frame through this parameter, while the quad's
            // own texture is the blurred bloom.
            _combineEffect.Parameters["BaseTexture"].SetValue(_resolveTarget);
            DrawFullscreenQuad(_renderTarget2.GetTexture(), null, _combineEffect);
        }

        /// <summary>
        /// Draws a texture over the whole of a render target, or of the back buffer when it is null,
        /// through the passes of an effect.
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            GraphicsDevice device = GlasshouseEngine.Device;
            device.SetRenderTarget(0, renderTarget);

            // With a null target the quad fills the viewport; otherwise it fills the target's own
            // size, so the source is stretched to fit either way.
            Rectangle area = renderTarget == null
                ? new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height)
                : new Rectangle(0, 0, renderTarget.Width, renderTarget.Height);

            // Immediate sort mode makes each Draw happen at once inside the effect pass, so the
            // pass's shaders apply to it.
            _spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin(SaveStateMode.None);
            // The quad is drawn once per pass of the current technique.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                _spriteBatch.Draw(texture, area, Color.White);
                pass.End();
            }
            effect.End();
            _spriteBatch.End();
        }
    }
}
