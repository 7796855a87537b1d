/*
 * Applies scalar math to each component of an XNA Vector3: converting between degrees and radians,
 * clamping into per-axis or shared bounds, and taking absolute values. Each method returns a new
 * value and leaves the caller's vector as it was.
 */
using Microsoft.Xna.Framework;
using System;

namespace GlasshouseEngine.Helpers
{
    class GlasshouseMathHelper
    {
        public static Vector3 Vector3ToDegrees(Vector3 vector)
        {
            // Each axis converts on its own, so (Pi, Pi/2, 0) radians becomes (180, 90, 0)
            // degrees.
            return new Vector3(MathHelper.ToDegrees(vector.X), MathHelper.ToDegrees(vector.Y), MathHelper.ToDegrees(vector.Z));
        }

        public static Vector3 Vector3ToRadians(Vector3 vector)
        {
            // The inverse of Vector3ToDegrees: 180 on an axis becomes Pi.
            return new Vector3(MathHelper.ToRadians(vector.X), MathHelper.ToRadians(vector.Y), MathHelper.ToRadians(vector.Z));
        }

        /// <summary>
        /// This clamp method is used to clamp each element of a Vector3.
        /// </summary>
        /// <param name="toClamp">The Vector3 that will be clamped</param>
        /// <param name="min">The minimum to clamp to</param>
        /// <param name="max">The maximum to clamp to</param>
        public static Vector3 ClampVector3(Vector3 toClamp, Vector3 min, Vector3 max) {
            // toClamp is a value-type copy, so these writes change only the returned vector. Each
            // axis uses its own bounds.
            toClamp.X = MathHelper.Clamp(toClamp.X, min.X, max.X);
            toClamp.Y = MathHelper.Clamp(toClamp.Y, min.Y, max.Y);
            toClamp.Z = MathHelper.Clamp(toClamp.Z, min.Z, max.Z);

            return toClamp;
        }

        /// <summary>
        /// This clamp method is used to clamp each element of a Vector3.
        /// </summary>
        /// <param name="toClamp">The Vector3 that will be clamped</param>
        /// <param name="min">The minimum to clamp to for every element</param>
        /// <param name="max">The maximum to clamp to for every element</param>
        public static Vector3 ClampVector3(Vector3 toClamp, float min, float max) {
            // new Vector3(x) puts x in all three axes, so clamping (5, -2, 0.5) to 0..1 gives (1,
            // 0, 0.5).
            return ClampVector3(toClamp, new Vector3(min), new Vector3(max));
        }

        /// <summary>
        /// This utility method is used to Abs the value of each element of the supplied vector.
        /// </summary>
        /// <param name="vec">The Vector3 to have it's elements abs'd</param>
        /// <returns>The Vector3 with all of the elements abs'd</returns>
        public static Vector3 AbsVector3(Vector3 vec)
        {
            // Works on a copy, as ClampVector3 does, so (-3, 2, -0.5) returns (3, 2, 0.5).
            vec.X = Math.Abs(vec.X);
            vec.Y = Math.Abs(vec.Y);
            vec.Z = Math.Abs(vec.Z);
            return vec;
        }
    }
}
