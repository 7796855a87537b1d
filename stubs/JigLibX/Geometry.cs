// Stand-in for JigLibX: Primitive, PrimitiveProperties, Box and Segment geometry (real).
using Microsoft.Xna.Framework;
using JigLibX.Math;
using JigLibX.Utils;

namespace JigLibX.Geometry
{
    /// <summary>
    /// How a primitive's mass is given: the mass itself, spread through the solid.
    /// </summary>
    public struct PrimitiveProperties
    {
        public enum MassDistributionEnum
        {
            Solid
        }

        public enum MassTypeEnum
        {
            Mass
        }

        internal MassDistributionEnum MassDistribution;
        internal MassTypeEnum MassType;
        internal float MassOrDensity;

        public PrimitiveProperties(MassDistributionEnum massDistribution, MassTypeEnum massType, float massOrDensity)
        {
            MassDistribution = massDistribution;
            MassType = massType;
            MassOrDensity = massOrDensity;
        }
    }

    /// <summary>
    /// A shape a collision skin is made of. Box is the only one.
    /// </summary>
    public abstract class Primitive
    {
        public abstract Transform Transform { get; }

        public abstract void GetMassProperties(PrimitiveProperties primitiveProperties,
            out float mass, out Vector3 centreOfMass, out Matrix inertiaTensor);

        internal abstract Primitive Clone();

        /// <summary>Makes this primitive the local one placed by a body: rotated by orientation, then moved by position.</summary>
        internal abstract void PlaceInWorld(Primitive local, Vector3 position, Matrix orientation);

        /// <summary>The axis-aligned bounds of the primitive as it stands.</summary>
        internal abstract void GetBounds(out Vector3 min, out Vector3 max);
    }

    /// <summary>
    /// An oriented box. Position is a corner: the box spans Position + (a Right + b Up + c Backward) of
    /// Orientation, for a, b, c from 0 to the side lengths.
    /// </summary>
    public class Box : Primitive
    {
        /// <summary>
        /// Corner labels: T/B top/bottom (local Y max/min), L/R left/right (local X min/max), F/B front/back
        /// (local Z max/min, XNA's near face). The values make GlasshouseEngine's JigLibCornersToXNA remap
        /// come out in the order of XNA's BoundingBox.GetCorners.
        /// </summary>
        public enum BoxPointIndex
        {
            TLF = 0,
            TLB = 1,
            BLB = 2,
            BLF = 3,
            TRB = 4,
            TRF = 5,
            BRF = 6,
            BRB = 7
        }

        private Vector3 _position;
        private Matrix _orientation;
        private Vector3 _sideLengths;

        public Box(Vector3 pos, Matrix orient, Vector3 sideLengths)
        {
            _position = pos;
            _orientation = orient;
            _sideLengths = sideLengths;
        }

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Matrix Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public Vector3 SideLengths
        {
            get { return _sideLengths; }
        }

        public override Transform Transform
        {
            get { return new Transform(_position, _orientation); }
        }

        public Vector3 GetCentre()
        {
            return _position + VectorOps.Rotate(_sideLengths * 0.5f, _orientation);
        }

        /// <summary>
        /// The eight corners in world space, indexed by BoxPointIndex.
        /// </summary>
        public void GetCornerPoints(out Vector3[] pts)
        {
            pts = new Vector3[8];
            pts[(int)BoxPointIndex.TLF] = Corner(0, 1, 1);
            pts[(int)BoxPointIndex.TLB] = Corner(0, 1, 0);
            pts[(int)BoxPointIndex.BLB] = Corner(0, 0, 0);
            pts[(int)BoxPointIndex.BLF] = Corner(0, 0, 1);
            pts[(int)BoxPointIndex.TRB] = Corner(1, 1, 0);
            pts[(int)BoxPointIndex.TRF] = Corner(1, 1, 1);
            pts[(int)BoxPointIndex.BRF] = Corner(1, 0, 1);
            pts[(int)BoxPointIndex.BRB] = Corner(1, 0, 0);
        }

        private Vector3 Corner(float x, float y, float z)
        {
            Vector3 local = new Vector3(x * _sideLengths.X, y * _sideLengths.Y, z * _sideLengths.Z);
            return _position + VectorOps.Rotate(local, _orientation);
        }

        /// <summary>
        /// Squared distance from point to the solid box (0 inside); closestPoint is set to the nearest point
        /// of the box (the point itself when inside).
        /// </summary>
        public float GetSqDistanceToPoint(ref Vector3 closestPoint, Vector3 point)
        {
            Vector3[] axes = { _orientation.Right, _orientation.Up, _orientation.Backward };
            Vector3 centre = GetCentre();
            Vector3 offset = point - centre;
            closestPoint = centre;
            float sqDistance = 0.0f;

            for (int i = 0; i < 3; i++)
            {
                float half = VectorOps.Get(_sideLengths, i) * 0.5f;
                float along = Vector3.Dot(offset, axes[i]);
                float clamped = System.Math.Max(-half, System.Math.Min(half, along));
                sqDistance += (along - clamped) * (along - clamped);
                closestPoint += axes[i] * clamped;
            }

            return sqDistance;
        }

        /// <summary>
        /// Mass as given; centre of mass the box's centre; inertia tensor of the solid box about that centre,
        /// in the axes the box's Position and Orientation are given in.
        /// </summary>
        public override void GetMassProperties(PrimitiveProperties primitiveProperties,
            out float mass, out Vector3 centreOfMass, out Matrix inertiaTensor)
        {
            mass = primitiveProperties.MassOrDensity;
            centreOfMass = GetCentre();

            Vector3 s = _sideLengths * _sideLengths;
            Vector3 principal = new Vector3(s.Y + s.Z, s.X + s.Z, s.X + s.Y) * (mass / 12.0f);
            Vector3[] axes = { _orientation.Right, _orientation.Up, _orientation.Backward };

            // Sum over the box axes a of principal(a) * (a outer a).
            inertiaTensor = new Matrix();
            inertiaTensor.M44 = 1.0f;
            for (int i = 0; i < 3; i++)
            {
                float p = VectorOps.Get(principal, i);
                Vector3 a = axes[i];
                inertiaTensor.M11 += p * a.X * a.X;
                inertiaTensor.M12 += p * a.X * a.Y;
                inertiaTensor.M13 += p * a.X * a.Z;
                inertiaTensor.M21 += p * a.Y * a.X;
                inertiaTensor.M22 += p * a.Y * a.Y;
                inertiaTensor.M23 += p * a.Y * a.Z;
                inertiaTensor.M31 += p * a.Z * a.X;
                inertiaTensor.M32 += p * a.Z * a.Y;
                inertiaTensor.M33 += p * a.Z * a.Z;
            }
        }

        internal override Primitive Clone()
        {
            return new Box(_position, _orientation, _sideLengths);
        }

        internal override void PlaceInWorld(Primitive local, Vector3 position, Matrix orientation)
        {
            Box box = (Box)local;
            _position = position + VectorOps.Rotate(box._position, orientation);
            _orientation = box._orientation * orientation;
            _sideLengths = box._sideLengths;
        }

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3[] corners;
            GetCornerPoints(out corners);
            min = max = corners[0];
            for (int i = 1; i < 8; i++)
            {
                min = VectorOps.Min(min, corners[i]);
                max = VectorOps.Max(max, corners[i]);
            }
        }
    }

    /// <summary>
    /// A line segment from Origin to Origin + Delta.
    /// </summary>
    public struct Segment
    {
        public Vector3 Origin;
        public Vector3 Delta;

        public Segment(Vector3 origin, Vector3 delta)
        {
            Origin = origin;
            Delta = delta;
        }

        public Vector3 GetPoint(float t)
        {
            return Origin + Delta * t;
        }
    }
}
