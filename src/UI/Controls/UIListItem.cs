/*
 * A list item that draws a solid background under its interactive text and switches to a second
 * background color while highlighted. Each background is a texture filled with one color and sized
 * to _backgroundRect, so setting either color or BackgroundRect builds new textures. The mouse
 * being over an enabled item turns its highlight on, and the text is drawn shifted by Padding
 * while the background stays at Position.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls {
	public class UIListItem : UIInteractiveTextField {

		private Texture2D _backgroundHighlightTexture;
		private Texture2D _backgroundTexture;

		public Color BackgroundColor {
			get { return _backgroundColor; }
			set {
				_backgroundColor = value;
				_backgroundTexture = GenerateBackgroundTexture(_backgroundColor);
			}
		}

		private Color _backgroundHighlightColor;
		public Color BackgroundHighlightColor {
			get { return _backgroundHighlightColor; }
			set {
				_backgroundHighlightColor = value;
				_backgroundHighlightTexture = GenerateBackgroundTexture(_backgroundHighlightColor);
			}
		}

		private Rectangle _backgroundRect;
		public Rectangle BackgroundRect {
			get { return _backgroundRect; }
			set {
				// Also sets the base Rect, so the two stay equal.
				_backgroundRect = Rect = value;
				_backgroundTexture = GenerateBackgroundTexture(_backgroundColor);
				_backgroundHighlightTexture = GenerateBackgroundTexture(_backgroundHighlightColor);
			}
		}

		private Vector2 _padding;
		public Vector2 Padding {
			get { return _padding; }
			set { _padding = value; }
		}

		public UIListItem(Vector2 position, SpriteFont font)
			: this(position, font, "") { }
		public UIListItem(Vector2 position, SpriteFont font, string text)
			: this(position, font, text, Color.White) { }
		/// <summary>
		/// With one color, the text keeps that color when highlighted and both backgrounds are
		/// transparent.
		/// </summary>
		public UIListItem(Vector2 position, SpriteFont font, string text, Color color)
			: this(position, font, text, color, color, Color.TransparentWhite) { }
		public UIListItem(Vector2 position, SpriteFont font, string text, Color color, Color highlightColor)
			: this(position, font, text, color, highlightColor, Color.TransparentWhite, Color.TransparentWhite) {}
		public UIListItem(Vector2 position, SpriteFont font, string text, Color color, Color highlightColor, Color backgroundHighlightColor)
			: this(position, font, text, color, highlightColor, backgroundHighlightColor, Color.TransparentWhite) { }

		Color _backgroundColor = Color.TransparentWhite;

		public UIListItem(Vector2 position, SpriteFont font, 
			string text, Color color, Color highlightColor, Color backgroundHighlightColor, Color backgroundColor)
			: base(position, font, text, color, highlightColor) {

			// Important, create a background rectangle.
			_backgroundRect = Rect;

			BackgroundHighlightColor = backgroundHighlightColor;
			BackgroundColor = backgroundColor;
		}

		public override void Draw(GameTime gameTime, SpriteBatch batch) {
			// Both backgrounds are tinted white with the item's Alpha, so they fade along with the
			// text.
			if (Highlighted)
				batch.Draw(_backgroundHighlightTexture, Position, new Color(255, 255, 255, Alpha));
			else
				batch.Draw(_backgroundTexture, Position, new Color(255, 255, 255, Alpha));

			Vector2 position = Position;
			// Position is shifted only for the base text draw and then restored, so later input
			// handling and draws use the unpadded position.
			Position += Padding;
			base.Draw(gameTime, batch);
			Position = position;
		}

		public override void HandleInput(InputManager input) {
			base.HandleInput(input);

			// This only turns the highlight on and never clears it.
			if (IsMouseOver(new Vector2(_currentState.X, _currentState.Y)) 
				&& Enabled) {
				Highlighted = true;
			}
		}

		private Texture2D GenerateBackgroundTexture(Color col) {
			// One Color per pixel, so a 200x30 rect fills 6000 entries with col.
			Color[] pixels = new Color[_backgroundRect.Width * _backgroundRect.Height];
			for (int i = 0; i < pixels.Length; i++) {
				pixels[i] = col;
			}

			Texture2D blankTexture = new Texture2D(GlasshouseEngine.Device, _backgroundRect.Width, _backgroundRect.Height, 1, TextureUsage.None, SurfaceFormat.Color);

			// Writes all Width*Height colors over the full texture in one call.
			blankTexture.SetData<Color>(0, new Rectangle(0, 0,
			blankTexture.Width, blankTexture.Height), pixels, 0, (blankTexture.Width * blankTexture.Height),
			SetDataOptions.Discard);

			return blankTexture;
		}
	}
}
