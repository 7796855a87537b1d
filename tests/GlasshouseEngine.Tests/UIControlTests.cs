/*
 * Exercises single UI controls apart from any screen: input is fed straight to a button's
 * HandleInput after each mouse move, and a combo box is built, selected and drawn with a
 * SpriteBatch. Device and texture work goes through the fixture's Do.
 */
using GlasshouseEngine.Managers;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// The menus' controls: buttons and their hit test, and the combo box's selection.
    /// </summary>
    [Collection("Game")]
    public class UIControlTests
    {
        private readonly GameFixture _game;

        public UIControlTests(GameFixture game)
        {
            _game = game;
            _game.ToMainMenu();
        }

        /// <summary>
        /// Sends released, pressed, released at one point and lets the button handle input after
        /// each step, so it sees a full press and release there.
        /// </summary>
        private void ClickOn(UIButton button, int x, int y)
        {
            foreach (ButtonState state in new[] { ButtonState.Released, ButtonState.Pressed, ButtonState.Released })
            {
                _game.MoveMouse(x, y, state);
                _game.Do(() => button.HandleInput(global::GlasshouseEngine.GlasshouseEngine.Input));
            }
        }

        [Fact]
        public void APerPixelButtonTakesClicksOnlyOnItsOpaquePixels()
        {
            int clicks = 0;
            UIButton button = _game.Do(() =>
            {
                // 8 x 8, its left half transparent
                var texture = new Texture2D(global::GlasshouseEngine.GlasshouseEngine.Device, 8, 8, 1, TextureUsage.None, SurfaceFormat.Color);
                var pixels = new Color[64];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = i % 8 < 4 ? Color.TransparentWhite : Color.White;
                texture.SetData(0, new Rectangle(0, 0, 8, 8), pixels, 0, 64, SetDataOptions.Discard);
                return new UIButton(new Vector2(100, 100), texture) { UsePerPixelCollisions = true };
            });
            button.OnMouseUp += (sender, e) => clicks++;

            // The button sits at (100, 100): x 101 hits column 1, which is transparent, x 106 hits
            // opaque column 6, and (10, 10) lies outside the texture.
            ClickOn(button, 101, 104);
            Assert.Equal(0, clicks);
            ClickOn(button, 106, 104);
            Assert.Equal(1, clicks);
            ClickOn(button, 10, 10);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void AComboBoxSelectsTheItemItIsGivenAndDrawsWithAnIndexPastItsItems()
        {
            _game.Do(() =>
            {
                Texture2D texture = global::GlasshouseEngine.GlasshouseEngine.ContentManager.Load<Texture2D>(Settings.Directories.GetTexturePath("Interface/combobox_out"));
                var combo = new UIComboBox(Vector2.Zero, texture, texture);
                // The index is set to 0 while the box has no items, and drawing must still work.
                combo.SelectedIndex = 0;
                var batch = new SpriteBatch(global::GlasshouseEngine.GlasshouseEngine.Device);
                batch.Begin();
                combo.Draw(new GameTime(), batch);
                batch.End();

                var item = new UIListItem(Vector2.Zero, ScreenManager.MediumFont, "Medium");
                // After assigning an item, the index reads 0 and index 0 returns that same item.
                combo.SelectedItem = item;
                Assert.Equal(0, combo.SelectedIndex);
                Assert.Same(item, combo[0]);
            });
        }
    }
}
