using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A light of a level.
    /// </summary>
    public class Light
    {
        public string Name { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 LightColor { get; set; }

        /// <summary>
        /// "spotLight" for a spot light; anything else is a point light.
        /// </summary>
        public string LightType { get; set; }

        /// <summary>
        /// In degrees.
        /// </summary>
        public float OuterCone { get; set; }
        public float InnerCone { get; set; }
    }
}
