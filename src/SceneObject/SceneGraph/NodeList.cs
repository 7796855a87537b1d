/*
 * Gives a list of scene graph nodes its own type name and adds no behaviour over List<Node>.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using GlasshouseEngine.Helpers;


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
