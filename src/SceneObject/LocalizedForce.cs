/*
 * Each Update applies force to movable, physics-enabled scene objects that lie inside a sphere
 * around Position, passing the centre, radius, strength and mask to each object's ApplyForce.
 * Objects it affects are tracked. Once a tracked object has nearly stopped, it is marked attached,
 * and no more force is applied to it. It is released and untracked only after it drifts beyond
 * twice the radius.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Managers;
using JigLibX.Math;

namespace GlasshouseEngine.SceneObject
{
    public class LocalizedForce : IGlasshouseUpdateable
    {
        public Vector3 Position { get; set; }
        public float Radius { get; set; }
        public float Strength { get; private set; }

        private readonly Vector3 _forceMask = Vector3.One;

        private readonly BoundingSphere _boundingSphere;
        /// <summary>
        /// Cached at construction so the per-object range test compares squared lengths without
        /// taking a square root.
        /// </summary>
        private readonly float _squareRadius;
        private readonly List<GlasshouseSceneObject> _activeObjects;
        private readonly List<GlasshouseSceneObject> _removeObjects;

        public LocalizedForce(Vector3 position, float radius, float strength)
        {
            Position = position;
            Radius = radius;
            Strength = strength;

            _squareRadius = Radius * Radius;
            _boundingSphere = new BoundingSphere(position, radius);
            _activeObjects = new List<GlasshouseSceneObject>();
            _removeObjects = new List<GlasshouseSceneObject>();
        }

        public void Update(GameTime gameTime)
        {
            float squareDist;
            float posDeltaLenSqr;
            float dist;
            foreach (GlasshouseSceneObject sceneObject in SceneGraphManager.SceneObjects)
            {
                if (!sceneObject.Immovable && sceneObject.Body.IsBodyEnabled)
                {
                    Vector3 dirToForceCentre = sceneObject.Position - Position;

                    squareDist = dirToForceCentre.LengthSquared();
                    if (!sceneObject.AttachedToReciever)
                    {
                        // Both sides are squared, so with Radius 5 an object counts when its
                        // squared distance lies between 1.2 and 25, roughly 1.1 to 5 units from
                        // the centre.
                        if (sceneObject.CullingSphere.Intersects(_boundingSphere) && squareDist < _squareRadius && squareDist > 1.2f)
                        {
                            // Keep track of the objects under the influence of this force
                            if (!_activeObjects.Contains(sceneObject))
                                _activeObjects.Add(sceneObject);

                            sceneObject.ApplyForce(Position, Radius, Strength, _forceMask);
                        }
                    }
                }
            }

            foreach (GlasshouseSceneObject sceneObject in _activeObjects)
            {
                // If we've reached a stopping velocity...
                posDeltaLenSqr = sceneObject.PositionDelta.LengthSquared();
                // A squared length of 0.000001 means the object's PositionDelta is at most 0.001
                // units long.
                if (posDeltaLenSqr <= 0.000001f)
                {
                    // Attach the SceneObject to the force
                    sceneObject.AttachedToReciever = true;
                }

                // Check to see if this SceneObject should no longer be influenced
                dist = (sceneObject.Position - Position).Length();
                // With Radius 5, an attached object is released once it is more than 10 units from
                // Position.
                if (sceneObject.AttachedToReciever && dist > this.Radius * 2.0f)
                {
                    sceneObject.AttachedToReciever = false;
                    _removeObjects.Add(sceneObject);
                }
            }

            // Removal happens in this second loop because _activeObjects cannot be changed while
            // the loop above enumerates it.
            foreach (GlasshouseSceneObject sceneObject in _removeObjects)
            {
                _activeObjects.Remove(sceneObject);
            }
            _removeObjects.Clear();
        }
    }
}
