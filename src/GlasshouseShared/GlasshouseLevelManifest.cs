using System.Collections.Generic;

namespace GlasshouseShared
{
    /// <summary>
    /// The levels of the game, in the order they are played.
    /// </summary>
    public class GlasshouseLevelManifest
    {
        public List<GlasshouseLevelManifestItem> Items { get; set; }

        public GlasshouseLevelManifest()
        {
            Items = new List<GlasshouseLevelManifestItem>();
        }

        public GlasshouseLevelManifestItem this[int index]
        {
            get { return Items[index]; }
        }

        /// <summary>
        /// Finds a level by its path, the name under which it is loaded and saved.
        /// </summary>
        public GlasshouseLevelManifestItem GetLevelWithName(string path)
        {
            return Items.Find(item => item.Path == path);
        }
    }
}
