// Stand-in for JigLibX: collision skins, their callback, contacts, collision systems and material properties (plain).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using JigLibX.Physics;
using JigLibX.Utils;

namespace JigLibX.Collision
{
    /// <summary>
    /// Called when skin0 touches skin1; returning false drops that contact.
    /// </summary>
    public delegate bool CollisionCallbackFn(CollisionSkin skin0, CollisionSkin skin1);

    /// <summary>
    /// Surface properties of a primitive. Kept, not used: the stand-in has no bounce or friction.
    /// </summary>
    public struct MaterialProperties
    {
        internal float Elasticity;
        internal float StaticRoughness;
        internal float DynamicRoughness;

        public MaterialProperties(float elasticity, float staticRoughness, float dynamicRoughness)
        {
            Elasticity = elasticity;
            StaticRoughness = staticRoughness;
            DynamicRoughness = dynamicRoughness;
        }
    }

    /// <summary>
    /// A contact between two skins found in the last physics step.
    /// </summary>
    public class CollisionInfo
    {
        private readonly CollisionSkin _skin0;
        private readonly CollisionSkin _skin1;

        internal CollisionInfo(CollisionSkin skin0, CollisionSkin skin1)
        {
            _skin0 = skin0;
            _skin1 = skin1;
        }

        public CollisionSkin Skin0
        {
            get { return _skin0; }
        }

        public CollisionSkin Skin1
        {
            get { return _skin1; }
        }
    }

    /// <summary>
    /// The physics system's collision system. The stand-in's PhysicsSystem finds contacts itself.
    /// </summary>
    public abstract class CollisionSystem
    {
    }

    public class CollisionSystemSAP : CollisionSystem
    {
    }

    /// <summary>
    /// The collision shape of a body: primitives given relative to the body.
    /// </summary>
    public class CollisionSkin
    {
        private readonly Body _owner;
        private readonly List<Primitive> _localPrimitives = new List<Primitive>();
        private readonly List<Primitive> _worldPrimitives = new List<Primitive>();
        private readonly List<MaterialProperties> _materials = new List<MaterialProperties>();
        private readonly List<CollisionInfo> _collisions = new List<CollisionInfo>();

        public event CollisionCallbackFn callbackFn;

        public CollisionSkin(Body owner)
        {
            _owner = owner;
        }

        public int NumPrimitives
        {
            get { return _localPrimitives.Count; }
        }

        /// <summary>The contacts of the last physics step.</summary>
        public List<CollisionInfo> Collisions
        {
            get { return _collisions; }
        }

        /// <summary>Stores a copy of prim (relative to the body) and returns its index.</summary>
        public int AddPrimitive(Primitive prim, int matID, MaterialProperties matProps)
        {
            _localPrimitives.Add(prim.Clone());
            _worldPrimitives.Add(prim.Clone());
            _materials.Add(matProps);
            return _localPrimitives.Count - 1;
        }

        public Primitive GetPrimitiveLocal(int prim)
        {
            return _localPrimitives[prim];
        }

        /// <summary>The primitive placed where the body is now; the same instance on every call.</summary>
        public Primitive GetPrimitiveNewWorld(int prim)
        {
            Vector3 position = _owner != null ? _owner.Position : Vector3.Zero;
            Matrix orientation = _owner != null ? _owner.Orientation : Matrix.Identity;
            _worldPrimitives[prim].PlaceInWorld(_localPrimitives[prim], position, orientation);
            return _worldPrimitives[prim];
        }

        public void SetMaterialProperties(int prim, MaterialProperties matProps)
        {
            _materials[prim] = matProps;
        }

        public void RemoveAllPrimitives()
        {
            _localPrimitives.Clear();
            _worldPrimitives.Clear();
            _materials.Clear();
        }

        /// <summary>The world axis-aligned bounds of all primitives; false when there are none.</summary>
        internal bool GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.Zero;
            for (int i = 0; i < NumPrimitives; i++)
            {
                Vector3 primMin, primMax;
                GetPrimitiveNewWorld(i).GetBounds(out primMin, out primMax);
                min = i == 0 ? primMin : VectorOps.Min(min, primMin);
                max = i == 0 ? primMax : VectorOps.Max(max, primMax);
            }
            return NumPrimitives > 0;
        }

        /// <summary>Runs every callback with (this, other); the contact stands unless one returns false.</summary>
        internal bool AcceptsCollisionWith(CollisionSkin other)
        {
            bool accepted = true;
            if (callbackFn != null)
            {
                foreach (CollisionCallbackFn fn in callbackFn.GetInvocationList())
                {
                    if (!fn(this, other))
                        accepted = false;
                }
            }
            return accepted;
        }
    }
}
