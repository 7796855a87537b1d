/*
 * A menu screen that shows the game-controls picture centered on the viewport, with one Return
 * entry at the lower left. The picture is a UI sprite kept by the screen's UI manager, which is
 * updated and drawn before the base menu. Choosing Return calls ExitScreen, and the menu cancel
 * input calls OnCancel.
 */
using System;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI.Controls;

namespace GlasshouseEngine.GameScreens {
	class ControlsScreen : MenuScreen {
		private string textureFileName; //Filename for the controls image.

		UISprite _controllerSprite;

		public ControlsScreen()
			: base("Game Controls") {

			textureFileName = "Interface/controls_pc";
			Texture2D controllerTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Directories.GetTexturePath(textureFileName));
			// Integer halves of the spare space center the image, so an 800x600 viewport and a
			// 400x300 image put it at (200, 150).
			Vector2 controllerPos = new Vector2((GlasshouseEngine.Device.Viewport.Width - controllerTexture.Width) / 2, (GlasshouseEngine.Device.Viewport.Height - controllerTexture.Height) / 2);

			_controllerSprite = new UISprite(controllerPos, controllerTexture);
			_uiManager.AddUIElement(_controllerSprite);

			// Create our menu entries.
			Vector2 position = new Vector2(50f, (GlasshouseEngine.Device.Viewport.Height - 100));

			MenuEntry returnMenuEntry = new MenuEntry("Return", ScreenManager.MediumFont, position);

			returnMenuEntry.Selected += ReturnMenuEntrySelected;

			AddMenuEntry(returnMenuEntry);
		}

		private void ReturnMenuEntrySelected(object sender, EventArgs e) {
			ExitScreen();
		}


		public override void HandleInput(InputManager input) {
			base.HandleInput(input);

			if (input.MenuCancel) {
				OnCancel();
			}
		}


		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			_uiManager.Update(gameTime);
			// Copying TransitionAlpha on every update makes the picture fade with the screen's
			// transition.
			_controllerSprite.Alpha = TransitionAlpha;

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void Draw(GameTime gameTime, SpriteBatch batch) {
			_uiManager.Draw(gameTime, batch);

			base.Draw(gameTime, batch);
		}
	}
}
