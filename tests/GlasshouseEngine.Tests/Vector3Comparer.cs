/*
 * Treats two vectors as equal when they lie less than 0.001 apart.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Tests
{
    public class Vector3Comparer : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b)
        {
            return Vector3.Distance(a, b) < 0.001f;
        }

        public int GetHashCode(Vector3 v)
        {
            // A constant hash keeps equal vectors in one bucket, which tolerant equality needs.
            return 0;
        }
    }
}
