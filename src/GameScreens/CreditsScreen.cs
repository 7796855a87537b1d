/*
 * Shows the end credits as one image that scrolls upward over a full-screen black cover, then
 * closes the screen. The constructor loads both textures, sizes the credits to the viewport width,
 * places them just below the bottom edge and starts a linear tween. The tween manager moves the
 * sprite, and its completion callback calls ExitScreen.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using GlasshouseEngine.UI.Controls;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.GameScreens
{
    class CreditsScreen : MenuScreen
    {
        private const int CREDITS_DURATION = 60000;

        private UISprite _creditsSprite;
        private UISprite _black;

        public CreditsScreen()
            : base("")
        {
            Texture2D creditsTexture = GlasshouseEngine.ContentManager.Load<Texture2D>(Settings.Directories.GetTexturePath("Interface/end_credits"));
            Texture2D cover = GlasshouseEngine.ContentManager.Load<Texture2D>(Settings.Directories.GetTexturePath("Generic/Colors/Black"));

            // and a sprite to "cover" everything.
            Rectangle coverRect = new Rectangle(0, 0, GlasshouseEngine.Device.Viewport.Width, GlasshouseEngine.Device.Viewport.Height);
            _black = new UISprite(coverRect, cover, Color.White);

            _creditsSprite = new UISprite(Vector2.Zero, creditsTexture, Color.White);
            
            // stretch the credits so it fits horizontally without any scaling issues
            float scale = (float)GlasshouseEngine.Device.Viewport.Width / (float)creditsTexture.Width;
            // The scale keeps the aspect ratio. A 640-wide texture on a 1280-wide viewport gives
            // 2.0, which doubles both sides, and the int casts truncate any fraction.
            _creditsSprite.Width = (int)(_creditsSprite.Width * scale);
            _creditsSprite.Height = (int)(_creditsSprite.Height * scale);

            // Starting at y = viewport height puts the top of the credits exactly on the bottom
            // edge, so none of the image shows until it moves.
            _creditsSprite.Position = new Vector2(0, GlasshouseEngine.Device.Viewport.Height);

            _uiManager.AddUIElement(_black);

            _uiManager.AddUIElement(_creditsSprite);

            BeginScrolling();
        }

        private void BeginScrolling()
        {
            TweenPairs pairs = new TweenPairs();
            // The target y is minus the scaled height, so the bottom of the image clears the top
            // edge. The sprite travels the viewport height plus its own height.
            pairs.Add("Position", new Vector2(0, -_creditsSprite.Height));
            Tweener tween = new Tweener(_creditsSprite, pairs, TweenManager.linear, CREDITS_DURATION, 0);
            tween.OnComplete = new Tweener.onCompleteFunction(OnCreditsScrollComplete);

            GlasshouseEngine.TweenManager.Add(tween);
        }

        private void OnCreditsScrollComplete(Tweener t)
        {
            this.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            _uiManager.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch batch)
        {
            _uiManager.Draw(gameTime, batch); 
            base.Draw(gameTime, batch);
        }

        /// <summary>
        /// The body is empty, so neither keys nor mouse can end the credits from this screen; only
        /// the tween's completion does.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
        }
    }
}
