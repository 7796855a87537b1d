/*
 * Gives screen anchor points from the current viewport, recomputed on every read: the center, and
 * points 30 pixels in from the top-left and bottom-right corners, such as (770, 570) on an 800x600
 * viewport.
 */
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.UI {
	class ScreenPositions {
		private const int MARGIN = 30;

		public static Vector2 ScreenCenter {
			get {
				return new
				Vector2(GlasshouseEngine.Device.Viewport.Width / 2f, GlasshouseEngine.Device.Viewport.Height / 2f);
			}
		}

		public static Vector2 TopLeftMargin { 
			get {
				return new Vector2(MARGIN, MARGIN);
			}
		}

		public static Vector2 BottomRightMargin {
			get {
				return new Vector2(GlasshouseEngine.Device.Viewport.Width - MARGIN, GlasshouseEngine.Device.Viewport.Height - MARGIN);
			}
		}
	}
}
