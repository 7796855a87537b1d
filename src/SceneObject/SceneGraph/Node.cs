/*
 * Makes a scene graph node that owns child nodes and hands each call on to them, depth first, in
 * the order they were added. A plain Node does nothing itself; subclasses override the virtual
 * methods to act. An override that does not call the base method stops that call from reaching the
 * node's children.
 */
using GlasshouseEngine.Core;
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.SceneObject.SceneGraph
{
    /// <summary>
    /// A node of the scene graph. It holds its child nodes and hands each call on to them.
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Children are visited in the order AddNode added them.
        /// </summary>
        private readonly NodeList _nodes = new NodeList();

        public void AddNode( Node newNode )
        {
            _nodes.Add( newNode );
        }

        /// <summary>
        /// Not virtual, so a subclass cannot override it; a subclass method of the same name is not
        /// reached through this loop.
        /// </summary>
        public void HandleInput( GameTime gameTime, InputManager input )
        {
            foreach ( Node node in _nodes )
                node.HandleInput( gameTime, input );
        }

        public virtual void ApplyGunForce( Vector3 gunPosition, float direction )
        {
            foreach ( Node node in _nodes )
                node.ApplyGunForce( gunPosition, direction );
        }

        public virtual void Update( GameTime gameTime )
        {
            foreach ( Node node in _nodes )
                node.Update( gameTime );
        }

        public virtual void LoadContent()
        {
            foreach ( Node node in _nodes )
                node.LoadContent();
        }

        public virtual void UnloadContent()
        {
            foreach ( Node node in _nodes )
                node.UnloadContent();
        }

        /// <summary>
        /// The technique and render phase go unchanged to every descendant, so one walk of the tree
        /// draws one phase.
        /// </summary>
        public virtual void Draw( GameTime gameTime, GlasshouseRenderingEngine.CurrentRenderTechnique technique, int renderPhase )
        {
            foreach ( Node node in _nodes )
                node.Draw( gameTime, technique, renderPhase );
        }
    }
}
