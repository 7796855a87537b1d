/*
 * Checks IntervalManager timeouts and intervals by scheduling callbacks through the shared game
 * fixture and counting how often they run. Each test schedules inside _game.Do, then lets frames
 * pass or waits for a condition. It then checks that the callback count matches what was expected
 * and stops changing once it should.
 */
using GlasshouseEngine.Managers;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// Timeouts and intervals, counted in the game's frames.
    /// </summary>
    [Collection("Game")]
    public class IntervalManagerTests
    {
        private readonly GameFixture _game;

        public IntervalManagerTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TimeoutFiresOnceAfterItsInterval()
        {
            int calls = 0;
            // The frame is read in the same Do call that schedules the timeout, so the
            // elapsed-frame check below measures from the frame it was set in.
            int start = _game.Do(() => { IntervalManager.SetTimeout(() => calls++, 100); return _game.Frame; });

            _game.WaitFor(() => calls > 0, 5000);
            Assert.True(_game.Frame - start >= 6, "fired before 100 ms of frames");
            // Twenty more frames after the first call give a repeat the chance to show up; the
            // count must still be exactly 1.
            _game.Frames(20);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void IntervalRepeatsUntilCleared()
        {
            int calls = 0;
            int id = _game.Do(() => IntervalManager.SetInterval(() => calls++, 50));

            _game.WaitFor(() => calls >= 3, 5000);
            _game.Do(() => IntervalManager.ClearInterval(id));
            int afterClear = _game.Do(() => calls);
            _game.Frames(20);
            Assert.Equal(afterClear, calls);

            int everyFrame = 0;
            // Five frames with at least four calls leave one frame of slack around the frame in
            // which the interval was set.
            id = _game.Do(() => IntervalManager.SetInterval(() => everyFrame++, 0));
            _game.Frames(5);
            _game.Do(() => IntervalManager.ClearInterval(id));
            Assert.True(everyFrame >= 4, "an interval of 0 runs every frame");
        }
    }
}
