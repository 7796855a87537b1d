/*
 * Builds a LineManager of its own inside the game fixture and checks which line lands first in its
 * private vertex buffer once more lines have been added than fit.
 */
using System.Reflection;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// The debug and laser lines: each line's two vertices in the buffer that is drawn.
    /// </summary>
    [Collection("Game")]
    public class LineManagerTests
    {
        private readonly GameFixture _game;

        public LineManagerTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void PastTheLimitTheOldestLineGivesUpItsPlaceEvenWhenItFollowsEachFrame()
        {
            _game.Do(() =>
            {
                var lines = new LineManager(_game.Game);
                lines.Initialize();
                // The first line added is the one given true as its last argument. Then 4096 plain
                // lines follow, and the first line's start is moved so it changes between updates.
                Line laser = lines.AddLine(Vector3.Zero, Vector3.One, Color.Red, null, true);
                Line first = null;
                for (int i = 0; i < 4096; i++)
                {
                    Line line = lines.AddLine(new Vector3(i, 1, 0), new Vector3(i, 2, 0));
                    if (first == null)
                        first = line;
                }
                laser.StartPoint = new Vector3(-5, -5, -5);
                // After two updates, slot 0 of the private _vertexBuffer must hold the first plain
                // line's start, so the line added before it no longer comes first.
                lines.Update(new GameTime());
                lines.Update(new GameTime());

                var buffer = (VertexPositionColor[])typeof(LineManager).GetField("_vertexBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lines);
                Assert.Equal(first.StartPoint, buffer[0].Position);
            });
        }
    }
}
