// Stand-in for Microsoft XNA Framework 3.1: Matrix and Quaternion (real math; row vectors, a*b = a then b).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Row-vector Matrix and Quaternion math: the Create methods build matrices, operator *
    /// composes them so that a * b applies a first and then b, and Decompose splits a matrix into
    /// scale, a Quaternion built by FromRows, and the translation row.
    /// </summary>
    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        /// <summary>
        /// This constructor is private here, while XNA's sixteen-value Matrix constructor is
        /// public, so code outside this struct cannot build a Matrix from raw elements.
        /// </summary>
        private Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        public Vector3 Right { get { return new Vector3(M11, M12, M13); } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } }
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } }
        public Vector3 Forward { get { return new Vector3(-M31, -M32, -M33); } }
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateScale(Vector3 scale)
        {
            Matrix m = Identity;
            m.M11 = scale.X;
            m.M22 = scale.Y;
            m.M33 = scale.Z;
            return m;
        }

        public static Matrix CreateScale(float scale)
        {
            return CreateScale(new Vector3(scale));
        }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s;
            m.M32 = -s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s;
            m.M31 = s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s;
            m.M21 = -s; m.M22 = c;
            return m;
        }

        // Roll about Z, then pitch about X, then yaw about Y.
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return CreateRotationZ(roll) * CreateRotationX(pitch) * CreateRotationY(yaw);
        }

        public static void CreateFromQuaternion(ref Quaternion q, out Matrix result)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, xz = q.X * q.Z, yz = q.Y * q.Z;
            float xw = q.X * q.W, yw = q.Y * q.W, zw = q.Z * q.W;
            result = Identity;
            result.M11 = 1f - 2f * (yy + zz);
            result.M12 = 2f * (xy + zw);
            result.M13 = 2f * (xz - yw);
            result.M21 = 2f * (xy - zw);
            result.M22 = 1f - 2f * (xx + zz);
            result.M23 = 2f * (yz + xw);
            result.M31 = 2f * (xz + yw);
            result.M32 = 2f * (yz - xw);
            result.M33 = 1f - 2f * (xx + yy);
        }

        // View matrix: camera axes in the columns, -dot(axis, position) in row 4.
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0f, x.Y, y.Y, z.Y, 0f, x.Z, y.Z, z.Z, 0f,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1f);
        }

        // World matrix at objectPosition whose Forward (-Z) faces the camera.
        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
        {
            Vector3 z = objectPosition - cameraPosition;
            float len = z.LengthSquared();
            if (len < 0.0001f)
            {
                // When the camera sits on the object, a given cameraForwardVector is used here as
                // it is, while XNA negates it; only the Vector3.Forward fallback matches.
                z = cameraForwardVector.HasValue ? cameraForwardVector.Value : Vector3.Forward;
            }
            z.Normalize();
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, x.Y, x.Z, 0f, y.X, y.Y, y.Z, 0f, z.X, z.Y, z.Z, 0f,
                objectPosition.X, objectPosition.Y, objectPosition.Z, 1f);
        }

        // Right-handed, depth mapped to [0,1].
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI)
            {
                throw new ArgumentOutOfRangeException("fieldOfView");
            }
            if (nearPlaneDistance <= 0f)
            {
                throw new ArgumentOutOfRangeException("nearPlaneDistance");
            }
            if (farPlaneDistance <= 0f)
            {
                throw new ArgumentOutOfRangeException("farPlaneDistance");
            }
            if (nearPlaneDistance >= farPlaneDistance)
            {
                throw new ArgumentOutOfRangeException("nearPlaneDistance");
            }
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            m.M34 = -1f;
            m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return m;
        }

        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2f / width;
            m.M22 = 2f / height;
            m.M33 = 1f / (zNearPlane - zFarPlane);
            m.M43 = zNearPlane / (zNearPlane - zFarPlane);
            return m;
        }

        // Scale = lengths of rows 1-3 (snapped to 1 within float error), rotation from the scaled-out rows.
        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            translation = new Vector3(M41, M42, M43);
            Vector3 r1 = new Vector3(M11, M12, M13), r2 = new Vector3(M21, M22, M23), r3 = new Vector3(M31, M32, M33);
            scale = new Vector3(Snap(r1.Length()), Snap(r2.Length()), Snap(r3.Length()));
            if (Vector3.Dot(Vector3.Cross(r1, r2), r3) < 0f)
            {
                scale.Z = -scale.Z;
            }
            if (scale.X == 0f || scale.Y == 0f || scale.Z == 0f)
            {
                rotation = Quaternion.Identity;
                return false;
            }
            r1 /= scale.X;
            r2 /= scale.Y;
            r3 /= scale.Z;
            rotation = Quaternion.FromRows(r1, r2, r3);
            return true;
        }

        private static float Snap(float s)
        {
            return Math.Abs(s - 1f) < 1e-6f ? 1f : s;
        }
    }

    [Serializable]
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion Identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public static void CreateFromAxisAngle(ref Vector3 axis, float angle, out Quaternion result)
        {
            float s = (float)Math.Sin(angle * 0.5f);
            result = new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle * 0.5f));
        }

        // Rotation a followed by rotation b: result = b * a. Safe when result aliases a or b.
        public static void Concatenate(ref Quaternion a, ref Quaternion b, out Quaternion result)
        {
            float x = b.W * a.X + b.X * a.W + b.Y * a.Z - b.Z * a.Y;
            float y = b.W * a.Y - b.X * a.Z + b.Y * a.W + b.Z * a.X;
            float z = b.W * a.Z + b.X * a.Y - b.Y * a.X + b.Z * a.W;
            float w = b.W * a.W - b.X * a.X - b.Y * a.Y - b.Z * a.Z;
            result = new Quaternion(x, y, z, w);
        }

        // From the three orthonormal rows of a rotation matrix (row-vector convention).
        internal static Quaternion FromRows(Vector3 r1, Vector3 r2, Vector3 r3)
        {
            float trace = r1.X + r2.Y + r3.Z;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((r2.Z - r3.Y) / s, (r3.X - r1.Z) / s, (r1.Y - r2.X) / s, 0.25f * s);
            }
            else if (r1.X >= r2.Y && r1.X >= r3.Z)
            {
                float s = (float)Math.Sqrt(1f + r1.X - r2.Y - r3.Z) * 2f;
                q = new Quaternion(0.25f * s, (r1.Y + r2.X) / s, (r3.X + r1.Z) / s, (r2.Z - r3.Y) / s);
            }
            else if (r2.Y > r3.Z)
            {
                float s = (float)Math.Sqrt(1f + r2.Y - r1.X - r3.Z) * 2f;
                q = new Quaternion((r1.Y + r2.X) / s, 0.25f * s, (r2.Z + r3.Y) / s, (r3.X - r1.Z) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + r3.Z - r1.X - r2.Y) * 2f;
                q = new Quaternion((r3.X + r1.Z) / s, (r2.Z + r3.Y) / s, 0.25f * s, (r1.Y - r2.X) / s);
            }
            return q;
        }
    }
}
