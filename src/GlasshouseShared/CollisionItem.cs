using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A box that stops the player, kills them, or marks a checkpoint.
    /// </summary>
    public class CollisionItem
    {
        public Vector3 Min { get; set; }
        public Vector3 Max { get; set; }

        /// <summary>
        /// In degrees.
        /// </summary>
        public Vector3 Rotation { get; set; }

        /// <summary>
        /// The checkpoint number, 0 when the box is no checkpoint.
        /// </summary>
        public int Checkpoint { get; set; }
        public bool DeathGeometry { get; set; }
    }
}
