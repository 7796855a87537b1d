using System;
using System.IO;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GlasshouseEngine.GameComponents
{
    /// <summary>
    /// Saves the last frame as a png in the screenshots folder each time PrintScreen is pressed.
    /// </summary>
    public class ScreenshotCapturer : GameComponent
    {
        public ScreenshotCapturer(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (GlasshouseEngine.Input.KeyboardKeyJustPressed(Keys.PrintScreen))
            {
                TakeScreenshot();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Saves what the back buffer holds, under a name made of the time.
        /// </summary>
        public void TakeScreenshot()
        {
            GraphicsDevice device = GlasshouseEngine.Device;
            string fileName = Path.Combine(Directories.ScreenshotsDirectory,
                "Screenshot-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".png");

            using (ResolveTexture2D frame = new ResolveTexture2D(device,
                device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color))
            {
                device.ResolveBackBuffer(frame);
                Directory.CreateDirectory(Directories.ScreenshotsDirectory);
                frame.Save(fileName, ImageFileFormat.Png);
            }
        }
    }
}
