// Stand-in for JigLibX: Transform (JigLibX.Math) and the small vector helpers the stand-in uses (JigLibX.Utils).
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    /// <summary>
    /// A position and an orientation (rotation only).
    /// </summary>
    public struct Transform
    {
        public Vector3 Position;
        public Matrix Orientation;

        internal Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }
    }
}

namespace JigLibX.Utils
{
    /// <summary>
    /// Vector helpers: rotation by a matrix's 3x3 part, and component access by axis index (0 X, 1 Y, 2 Z).
    /// </summary>
    internal static class VectorOps
    {
        public static Vector3 Rotate(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static float Get(Vector3 v, int axis)
        {
            if (axis == 0)
                return v.X;
            if (axis == 1)
                return v.Y;
            return v.Z;
        }

        public static Vector3 Set(Vector3 v, int axis, float value)
        {
            if (axis == 0)
                v.X = value;
            else if (axis == 1)
                v.Y = value;
            else
                v.Z = value;
            return v;
        }

        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y), System.Math.Min(a.Z, b.Z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y), System.Math.Max(a.Z, b.Z));
        }
    }
}
