/*
 * Builds and keeps a static, name-keyed registry of rendering materials, and feeds scene light
 * data into their shader effects each frame. Initialize loads the shared shader effect and then
 * creates five built-in materials; each is assigned to a public static field and registered by
 * name through AddMaterial. Other code reads materials with GetMaterial, which falls back to the
 * default material for a null or unknown name. Update walks every registered material and copies
 * each light from LightManager into consecutive elements of that material effect's lights array.
 * Clear discards every registration and rebuilds the built-in set from the effect that is already
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Settings;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Helpers;
using GlasshouseEngine.Textures;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.Lights;
using Microsoft.Xna.Framework.Content;

namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// Represents a manager for all materials in a <see cref="GlasshouseApplication"/> instance.
    /// </summary>
    public class MaterialManager : GameComponent
    {
        #region Fields

        /// <summary>
        /// List of all materials.
        /// </summary>
        private static Dictionary<string, Material> _materials = new Dictionary<string, Material>() { };

        #endregion

        #region Properties

        /// <summary>
        /// The default material (none specified).
        /// </summary>
        public static Material DefaultMaterial;

        /// <summary>
        /// The default material for the EMA objects.
        /// </summary>
        public static Material EMATexture;

        /// <summary>
        /// Built-in material with a red diffuse texture, registered under the name LaserDot; it
        /// stays null until InitializeDefaultTextures runs.
        /// </summary>
        public static Material LaserDot;

        public static Material SentryGun;

        public static Material ActiveStandardCubeMaterial;

        /// <summary>
        /// Shader effect loaded in Initialize and passed to the default and EMA materials when they
        /// are built.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Effect effect;

        #endregion

        #region Constructors

        public MaterialManager( Game game ) : base(game) { }

        #endregion

        /// <summary>
        /// Initializes this material manager.
        /// </summary>
        public override void Initialize()
        {
            // The effect must be loaded before the defaults are built, because the default and EMA
            // materials are constructed with this static field; running InitializeDefaultTextures
            // first would hand them a null effect.
            effect = GlasshouseEngine.ContentManager.Load<Effect>( Directories.GetShaderPath( "MaterialShader30" ) );
            InitializeDefaultTextures();
        }

        /// <summary>
        /// Initializes the default texture. Overridable in case of content 
        /// management system loading issues.
        /// </summary>
        public static void InitializeDefaultTextures()
        {
            // Each call creates a new Material, stores it in its static field and registers it
            // under a distinct name, so on an empty registry this leaves five entries.
            CreateDefaultMaterial();
            CreateEMATexture();
            CreateLaserDotMaterial();
            CreateSentryGunMaterial();
            CreateActiveStandardCubeMaterial();
        }



        /// <summary>
        /// Creates the EMA texture.
        /// </summary>
        private static void CreateEMATexture()
        {
            EMATexture = new Material( 
                GlasshouseEngine.ContentManager,
                GlasshouseEngine.Device, 
                effect );

            // Textures are cast with as, so a lookup that returns something other than a
            // GlasshouseTexture leaves that slot null rather than throwing.
            EMATexture.DiffuseTexture = TextureManager.GetTexture( Directories.GetTexturePath( "EMADiffuse0" ) ) as GlasshouseTexture;
            EMATexture.SpecularTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Colors/White" ) ) as GlasshouseTexture;
            EMATexture.NormalTexture = TextureManager.GetTexture( Directories.GetTexturePath( "EMANormals" ) ) as GlasshouseTexture;
            EMATexture.SpecularPower = 20;
            EMATexture.SpecularIntensity = 1.0f;
            EMATexture.TextureUReps = 1;
            EMATexture.TextureVReps = 1;
            EMATexture.Color = Color.White;

          // A later AddMaterial with the same name is ignored, so this first instance stays in the
          // registry.
          AddMaterial( EMATexture, "EMATexture" );
        }

        /// <summary>
        /// Creates the default material as initialized by the MaterialManager.
        /// </summary>
        private static void CreateDefaultMaterial()
        {
            DefaultMaterial = new Material( 
                GlasshouseEngine.ContentManager,
                GlasshouseEngine.Device, 
                effect );


            string DEFAULT_DIFFUSE_TEXTURE = Directories.GetTexturePath( "DefaultDiffuse" );
            string DEFAULT_SPECULAR_TEXTURE = Directories.GetTexturePath( "DefaultSpecular" );
            string DEFAULT_NORMAL_TEXTURE = Directories.GetTexturePath( "DefaultNormal" );

            DefaultMaterial.DiffuseTexture = TextureManager.GetTexture( DEFAULT_DIFFUSE_TEXTURE ) as GlasshouseTexture;
            DefaultMaterial.SpecularTexture = TextureManager.GetTexture( DEFAULT_SPECULAR_TEXTURE ) as GlasshouseTexture;
            DefaultMaterial.NormalTexture = TextureManager.GetTexture( DEFAULT_NORMAL_TEXTURE ) as GlasshouseTexture;
            // The default material uses specular power 2, much lower than the 20 used by every
            // other built-in material; the intensity of 1 is the same for all of them.
            DefaultMaterial.SpecularPower = 2;
            DefaultMaterial.SpecularIntensity = 1.0f;
            DefaultMaterial.TextureUReps = 1;
            DefaultMaterial.TextureVReps = 1;
            DefaultMaterial.Color = Color.White;

            // Registered under an empty name, so it counts toward MaterialsLoaded; lookups by
            // unknown names reach it through the fallback in GetMaterial rather than through this
            // key.
            AddMaterial( DefaultMaterial, "" );
        }

        private static void CreateActiveStandardCubeMaterial()
        {
            // Unlike the default and EMA materials, this loads the shader through
            // ContentManager.Load again instead of using the effect field; ContentManager caches
            // assets by name, so this normally yields the same Effect instance.
            ActiveStandardCubeMaterial = new Material(
                GlasshouseEngine.ContentManager,
                GlasshouseEngine.Device,
                GlasshouseEngine.ContentManager.Load<Effect>( Directories.GetShaderPath( "MaterialShader30" ) ) );

            ActiveStandardCubeMaterial.DiffuseTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Puzzle_Objects/StandardCube2x2MovableDiffuse" ) ) as GlasshouseTexture;
            ActiveStandardCubeMaterial.SpecularTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Puzzle_Objects/StandardCube2x2Specular" ) ) as GlasshouseTexture;
            ActiveStandardCubeMaterial.NormalTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Puzzle_Objects/StandardCube2x2Normal" ) ) as GlasshouseTexture;
            ActiveStandardCubeMaterial.SpecularPower = 20;
            ActiveStandardCubeMaterial.SpecularIntensity = 1.0f;
            ActiveStandardCubeMaterial.TextureUReps = 1;
            ActiveStandardCubeMaterial.TextureVReps = 1;
            ActiveStandardCubeMaterial.Color = Color.White;

            AddMaterial( ActiveStandardCubeMaterial, "ActiveStandardCubeMaterial" );
        }

        private static void CreateSentryGunMaterial()
        {
            SentryGun = new Material(
                GlasshouseEngine.ContentManager,
                GlasshouseEngine.Device,
                GlasshouseEngine.ContentManager.Load<Effect>( Directories.GetShaderPath( "MaterialShader30" ) ) );

            SentryGun.DiffuseTexture = TextureManager.GetTexture( Directories.GetTexturePath( "SentryGunBaseDiffuse" ) ) as GlasshouseTexture;
            SentryGun.SpecularTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Colors/White" ) ) as GlasshouseTexture;
            SentryGun.NormalTexture = TextureManager.GetTexture( Directories.GetTexturePath( "flatNormals" ) ) as GlasshouseTexture;
            SentryGun.SpecularPower = 20;
            SentryGun.SpecularIntensity = 1.0f;
            SentryGun.TextureUReps = 1;
            SentryGun.TextureVReps = 1;
            SentryGun.Color = Color.White;

            AddMaterial( SentryGun, "SentryGun" );
        }

        private static void CreateLaserDotMaterial()
        {
            LaserDot = new Material(
                GlasshouseEngine.ContentManager,
                GlasshouseEngine.Device,
                GlasshouseEngine.ContentManager.Load<Effect>( Directories.GetShaderPath( "MaterialShader30" ) ) );


            

            // Diffuse is a plain red color texture, paired with the same white specular and flat
            // normal textures that the sentry gun material uses.
            LaserDot.DiffuseTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Colors/Red" ) ) as GlasshouseTexture;
            LaserDot.SpecularTexture = TextureManager.GetTexture( Directories.GetTexturePath( "Generic/Colors/White" ) ) as GlasshouseTexture;
            LaserDot.NormalTexture = TextureManager.GetTexture( Directories.GetTexturePath( "flatNormals" ) ) as GlasshouseTexture;
            LaserDot.SpecularPower = 20;
            LaserDot.SpecularIntensity = 1.0f;
            LaserDot.TextureUReps = 1;
            LaserDot.TextureVReps = 1;
            LaserDot.Color = Color.White;

            AddMaterial( LaserDot, "LaserDot" );
        }

        public static int MaterialsLoaded
        {
            get { return _materials.Count; }
        }

        /// <summary>
        /// Updates this manager.
        /// </summary>
        /// <param name="gameTime">The game time (in milliseconds).</param>
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            int lightNum;
            Effect tempEffect;
            EffectParameter tempParameter;

            foreach ( var material in _materials )
            {
                // The light index restarts at zero for each material, so every effect receives the
                // lights in the same order, starting from element 0 of its lights array.
                lightNum = 0;

                // Set any light parameters
                tempEffect = material.Value.MaterialEffect;

                foreach ( Light l in LightManager.Lights )
                {
                    // Each light fills the lights element that matches its position in
                    // LightManager.Lights; for example, the third light enumerated writes to
                    // Elements[2]. Materials that share one effect have the same values written to
                    // it again.
                    tempParameter = tempEffect.Parameters["lights"].Elements[lightNum];
                    tempParameter.StructureMembers["color"].SetValue( l.Color.ToVector4() );
                    tempParameter.StructureMembers["position"].SetValue( l.Position );
                    tempParameter.StructureMembers["falloff"].SetValue( l.Falloff );
                    tempParameter.StructureMembers["range"].SetValue( l.Range );
                    tempParameter.StructureMembers["spotInnerCone"].SetValue( l.InnerCone );
                    tempParameter.StructureMembers["spotOuterCone"].SetValue( l.OuterCone );
                    tempParameter.StructureMembers["spotDir"].SetValue( l.Direction );
                    // Members are looked up by name in the shader's light structure every frame,
                    // so that structure must contain every member named here.
                    tempParameter.StructureMembers["lightType"].SetValue( l.LightType );

                    lightNum++;
                }
            }
        }

        #region Dictionary methods

        /// <summary>
        /// Adds a new material to the list of materials in the application.
        /// </summary>
        /// <param name="newMaterial">The material to add.</param>
        /// <param name="materialName">The unique name of the material.</param>
        public static void AddMaterial( Material newMaterial, string materialName )
        {
            // A null name, or one already registered, is ignored silently, so the first material
            // added under a name is kept; the null check also keeps null away from MaterialExists.
            if ( materialName != null && !MaterialExists( materialName ) )
                _materials.Add( materialName, newMaterial );
        }

        /// <summary>
        /// Removes a material from the material manager.
        /// </summary>
        /// <param name="materialName">Essentially the key name of the
        /// dictionary. Needed to remove the material.</param>
        public static void RemoveMaterial( string materialName )
        {
            // Removing a name that isn't registered does nothing, since Dictionary.Remove just
            // returns false; a null name throws ArgumentNullException.
            _materials.Remove( materialName );
        }

        /// <summary>
        /// Determines whether a material already exists in the material manager.
        /// </summary>
        /// <param name="materialName">The name of the material to check.</param>
        /// <returns>True if a material with that name exists.</returns>
        public static bool MaterialExists( string materialName )
        {
            // Unlike AddMaterial and GetMaterial, this has no null guard, so a null name throws
            // from ContainsKey.
            return _materials.ContainsKey( materialName );
        }

        /// <summary>
        /// Returns the requested material
        /// </summary>
        /// <param name="materialName">The unique name of the material</param>
        /// <returns>Material with the requested key (name). The default material if not found.</returns>
        public static Material GetMaterial( string materialName )
        {
            if ( materialName != null && _materials.ContainsKey( materialName ) )
                return _materials[materialName];

            // Used for null or unregistered names; before InitializeDefaultTextures has run this
            // field is still null, so callers can receive null.
            return DefaultMaterial;
        }

        /// <summary>
        /// Returns the same count as MaterialsLoaded, including the default material's empty-name
        /// entry.
        /// </summary>
        public static int GetMaterialCount()
        {
            return _materials.Count;
        }
        #endregion

        /// <summary>
        /// Releases all materials and resets the manager completely.
        /// </summary>
        public static void Clear()
        {
            // A new dictionary replaces the old one and drops every material added by other code;
            // the built-in materials are then recreated as new instances and registered again,
            // leaving a count of five.
            _materials = new Dictionary<string, Material>() { };
            // Relies on the effect field already loaded by Initialize, since the default and EMA
            // materials are rebuilt with it.
            InitializeDefaultTextures();
        }
    }
}
