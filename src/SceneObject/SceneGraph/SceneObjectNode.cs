using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Core;
using GlasshouseEngine.SceneObject;
using JigLibX.Geometry;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.SceneObject.SceneGraph
{
    /// <summary>
    /// Represents a scene object node.
    /// </summary>
    public class SceneObjectNode : Node
    {
        /// <summary>
        /// The scene object associated with this instance.
        /// </summary>
        private GlasshouseSceneObject _sceneObject;

        /// <summary>
        /// Gets or sets the scene object associated wtih this instance.
        /// </summary>
        public GlasshouseSceneObject SceneObject
        {
            get { return _sceneObject; }
            set { _sceneObject = value; }
        }

        /// <summary>
        /// Creates a scene object node.
        /// </summary>
        /// <param name="newObject">The scene object in which to create this node.</param>
        public SceneObjectNode( GlasshouseSceneObject newObject )
        {
            _sceneObject = newObject;
        }

        /// <summary>
        /// Updates the node.
        /// </summary>
        /// <param name="gameTime">The game time of the node.</param>
        public override void Update( GameTime gameTime )
        {
            if ( SceneObject != null )
                SceneObject.Update( gameTime );
        }

        /// <summary>
        /// Unloads the content associated with this node.
        /// </summary>
        public override void UnloadContent()
        {
            if ( SceneObject is IGlasshouseLoadable )
                (SceneObject as IGlasshouseLoadable).UnloadContent();
        }

        /// <summary>
        /// Loads the content associated with this scene object node.
        /// </summary>
        public override void LoadContent()
        {
            if ( SceneObject is IGlasshouseLoadable )
                (SceneObject as IGlasshouseLoadable).LoadContent();
        }

        /// <summary>
        /// Applies the gun force to this scene object node.
        /// </summary>
        /// <param name="gunPosition">The position of the gun.</param>
        /// <param name="direction">The direction of the force.</param>
        public override void ApplyGunForce( Vector3 gunPosition, float direction )
        {
            if ( SceneObject.Magnetism > 0 )
                SceneObject.ApplyGunForce( gunPosition, direction );
        }

        /// <summary>
        /// Draws this node.
        /// </summary>
        /// <param name="gameTime">The game time with which to render this node.</param>
        /// <param name="technique">Which rendering technique to apply.</param>
        /// <param name="renderPhase">Which render phase to use in rendering.</param>
        public override void Draw( GameTime gameTime, GlasshouseRenderingEngine.CurrentRenderTechnique technique, int renderPhase )
        {
            SceneObject.Draw( gameTime, technique, renderPhase );
        }
    }
}
