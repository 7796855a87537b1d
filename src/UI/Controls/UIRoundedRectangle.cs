/*
 * Draws a filled rectangle with rounded corners from nine sprites: four corner textures and five
 * single-pixel sprites stretched to form the edges and centre. Setting Rect, Width or Height
 * repositions them through RecalculateRects. Color and Alpha are copied to every sprite, and a
 * private UIManager updates and draws the sprites before the base class does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;


namespace GlasshouseEngine.UI.Controls
{
    class UIRoundedRectangle : AbstractUI
    {
        #region Variables

        /// <summary>
        /// Fixed order that RecalculateRects relies on: 0 to 3 are the top-left, top-right,
        /// bottom-left and bottom-right corners, 4 and 5 the left and right strips, 6 and 7 the top
        /// and bottom strips, and 8 the centre.
        /// </summary>
        private List<UISprite> _sprites;
        private UIManager _uiManager;

        #endregion

        #region Properties

        /// <summary>
        /// Declared with new rather than override, so the sprites are re-laid out only when the
        /// property is set through a UIRoundedRectangle reference.
        /// </summary>
        new public Rectangle Rect
        {
            get { return base.Rect; }
            set
            {
                base.Rect = value;
                RecalculateRects();
            }
        }

        new public int Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                RecalculateRects();
            }
        }

        new public int Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                RecalculateRects();
            }
        }

        #endregion

        #region Constructor

        public UIRoundedRectangle()
            : this(Rectangle.Empty, Color.White) { }

        /// <summary>
        /// The sprite list is filled before Rect and Color are assigned, because both setters
        /// iterate over _sprites.
        /// </summary>
        public UIRoundedRectangle(Rectangle rect, Color color)
        {
            // load textures
            var ctl = TextureManager.GetTexture2D(Directories.GetTexturePath("Interface/Corners/tl"));
            var ctr = TextureManager.GetTexture2D(Directories.GetTexturePath("Interface/Corners/tr"));
            var cbl = TextureManager.GetTexture2D(Directories.GetTexturePath("Interface/Corners/bl"));
            var cbr = TextureManager.GetTexture2D(Directories.GetTexturePath("Interface/Corners/br"));

            // load pixel texture, to make the rest of the rectangle
            Texture2D pix = TextureManager.GetTexture2D(Directories.GetTexturePath("white"));

            // make sprites
            // TL, TR, BL, BR
             _sprites = new List<UISprite>();
            _sprites.Add(new UISprite(Vector2.Zero, ctl));
            _sprites.Add(new UISprite(Vector2.Zero, ctr));
            _sprites.Add(new UISprite(Vector2.Zero, cbl));
            _sprites.Add(new UISprite(Vector2.Zero, cbr));
            _sprites.Add(new UISprite(Vector2.Zero, pix));
            _sprites.Add(new UISprite(Vector2.Zero, pix));
            _sprites.Add(new UISprite(Vector2.Zero, pix));
            _sprites.Add(new UISprite(Vector2.Zero, pix));
            _sprites.Add(new UISprite(Vector2.Zero, pix));

            // set initial values
            Rect = rect;
            Color = color;

            // manage sprites
            _uiManager = new UIManager();
            foreach (var sprite in _sprites)
            {
                _uiManager.AddUIElement(sprite);
            }
        }

        #endregion

        #region Member Functions

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            _uiManager.Draw(gameTime,batch);
            base.Draw(gameTime, batch);
        }

        /// <summary>
        /// Places the corners flush with the rectangle's corners and stretches the strips between
        /// them, with strip thickness taken from the corner sizes. For example, Rect (0, 0, 100,
        /// 60) with 8x8 corners gives the left strip (0, 8, 8, 44), the right strip at x 92, the
        /// top strip (8, 0, 84, 8), the bottom strip at y 52 and the centre (8, 8, 84, 44).
        /// </summary>
        private void RecalculateRects()
        {
            _sprites[0].Position = new Vector2(Rect.Left, Rect.Top);
            _sprites[1].Position = new Vector2(Rect.Right - _sprites[1].Width, Rect.Top);
            _sprites[2].Position = new Vector2(Rect.Left, Rect.Bottom - _sprites[2].Height);
            _sprites[3].Position = new Vector2(Rect.Right - _sprites[3].Width, Rect.Bottom - _sprites[3].Height);
            _sprites[4].Rect = new Rectangle(Rect.Left, Rect.Top + _sprites[0].Height,
                _sprites[0].Width, Rect.Height - (_sprites[3].Height * 2));
            _sprites[5].Rect =
                new Rectangle(Rect.Left + Width - _sprites[1].Width, Rect.Top + _sprites[0].Height,
                              _sprites[0].Width, Rect.Height - (_sprites[3].Height * 2));
            _sprites[6].Rect = new Rectangle(Rect.Left + _sprites[0].Width,
                                             Rect.Top,
                                             Rect.Width - (_sprites[3].Width * 2),
                                             _sprites[0].Height);
            _sprites[7].Rect = new Rectangle(Rect.Left + _sprites[0].Width,
                                             Rect.Top + Rect.Height - _sprites[3].Height,
                                             Rect.Width - (_sprites[3].Width * 2),
                                             _sprites[0].Height);
            _sprites[8].Rect = new Rectangle(Rect.Left + _sprites[0].Width,
                                             Rect.Top + _sprites[3].Height,
                                             Rect.Width - (_sprites[3].Width * 2),
                                             Rect.Height - (_sprites[3].Height * 2));
        }

        public override void Update(GameTime gameTime)
        {
            _uiManager.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Tints every sprite with the same color, so the corners and strips blend into a single
        /// shape.
        /// </summary>
        new public Color Color
        {
            get { return base.Color; }
            set
            {
                base.Color = value;
                foreach (UISprite uiSprite in _sprites)
                    uiSprite.Color = value;
            }
        }

        /// <summary>
        /// Applies the same alpha to every sprite so the whole shape fades together.
        /// </summary>
        new public float Alpha
        {
            get { return base.Alpha; }
            set
            {
                base.Alpha = value;
                foreach (UISprite uiSprite in _sprites)
                    uiSprite.Alpha = value;
            }
        }

        #endregion
    }
}
