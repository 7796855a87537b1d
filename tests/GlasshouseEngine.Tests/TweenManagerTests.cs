/*
 * Checks the tweener on the running game: a tween added to TweenManager drives named properties of
 * an object to their end values, and every easing function maps the start and end of its time span
 * to the start and end values. Work on the target and the completion flag goes through the
 * fixture's Do.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// The tweener and its easing, run by the game's TweenManager.
    /// </summary>
    [Collection("Game")]
    public class TweenManagerTests
    {
        private readonly GameFixture _game;

        public TweenManagerTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Holds the properties the tween finds by the names given in TweenPairs.
        /// </summary>
        public class Target
        {
            public Vector3 Position { get; set; }
            public float Alpha { get; set; }
        }

        [Fact]
        public void TweenMovesAPropertyThroughItsEasingToTheEndAndCompletes()
        {
            var target = new Target();
            bool completed = false;
            var pairs = new TweenPairs();
            pairs.Add("Position", new Vector3(10, -4, 2));
            pairs.Add("Alpha", 1f);
            // With these two numbers, five frames later the position must still be at zero; the
            // alpha then passes 0.5 before OnComplete fires.
            var tween = new Tweener(target, pairs, TweenManager.easeOutQuad, 2000, 1000);
            tween.OnComplete = t => completed = true;

            _game.Do(() => global::GlasshouseEngine.GlasshouseEngine.TweenManager.Add(tween));
            _game.Frames(5);
            Assert.Equal(Vector3.Zero, _game.Do(() => target.Position));

            _game.WaitFor(() => target.Alpha > 0.5f, 5000);
            Assert.False(_game.Do(() => completed));
            _game.WaitFor(() => completed, 5000);
            // At completion each property holds its exact end value, with no easing remainder.
            Assert.Equal(new Vector3(10, -4, 2), target.Position);
            Assert.Equal(1f, target.Alpha);
        }

        [Fact]
        public void EasingFunctionsStartAtTheBeginningAndEndAtTheEnd()
        {
            Tweener.ease[] easings =
            {
                TweenManager.linear, TweenManager.easeInQuad, TweenManager.easeOutQuad, TweenManager.easeInOutQuad,
                TweenManager.easeInCubic, TweenManager.easeOutCubic, TweenManager.easeInOutCubic, TweenManager.easeInQuart,
                TweenManager.easeInExpo, TweenManager.easeOutExpo, TweenManager.easeOutBack
            };
            foreach (Tweener.ease ease in easings)
            {
                // With start 2, change 6 and duration 400, every easing gives 2 at time 0 and 2 +
                // 6 = 8 at time 400, to two decimal places.
                Assert.Equal(2f, ease(0, 2, 400, 6), 2);
                Assert.Equal(8f, ease(400, 2, 400, 6), 2);
            }
            // A quarter of the way in, ease-out must be ahead of linear and ease-in behind it.
            Assert.True(TweenManager.easeOutQuad(100, 0, 400, 1) > TweenManager.linear(100, 0, 400, 1));
            Assert.True(TweenManager.easeInQuad(100, 0, 400, 1) < TweenManager.linear(100, 0, 400, 1));
        }
    }
}
