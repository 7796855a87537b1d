/*
 * Wraps one JigLibX box in an immovable, enabled physics body so static geometry can take part in
 * collisions through ICollidable. The constructor links the body and skin in both directions, adds
 * the box with fixed material values, and exposes that same box as the only entry in
 * CollisionBoxes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Interfaces;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace GlasshouseEngine.SceneObject
{
    public class CollisionGeometry : ICollidable
    {
        readonly Box _box;
        readonly Body _body;
        readonly CollisionSkin _skin;
        readonly List<Box> _collisionBox;

        public Body Body
        {
            get
            {
                return _body;
            }
        }

        public CollisionSkin Skin
        {
            get
            {
                return _skin;
            }
        }

        public Box Box
        {
            get
            {
                return _box;
            }
        }

        public List<Box> CollisionBoxes
        {
            get
            {
                return _collisionBox;
            }
        }

        public CollisionGeometry(Box box)
        {
            _box = box;

            _body = new Body();
            // The skin is built around the body, and the body is pointed back at the skin;
            // collision needs both links.
            _skin = new CollisionSkin(Body);
            Body.CollisionSkin = Skin;
            // Every instance uses the same hard-coded material values.
            _skin.AddPrimitive(box, 1, new MaterialProperties(0.8f, 0.8f, 0.7f));

            // Marked immovable before EnableBody, so the physics simulation does not move it.
            Body.Immovable = true;

            Body.EnableBody();

            // The list always holds just the one box passed to the constructor.
            _collisionBox = new List<Box>();
            _collisionBox.Add(_box);
        }

    }
}
