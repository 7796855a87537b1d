using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A message shown once when the player enters its box. A "!" in it marks a credit.
    /// </summary>
    public class ToolTip
    {
        public string Message { get; set; }
        public Vector3 Min { get; set; }
        public Vector3 Max { get; set; }

        [XmlIgnore]
        public BoundingBox BoundingBox { get; set; }

        [XmlIgnore]
        public bool Viewed { get; set; }
    }
}
