// Stand-in for JigLibX: Body and PhysicsSystem (plain: gravity, velocity, and boxes pushed apart; no rotation, friction or freezing).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Utils;

namespace JigLibX.Physics
{
    /// <summary>
    /// A body: position, orientation and velocity, with a collision skin. Enabled bodies are moved by the
    /// physics system they joined.
    /// </summary>
    public class Body
    {
        private PhysicsSystem _system;

        public Body()
        {
            Orientation = Matrix.Identity;
            Mass = 1.0f;
        }

        public Vector3 Position { get; set; }
        public Matrix Orientation { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 AngularVelocity { get; set; }
        public bool Immovable { get; set; }
        public bool AllowFreezing { get; set; }
        public float Mass { get; set; }
        public CollisionSkin CollisionSkin { get; set; }

        public bool IsBodyEnabled
        {
            get { return _system != null; }
        }

        /// <summary>The mass used in the sums: 1 when none was given.</summary>
        internal float SafeMass
        {
            get { return Mass > 0.0f ? Mass : 1.0f; }
        }

        /// <summary>Joins the current physics system; does nothing when there is none.</summary>
        public void EnableBody()
        {
            PhysicsSystem current = PhysicsSystem.CurrentPhysicsSystem;
            if (current == null || current == _system)
                return;

            DisableBody();
            _system = current;
            _system.AddBody(this);
        }

        public void DisableBody()
        {
            if (_system == null)
                return;

            _system.RemoveBody(this);
            _system = null;
        }

        /// <summary>Puts the body there and stops it.</summary>
        public void MoveTo(Vector3 pos, Matrix orientation)
        {
            Position = pos;
            Orientation = orientation;
            Velocity = Vector3.Zero;
            AngularVelocity = Vector3.Zero;
        }

        /// <summary>Changes the velocity by impulse / Mass. An immovable body does not take impulses.</summary>
        public void ApplyWorldImpulse(Vector3 impulse)
        {
            if (!Immovable)
                Velocity += impulse / SafeMass;
        }

        /// <summary>As ApplyWorldImpulse, with the impulse given in the body's own axes.</summary>
        public void ApplyBodyImpulse(Vector3 impulse)
        {
            ApplyWorldImpulse(VectorOps.Rotate(impulse, Orientation));
        }

        public void SetActive()
        {
        }

        public void ClearForces()
        {
        }

        public void ClearVelChanged()
        {
        }
    }

    /// <summary>
    /// The world the enabled bodies live in. The last one made is the current one.
    /// </summary>
    public class PhysicsSystem
    {
        public enum Solver
        {
            Normal
        }

        // A body moves at most this far in one sub-step (so fast boxes do not pass through walls).
        private const float MaxStepDistance = 0.25f;
        private const int MaxSubSteps = 10;
        // Passes over the contacts per sub-step (so stacks settle).
        private const int PushPasses = 4;
        // Overlaps up to this are treated as touching.
        private const float Tolerance = 0.0001f;
        // A vertical overlap up to this (and under half the thinner box's height) is resolved vertically first,
        // so that boxes resting on a floor slide over the seams between floor boxes instead of catching on them.
        private const float FloorSlop = 0.1f;

        private static PhysicsSystem _current;
        private readonly List<Body> _bodies = new List<Body>();

        public PhysicsSystem()
        {
            Gravity = new Vector3(0.0f, -9.81f, 0.0f);
            _current = this;
        }

        public static PhysicsSystem CurrentPhysicsSystem
        {
            get { return _current; }
        }

        public bool EnableFreezing { get; set; }
        public CollisionSystem CollisionSystem { get; set; }
        public Solver SolverType { get; set; }
        public Vector3 Gravity { get; set; }

        internal void AddBody(Body body)
        {
            _bodies.Add(body);
        }

        internal void RemoveBody(Body body)
        {
            _bodies.Remove(body);
        }

        /// <summary>
        /// Moves every movable body by gravity and its velocity, then pushes overlapping boxes apart.
        /// </summary>
        public void Integrate(float dt)
        {
            Body[] bodies = _bodies.ToArray();
            int n = bodies.Length;

            float fastest = 0.0f;
            foreach (Body body in bodies)
            {
                if (body.CollisionSkin != null)
                    body.CollisionSkin.Collisions.Clear();
                if (!body.Immovable)
                    fastest = System.Math.Max(fastest, (body.Velocity + Gravity * dt).Length());
            }

            int steps = System.Math.Min(MaxSubSteps, System.Math.Max(1, (int)System.Math.Ceiling(fastest * dt / MaxStepDistance)));
            float h = dt / steps;

            Vector3[] min = new Vector3[n];
            Vector3[] max = new Vector3[n];
            bool[] solid = new bool[n];
            Dictionary<int, bool> verdicts = new Dictionary<int, bool>();

            for (int step = 0; step < steps; step++)
            {
                for (int i = 0; i < n; i++)
                {
                    Body body = bodies[i];
                    if (!body.Immovable)
                    {
                        body.Velocity += Gravity * h;
                        body.Position += body.Velocity * h;
                    }
                    solid[i] = body.CollisionSkin != null && body.CollisionSkin.GetWorldBounds(out min[i], out max[i]);
                }

                for (int pass = 0; pass < PushPasses; pass++)
                {
                    bool pushed = false;
                    for (int i = 0; i < n; i++)
                    {
                        for (int j = i + 1; j < n; j++)
                        {
                            if (solid[i] && solid[j] && !(bodies[i].Immovable && bodies[j].Immovable)
                                && Resolve(bodies, i, j, min, max, verdicts))
                                pushed = true;
                        }
                    }
                    if (!pushed)
                        break;
                }
            }
        }

        /// <summary>
        /// If the bounds of bodies i and j overlap, asks their skins' callbacks (once per Integrate), records
        /// the contact, and pushes them apart along the axis of least overlap, stopping their approach on it.
        /// </summary>
        private static bool Resolve(Body[] bodies, int i, int j, Vector3[] min, Vector3[] max, Dictionary<int, bool> verdicts)
        {
            Body a = bodies[i];
            Body b = bodies[j];

            Vector3 overlap = VectorOps.Min(max[i], max[j]) - VectorOps.Max(min[i], min[j]);
            if (overlap.X <= Tolerance || overlap.Y <= Tolerance || overlap.Z <= Tolerance)
                return false;

            float thinner = System.Math.Min(max[i].Y - min[i].Y, max[j].Y - min[j].Y);
            int axis = overlap.X < overlap.Z ? 0 : 2;
            if ((overlap.Y <= FloorSlop && overlap.Y < thinner * 0.5f) || overlap.Y < VectorOps.Get(overlap, axis))
                axis = 1;
            float depth = VectorOps.Get(overlap, axis);

            bool accepted;
            int key = i * bodies.Length + j;
            if (!verdicts.TryGetValue(key, out accepted))
            {
                CollisionSkin skinA = a.CollisionSkin;
                CollisionSkin skinB = b.CollisionSkin;
                accepted = skinA.AcceptsCollisionWith(skinB) & skinB.AcceptsCollisionWith(skinA);
                verdicts.Add(key, accepted);
                if (accepted)
                {
                    CollisionInfo info = new CollisionInfo(skinA, skinB);
                    skinA.Collisions.Add(info);
                    skinB.Collisions.Add(info);
                }
            }
            if (!accepted)
                return false;

            // normal points from b to a along the axis; a movable pair shares the push by mass.
            float sign = VectorOps.Get(min[i] + max[i], axis) >= VectorOps.Get(min[j] + max[j], axis) ? 1.0f : -1.0f;
            Vector3 normal = VectorOps.Set(Vector3.Zero, axis, sign);
            float shareA = a.Immovable ? 0.0f : (b.Immovable ? 1.0f : b.SafeMass / (a.SafeMass + b.SafeMass));
            Push(a, i, normal * (depth * shareA), min, max);
            Push(b, j, normal * (-depth * (1.0f - shareA)), min, max);

            // Stop the approach: against an immovable body the velocity on the axis becomes 0, between two
            // movable ones both take their common (momentum-keeping) velocity.
            float va = VectorOps.Get(a.Velocity, axis) * sign;
            float vb = VectorOps.Get(b.Velocity, axis) * sign;
            if (va < vb)
            {
                float common = (a.Immovable || b.Immovable) ? 0.0f
                    : (a.SafeMass * va + b.SafeMass * vb) / (a.SafeMass + b.SafeMass);
                if (!a.Immovable)
                    a.Velocity = VectorOps.Set(a.Velocity, axis, common * sign);
                if (!b.Immovable)
                    b.Velocity = VectorOps.Set(b.Velocity, axis, common * sign);
            }
            return true;
        }

        private static void Push(Body body, int index, Vector3 offset, Vector3[] min, Vector3[] max)
        {
            if (body.Immovable)
                return;

            body.Position += offset;
            min[index] += offset;
            max[index] += offset;
        }
    }
}
