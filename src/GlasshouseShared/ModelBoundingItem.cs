using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A collision box that replaces the default one of every object of a model.
    /// </summary>
    public class ModelBoundingItem
    {
        /// <summary>
        /// The model, under Content/Models.
        /// </summary>
        public string Target { get; set; }
        public Vector3 Min { get; set; }
        public Vector3 Max { get; set; }

        /// <summary>
        /// In degrees.
        /// </summary>
        public Vector3 Rotation { get; set; }
    }
}
