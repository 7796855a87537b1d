/*
 * Gives one scene object its own copy of the material shader, so changing its parameters leaves
 * every other user of the loaded Effect alone. Each setter writes straight into the copy's
 * parameters, so the values live only in the shader. The diffuse texture alone is also kept, so
 * its file name can be read back.
 */
using GlasshouseEngine.Textures;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.SceneObject
{
    /// <summary>
    /// The look of a scene object: its own copy of the material shader, with the material's
    /// textures and values set into the shader's parameters.
    /// </summary>
    public class Material
    {
        private readonly Effect _materialEffect;
        private GlasshouseTexture _diffuseTexture;

        public Material( ContentManager content, GraphicsDevice device, Effect effect )
        {
            // The clone has its own parameter values; setting one on this material changes no
            // other material.
            _materialEffect = effect.Clone( device );
        }

        public Effect MaterialEffect
        {
            get { return _materialEffect; }
        }

        public GlasshouseTexture DiffuseTexture
        {
            set
            {
                // Kept only so DiffuseTextureNameValue can return the file name.
                _diffuseTexture = value;
                SetTexture( "DiffuseTexture", value );
            }
        }

        /// <summary>
        /// The file name of the diffuse texture, its key in the TextureManager.
        /// </summary>
        public string DiffuseTextureNameValue
        {
            // Throws a NullReferenceException if DiffuseTexture was never set.
            get { return _diffuseTexture.FileName; }
        }

        public GlasshouseTexture SpecularTexture
        {
            set { SetTexture( "SpecularTexture", value ); }
        }

        public GlasshouseTexture DecalTexture
        {
            set { SetTexture( "DecalTexture", value ); }
        }

        public GlasshouseTexture NormalTexture
        {
            set { SetTexture( "NormalTexture", value ); }
        }

        public float SpecularPower
        {
            set { _materialEffect.Parameters["SpecularPower"].SetValue( value ); }
        }

        public float SpecularIntensity
        {
            set { _materialEffect.Parameters["SpecularIntensity"].SetValue( value ); }
        }

        public float TextureUReps
        {
            set { _materialEffect.Parameters["TextureUReps"].SetValue( value ); }
        }

        public float TextureVReps
        {
            set { _materialEffect.Parameters["TextureVReps"].SetValue( value ); }
        }

        public Color Color
        {
            // The shader takes a Vector4 with components from 0 to 1, e.g. Color(255, 128, 0, 255)
            // becomes about (1, 0.502, 0, 1).
            set { _materialEffect.Parameters["MaterialColor"].SetValue( value.ToVector4() ); }
        }

        private void SetTexture( string parameterName, GlasshouseTexture texture )
        {
            // The shader gets the texture object the GlasshouseTexture wraps.
            _materialEffect.Parameters[parameterName].SetValue( texture.BaseTexture );
        }
    }
}
