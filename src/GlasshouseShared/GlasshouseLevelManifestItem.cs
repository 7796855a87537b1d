using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    public class GlasshouseLevelManifestItem
    {
        /// <summary>
        /// The level file, under Content/Levels.
        /// </summary>
        public string Path { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The player's view at the start, in degrees.
        /// </summary>
        public Vector3 Orientation { get; set; }
    }
}
