/*
 * Holds one material's level data. The constructor gives an empty diffuse list and "" for the
 * other texture names, so a material that names no texture reads as having none rather than null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GlasshouseShared
{
    /// <summary>
    /// A material of a level. Texture names are under Content/Textures; "" means none.
    /// </summary>
    public class MaterialItem
    {
        public string Name { get; set; }
        /// <summary>
        /// A list, so a material can name several diffuse textures or none.
        /// </summary>
        public List<string> diffuseTextures { get; set; }
        public string SpecularTexture { get; set; }
        public string DecalTexture { get; set; }
        public string NormalMap { get; set; }
        public float SpecularPower { get; set; }
        public float SpecularIntensity { get; set; }
        public float TextureRepsU { get; set; }
        public float TextureRepsV { get; set; }
        public Vector3 Color { get; set; }

        public MaterialItem()
        {
            diffuseTextures = new List<string>();
            SpecularTexture = "";
            DecalTexture = "";
            NormalMap = "";
        }
    }
}
