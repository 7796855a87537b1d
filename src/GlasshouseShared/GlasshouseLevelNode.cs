/*
 * Holds the data of one level: placed models, collision boxes, materials, textures, scripted
 * events, per-model bounding overrides, tooltips and lights, with start and end boxes. The
 * constructor gives every list an empty instance, so code reading a new node can walk each list
 * without a null check.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// The data of one level.
    /// </summary>
    public class GlasshouseLevelNode
    {
        public List<LevelItem> LevelItems { get; set; }
        public List<CollisionItem> CollisionItems { get; set; }
        public List<MaterialItem> Materials { get; set; }
        public List<TextureItem> Textures { get; set; }
        public List<ScriptingItem> ScriptingItems { get; set; }
        public List<ModelBoundingItem> ModelBoundingItems { get; set; }
        public List<ToolTip> ToolTips { get; set; }
        public List<Light> Lights { get; set; }
        /// <summary>
        /// A struct, so it stays a zero-sized box at the origin until it is set.
        /// </summary>
        public BoundingBox StartBoundingBox { get; set; }
        public BoundingBox EndBoundingBox { get; set; }

        public GlasshouseLevelNode()
        {
            LevelItems = new List<LevelItem>();
            CollisionItems = new List<CollisionItem>();
            Materials = new List<MaterialItem>();
            Textures = new List<TextureItem>();
            ScriptingItems = new List<ScriptingItem>();
            ModelBoundingItems = new List<ModelBoundingItem>();
            ToolTips = new List<ToolTip>();
            Lights = new List<Light>();
        }
    }
}
