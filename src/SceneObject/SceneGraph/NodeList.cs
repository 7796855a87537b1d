/*
 * Gives a list of scene graph nodes its own type name and adds no behaviour over List<Node>.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using GlasshouseEngine.SceneObject.Lights;
using GlasshouseEngine.Helpers;
using GlasshouseEngine.SceneObject.Renderables;


namespace GlasshouseEngine.SceneObject.SceneGraph
{
    public class NodeList : List<Node>
    {
        public NodeList()
            : base()
        {

        }
    }
}
