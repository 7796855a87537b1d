/*
 * These tests check BoundingBoxHelper's ray casts against one cube, made by CreateNonAABB from the
 * box (0,0,0)–(2,2,2) with an optional turn about Y. Each fact casts one ray and asserts the hit
 * distance to three decimals, a miss as null, or the normal of the face hit.
 */
using GlasshouseEngine.Helpers;
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// The ray and box helper that the player's footing and wall collisions rest on.
    /// </summary>
    public class BoundingBoxHelperTests
    {
        private static Box Box(float rotationY)
        {
            return BoundingBoxHelper.CreateNonAABB(new BoundingBox(new Vector3(0, 0, 0), new Vector3(2, 2, 2)), new Vector3(0, rotationY, 0));
        }

        [Fact]
        public void RayHitsTheNearFaceOfABox()
        {
            float? distance = BoundingBoxHelper.BoxIntersectsRay(Box(0), new Ray(new Vector3(1, 1, -5), new Vector3(0, 0, 1)));

            Assert.Equal(5f, distance.Value, 3);
        }

        [Fact]
        public void RayThatPassesBesideOrPointsAwayMisses()
        {
            // Both rays miss: at x = 3 the ray passes beside the face at x = 2, and
            // Vector3.Forward is −Z, so the ray points away from a box that starts at z = 0.
            Assert.Null(BoundingBoxHelper.BoxIntersectsRay(Box(0), new Ray(new Vector3(3, 1, -5), new Vector3(0, 0, 1))));
            Assert.Null(BoundingBoxHelper.BoxIntersectsRay(Box(0), new Ray(new Vector3(1, 1, -5), Vector3.Forward)));
        }

        [Fact]
        public void RayDownOntoATopFaceGivesTheFaceNormal()
        {
            Vector3 normal;
            float? distance = BoundingBoxHelper.BoxIntersectsRay(Box(0), new Ray(new Vector3(1, 4.5f, 1), Vector3.Down), out normal);

            Assert.Equal(2.5f, distance.Value, 3);
            Assert.Equal(Vector3.Up, normal);
        }

        [Fact]
        public void RotatedBoxKeepsItsCentreAndIsHitAtItsEdge()
        {
            Box box = Box(45);

            Assert.Equal(new Vector3(1, 1, 1), box.GetCentre(), new Vector3Comparer());
            float? distance = BoundingBoxHelper.BoxIntersectsRay(box, new Ray(new Vector3(-5, 1, 1), new Vector3(1, 0, 0)));
            // The expected value reads 45 as degrees. The turned 2×2 footprint has a corner √2
            // from the centre at x = 1, so a ray from x = −5 meets it after 6 − √2 ≈ 4.586.
            Assert.Equal(6 - (float)System.Math.Sqrt(2), distance.Value, 3);
        }
    }
}
