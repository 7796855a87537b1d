/*
 * Geometry helpers that link XNA bounding boxes and JigLibX boxes. They find the centre of an
 * axis-aligned box, reorder JigLibX corner points, build an oriented Box from an axis-aligned one
 * plus angles in degrees, and test a ray against an oriented box. The ray test turns the ray into
 * a fixed-length Segment and runs a slab test in the box's own axes, using static scratch fields
 * that every call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using JigLibX.Physics;
using JigLibX.Geometry;

namespace GlasshouseEngine.Helpers
{
    public class BoundingBoxHelper
    {
        /// <summary>
        /// Each call returns a fresh list holding TLF, TLB, BLF and BLB, so callers may change it
        /// without affecting anyone else.
        /// </summary>
        public static List<Box.BoxPointIndex> TopBoxIndicies
        {
            get
            {
                return new List<Box.BoxPointIndex>() { Box.BoxPointIndex.TLF, Box.BoxPointIndex.TLB, Box.BoxPointIndex.BLF, Box.BoxPointIndex.BLB };
            }
        }


        /// <summary>
        /// Each call also returns a fresh list, this one holding BRF, TRF, TRB and BRB.
        /// </summary>
        public static List<Box.BoxPointIndex> BottomBoxIndicies
        {
            get
            {
                return new List<Box.BoxPointIndex>() { Box.BoxPointIndex.BRF, Box.BoxPointIndex.TRF, Box.BoxPointIndex.TRB, Box.BoxPointIndex.BRB };
            }
        }


        /// <summary>
        /// Scratch values for SegmentIntersect: p is the box centre relative to the segment origin
        /// and h is the half side lengths. Being static, they are shared by all callers and
        /// rewritten by each call before use.
        /// </summary>
        static Vector3 p;
        static Vector3 h;
        static Vector3[] matrixVec = new Vector3[3];
        static float[] vectorFloat = new float[3];



        public static Vector3 GetCenter(BoundingBox box)
        {
            // Midpoint of Min and Max: Min (0,0,0) and Max (4,2,6) give (2,1,3).
            return box.Min + (box.Max - box.Min) / 2;
        }

        /// <summary>
        /// Converts the jiglib box corners to the XNA corner order
        /// </summary>
        public static Vector3[] JigLibCornersToXNA(Vector3[] corners)
        {
            // The input must be indexable by every BoxPointIndex value. TLF and BLF keep their
            // slots, and on each layer the other three rotate: TLB takes TRF, TRF takes TRB and
            // TRB takes TLB, with the bottom layer following the same pattern.
            Vector3[] newCorners = new Vector3[8];
            newCorners[(int)Box.BoxPointIndex.TLF] = corners[(int)Box.BoxPointIndex.TLF];
            newCorners[(int)Box.BoxPointIndex.TLB] = corners[(int)Box.BoxPointIndex.TRF];
            newCorners[(int)Box.BoxPointIndex.TRF] = corners[(int)Box.BoxPointIndex.TRB];
            newCorners[(int)Box.BoxPointIndex.TRB] = corners[(int)Box.BoxPointIndex.TLB];
            newCorners[(int)Box.BoxPointIndex.BLF] = corners[(int)Box.BoxPointIndex.BLF];
            newCorners[(int)Box.BoxPointIndex.BLB] = corners[(int)Box.BoxPointIndex.BRF];
            newCorners[(int)Box.BoxPointIndex.BRF] = corners[(int)Box.BoxPointIndex.BRB];
            newCorners[(int)Box.BoxPointIndex.BRB] = corners[(int)Box.BoxPointIndex.BLB];

            return newCorners;
        }

        public static Vector3[] JigLibBoxToXNACorners(Box box)
        {
            Vector3[] corners;
            box.GetCornerPoints(out corners);
            return JigLibCornersToXNA(corners);
        }
        
        /// <summary>
        /// Setting the orientation moves the centre that GetCentre reports, so the position is
        /// shifted back by that amount and the result keeps the input's centre. If the centre moved
        /// by (1,0,-1), the position moves by (-1,0,1).
        /// </summary>
        public static Box CreateNonAABB(BoundingBox box, Vector3 rotation)
        {
            // the dimensions of all axes
            Vector3 sideLengths = new Vector3(box.Max.X-box.Min.X, box.Max.Y-box.Min.Y, box.Max.Z-box.Min.Z);
            // new, adjusted min vertex push to load.
            Vector3 min = new Vector3(box.Min.X, box.Min.Y, box.Min.Z); 
            
            Box jigLibBox = new Box(min, Matrix.Identity, sideLengths);

            // get the center of the box WITHOUT rotation
            Vector3 centerBeforeRotation = jigLibBox.GetCentre();

            // set the rotation
            Matrix rotationMatrix = Matrix.Identity;
            // Angles are in degrees. With XNA row vectors this product applies X first, then Y,
            // then Z.
            rotationMatrix *= Matrix.CreateRotationX(MathHelper.ToRadians(rotation.X));
            rotationMatrix *= Matrix.CreateRotationY(MathHelper.ToRadians(rotation.Y));
            rotationMatrix *= Matrix.CreateRotationZ(MathHelper.ToRadians(rotation.Z));
            jigLibBox.Orientation = rotationMatrix;

            // get center WITH rotation. The Min you see after LoadFromSource has been applied is the position of the first point of the box, in the unrotated plane.
            // That's why we need this hackish adjustment code. Jiglib does stuff differently.
            // A better fix but not really "easy" would involve applying the correct offset calcuations after rotation.
            Vector3 centerAfterRotation = jigLibBox.GetCentre();

            min += (centerBeforeRotation - centerAfterRotation);
            
            jigLibBox.Position = min;

            return jigLibBox;
        }

        public static float? BoxIntersectsRay(Box box, Ray ray)
        {
            Vector3 normalOut;
            return BoxIntersectsRay(box, ray, out normalOut);
        }

        public static float? BoxIntersectsRay(Box box, Ray ray, out Vector3 normalOut)
        {
            Vector3 vec = ray.Position;
            // The delta is the direction times 5000, so the segment's length depends on the
            // direction's length. Fractions from the test are measured along this delta.
            Segment seg = new Segment(vec, ray.Direction * 5000.0f);
            Vector3 pointOut;
            float fracOut;
            bool retVal = SegmentIntersect(box, out fracOut, out pointOut, out normalOut, seg);

            // The result is the world distance from the ray origin to the hit point, not the
            // segment fraction. A miss returns null.
            if (retVal) // we have an intersect
            {
                    // distance will be distance between the two vectors (ray pos and intersect point)
                    return (pointOut - vec).Length();
            }

            return null;
        }

        /// <summary>
        /// Slab test in the box's local frame. For each axis, e projects the centre offset and f
        /// projects the delta; (e ± half extent) / f give the fractions where the segment crosses
        /// the two faces. Example: a box centred at the origin with sides of 2, origin (-5,0,0) and
        /// delta (10,0,0). X gives 0.4 and 0.6, while Y and Z are parallel and pass, so the hit is
        /// at fraction 0.4, point (-1,0,0), normal (-1,0,0).
        /// </summary>
        private static bool SegmentIntersect(Box box, out float fracOut, out Vector3 posOut,
            out Vector3 normalOut, Segment seg)
        {
            fracOut = float.MaxValue;
            posOut = normalOut = Vector3.Zero;

            float tfirst = float.MinValue;
            float tlast = float.MaxValue;

            p = box.GetCentre() - seg.Origin;
            h.X = box.SideLengths.X * 0.5f;
            h.Y = box.SideLengths.Y * 0.5f;
            h.Z = box.SideLengths.Z * 0.5f;

            int IMin = 0, IMax = 0;
            matrixVec[0] = box.Transform.Orientation.Right;
            matrixVec[1] = box.Transform.Orientation.Up;
            matrixVec[2] = box.Transform.Orientation.Backward;
            vectorFloat[0] = h.X;
            vectorFloat[1] = h.Y;
            vectorFloat[2] = h.Z;

            for (int i = 0; i < 3; ++i)
            {
                float e = Vector3.Dot(matrixVec[i], p);
                float f = Vector3.Dot(matrixVec[i], seg.Delta);

                // A near-zero f means the segment is parallel to this pair of faces. It can then
                // hit only if the origin already lies between them, which the else branch checks.
                if (Math.Abs(f) > 0.000001f)
                {
                    float t1 = (e + vectorFloat[i]) / f;
                    float t2 = (e - vectorFloat[i]) / f;

                    if (t1 > t2)
                    {
                        float temp = t1;
                        t1 = t2;
                        t2 = temp;
                    }

                    if (t1 > tfirst)
                    {
                        tfirst = t1;
                        IMin = i;
                    }

                    if (t2 < tlast)
                    {
                        tlast = t2;
                        IMax = i;
                    }

                    // An entry after the exit means the slabs do not overlap, and an exit below
                    // zero means the box is wholly behind the origin.
                    if (tfirst > tlast)
                        return false;

                    if (tlast < 0.0f)
                        return false;
                }
                else if ((-e - vectorFloat[i] > 0.0f) || (-e + vectorFloat[i] < 0.0f))
                    return false;
            }

            int hitAxis;
            // A positive entry marks the first face hit. Otherwise the origin is inside the box
            // and the exit face is used. If every axis was parallel, tfirst stays float.MinValue
            // and the float.MaxValue exit clamps to 1.
            if (tfirst > 0.0f)
            {
                hitAxis = IMin;
                fracOut = tfirst;
            }
            else
            {
                hitAxis = IMax;
                fracOut = tlast;
            }

            fracOut = MathHelper.Clamp(fracOut, 0.0f, 1.0f);
            posOut = seg.GetPoint(fracOut);

            // The normal is the hit axis, flipped to face against the segment direction.
            if (Vector3.Dot(matrixVec[hitAxis], seg.Delta) > 0.0f)
                normalOut = -matrixVec[hitAxis];
            else
                normalOut = matrixVec[hitAxis];

            return true;
        }
    }
}
