using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A model placed in a level.
    /// </summary>
    public class LevelItem
    {
        public string Name { get; set; }

        /// <summary>
        /// The model, as "Content/Models/...".
        /// </summary>
        public string ModelName { get; set; }
        public string Material { get; set; }
        public Vector3 Position { get; set; }

        /// <summary>
        /// In degrees.
        /// </summary>
        public Vector3 Rotation { get; set; }
        public int Magnetism { get; set; }
        public string ShaderToUse { get; set; }
        public bool IsShadowCasting { get; set; }
        public bool PhysicsDisabled { get; set; }
        public bool Immovable { get; set; }
        public float Mass { get; set; }
    }
}
