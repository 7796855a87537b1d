using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Lights;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;
using GlasshouseEngine.Textures;
using GlasshouseEngine.SceneObject;

namespace GlasshouseEngine.Core
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GlasshouseRenderingEngine : DrawableGameComponent
    {
        public enum CurrentRenderTechnique
        {
            CreateShadowMap,
            CreateDepthMap,
            PreGlassMap,
            MultipleLights
        }

        // Private Member Variables

        // The resolution for the shadow map
        private const int SHADOW_MAP_SIZE = 1024;

        // The current RenderTarget that holds the shadow map.
        private RenderTarget2D _shadowRenderTarget;
        // A custom depth buffer to hold the depth values for the shadow map
        private DepthStencilBuffer _shadowDepthBuffer;
        // The RenderTarget that holds the "solid" InGame elements.
        private RenderTarget2D _solidRenderTarget;
        // The RenderTarget that holds a texture mask for the glass in-game.
        private RenderTarget2D _glassMaskRenderTarget;


        // Public Member Variables

        public static Texture2D ShadowMap;              // The texture generated as a result of this.CreateShadowMap().
        public static Texture2D NormalMap;              // Normal map bump texture.
        public static Texture2D GlassMap;               // The texture generated as a result of creating the glass map
        public static Texture2D SolidMap;               // The texture generated as a result of creating the solid map.
        public static Texture2D GlassMaskMap;           // The texture generated demarking what should be rendered as glass.
        private Texture2D spotlightGlowTexture,         // The glow texture for spotlights.
                          spotlightConeTexture;         // The cone texture for spotlight beams.


        private SpriteBatch _spriteBatch;
        private Rectangle _solidMapRect;
        private Effect volumeLightEffect;
        private EffectParameter WorldParam,
                                ViewParam,
                                ProjectionParam,
                                LightColorParam,
                                DiffuseTextureParam;
        private GameSettings _gameSettings;
        public GameSettings Settings
        {
            get { return _gameSettings; }
            set { _gameSettings = value; }
        }

        private Model spotLightPlane,
                              spotLightCone;
        private List<Light> lightGlowDrawingList;
        #region Constructor
        public GlasshouseRenderingEngine(Game game)
            : base(game)
        {
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            SetupShadowBuffers();

            base.Initialize();
        }
        #endregion

        public void GraphicsDeviceUpdated()
        {
            SetupShadowBuffers();
            CreateRenderTargets();
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);

            CreateRenderTargets();

            spotLightPlane = Game.Content.Load<Model>(Directories.GetModelPath("Generic/SpotLightPlane"));
            spotLightCone = Game.Content.Load<Model>(Directories.GetModelPath("Generic/SpotLightCone"));

            volumeLightEffect = Game.Content.Load<Effect>(Directories.GetShaderPath("VolumeLight"));

            WorldParam = volumeLightEffect.Parameters["World"];
            ViewParam = volumeLightEffect.Parameters["View"];
            ProjectionParam = volumeLightEffect.Parameters["Projection"];
            LightColorParam = volumeLightEffect.Parameters["LightColor"];
            DiffuseTextureParam = volumeLightEffect.Parameters["diffuseTexture"];

            spotlightGlowTexture = Game.Content.Load<Texture2D>(Directories.GetTexturePath("Generic/LightGlow"));
            spotlightConeTexture = Game.Content.Load<Texture2D>(Directories.GetTexturePath("Generic/LightCone"));

            RemapModel(spotLightPlane, volumeLightEffect);
            RemapModel(spotLightCone, volumeLightEffect);
            
            NormalMap = Game.Content.Load<Texture2D>(Directories.GetTexturePath("DefaultNormal"));
            base.LoadContent();
        }

        public void CheckStartupResolution()
        {
            float aspectRatio = (Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode).AspectRatio;
            float savedAspectRatio = (float)GameSettings.SavedSettings.ResolutionWidth / (float)GameSettings.SavedSettings.ResolutionHeight;
            if (aspectRatio != savedAspectRatio)
            {
                Vector2 resolution = new Vector2();
                if (!GameSettings.Resolutions.ContainsKey(aspectRatio))
                {
                    resolution = new Vector2(640, 480);
                }
                else
                {
                    resolution = new Vector2(float.MaxValue, float.MaxValue);
                    foreach (Vector2 res in GameSettings.Resolutions[aspectRatio].Values)
                    {
                        if (res.X < resolution.X && res.Y < resolution.Y)
                        {
                            resolution = res;
                        }
                    }
                }

                GameSettings.SavedSettings.ResolutionWidth = (int)resolution.X;
                GameSettings.SavedSettings.ResolutionHeight = (int)resolution.Y;
                GameSettings.Save();
                GlasshouseEngine.ApplyResolutionChange();
            }
        }

        public static void RemapModel(Model model, Effect effect)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // There might be multiple parts in the mesh, each with an
                // effect (e.g., windows could use a different effect to chrome).
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // We must redirect all parts away from the built-in effect to
                    // our custom provided one instead.
                    part.Effect = effect;
                }
            }
        }

        private void CreateRenderTargets()
        {
            // Dispose any old render targets
            if (_solidRenderTarget != null)
            {
                _solidRenderTarget.Dispose();
                _glassMaskRenderTarget.Dispose();
            }

            // grab the back buffer parameters
            PresentationParameters pp = this.GraphicsDevice.PresentationParameters;

            // Create our RenderTarget that will contain our "solid" scene (no glass objects)
            this._solidRenderTarget = new RenderTarget2D(base.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, base.GraphicsDevice.DisplayMode.Format);
            // Create our RenderTarget that will contain our Glass Mask Texture
            this._glassMaskRenderTarget = new RenderTarget2D(base.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, base.GraphicsDevice.DisplayMode.Format);

            this._solidMapRect = new Rectangle(0, 0, this._solidRenderTarget.Width, this._solidRenderTarget.Height);

        }

        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            #region RenderState overrides

            // We need to set the CullMode to CullCounterClockwiseFace.
            this.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            // By default, AlphaBlendEnable is false.
            this.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            // We need to set DepthBufferEnable to true.
            this.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // By default, AlphaBlendEnable is false.
            this.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            this.GraphicsDevice.RenderState.AlphaTestEnable = false;
            #endregion

            #region Create Shadow Map
            if (this._gameSettings.ShadowMapping)
                this.CreateShadowMap(gameTime);
            #endregion

            #region Create Glass Mask Map

            // Turn on our Glass Mask Rectangle
            this.GraphicsDevice.SetRenderTarget(0, this._glassMaskRenderTarget);
            // and clear the associated buffers
            this.GraphicsDevice.Clear(Color.Green);
            // Go through the scene graph and draw the depth map for each SceneObject
            SceneGraphManager.Draw(gameTime, CurrentRenderTechnique.CreateDepthMap, 0);

            #endregion

            #region Pre-Process Glass Map

            // Turn on our "solidMap" render target which will now hold the output.
            this.GraphicsDevice.SetRenderTarget(0, this._solidRenderTarget);

            // Get the glass map we just created.
            GlassMaskMap = this._glassMaskRenderTarget.GetTexture();

            // ...and clear the areas that aren't transparent to black (we need that alpha baby)
            this.GraphicsDevice.Clear(Color.Black);
            // Go through the scene graph and draw "Pre-Glass" map and put the results for each SceneObject in the solidMap.
            SceneGraphManager.Draw(gameTime, CurrentRenderTechnique.PreGlassMap, 1);

            if (SceneGraphManager.DrawEnabled)
                this.RenderLightGlows();

            // Stop rendering to the solidMap, meaning that "solidMap" will have all of the
            // 'solid' elements in the scene (no glass).
            this.GraphicsDevice.SetRenderTarget(0, null);
            // Next create a texture out of the map that was just created which contains the "solid" objects.
            SolidMap = this._solidRenderTarget.GetTexture();
            // Clear out the render target and draw the solid map now in it's place.

            this._spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            this._spriteBatch.Draw(SolidMap, this._solidMapRect, Color.White);
            this._spriteBatch.End();

            #endregion

            #region Draw Final Scene

            // Reset our RenderState due to the actions of the _spriteBatch.
            this.GraphicsDevice.RenderState.DepthBufferEnable = true;
            this.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            this.GraphicsDevice.RenderState.AlphaTestEnable = false;
            // Do the final draw for each SceneObject.
            SceneGraphManager.Draw(gameTime, CurrentRenderTechnique.MultipleLights, 2);

            #endregion
        }

        private void RenderLightGlows()
        {
            // Set up alpha blending for the light glows.
            this.GraphicsDevice.RenderState.DepthBufferEnable = true;
            this.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            this.GraphicsDevice.RenderState.AlphaTestEnable = true;
            this.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
            this.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            this.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            lightGlowDrawingList = LightManager.Lights;
            lightGlowDrawingList.Sort((Light x, Light y) =>
            {
                return Comparer<float>.Default.Compare(x.DistanceToPlayer, y.DistanceToPlayer);
            });
            lightGlowDrawingList.Reverse();

            foreach (Light l in lightGlowDrawingList)
            {
                if (l.LightType == (int)Light.eLightType.Spot)
                {
                    foreach (ModelMesh _mesh in spotLightPlane.Meshes)
                    {
                        foreach (Effect currentEffect in _mesh.Effects)
                        {
                            this.LightColorParam.SetValue(l.VectorColor);
                            this.ViewParam.SetValue(CameraManager.ActiveCamera.ViewMatrix);
                            this.ProjectionParam.SetValue(CameraManager.ActiveCamera.ProjectionMatrix);
                            this.DiffuseTextureParam.SetValue(this.spotlightGlowTexture);
                            this.WorldParam.SetValue(Matrix.CreateScale(1.0f) 
                                * Matrix.CreateRotationY(MathHelper.ToRadians(180) )
                                * Matrix.CreateRotationX(MathHelper.ToRadians(-90))
                                * Matrix.CreateBillboard(l.VectorPosition
                                , CameraManager.ActiveCamera.Position
                                , Vector3.Up
                                , CameraManager.ActiveCamera.ViewDir));
                            _mesh.Draw();
                        }
                    }

                    foreach (ModelMesh _mesh in spotLightCone.Meshes)
                    {
                        foreach (Effect currentEffect in _mesh.Effects)
                        {
                            this.LightColorParam.SetValue(l.VectorColor);
                            this.DiffuseTextureParam.SetValue(this.spotlightConeTexture);
                            this.WorldParam.SetValue(Matrix.CreateScale(3f)
                                * Matrix.CreateRotationY(MathHelper.ToRadians(180))
                                * Matrix.CreateRotationX(MathHelper.ToRadians(0))
                                * Matrix.CreateTranslation(0, -2.7f, 0)
                                * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(l.Rotation.Y), MathHelper.ToRadians(l.Rotation.X), MathHelper.ToRadians(l.Rotation.Z))
                                * Matrix.CreateTranslation(l.Position.X, l.Position.Y, l.Position.Z));
                            _mesh.Draw();
                        }
                    }
                }
            }
        }

        private void SetupShadowBuffers()
        {
            // If a single precision floating point render target can be created, use it, otherwise go with
            // a half precision one.
            SurfaceFormat surfaceFormat = SurfaceFormat.Unknown;
            if (GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.Linear, QueryUsages.None, ResourceType.RenderTarget, SurfaceFormat.Single))
            {
                surfaceFormat = SurfaceFormat.Single;
            }
            else if (GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.Linear, QueryUsages.None, ResourceType.RenderTarget, SurfaceFormat.HalfSingle))
            {
                surfaceFormat = SurfaceFormat.HalfSingle;
            }

            if (_shadowRenderTarget != null)
            {
                _shadowRenderTarget.Dispose();
                _shadowDepthBuffer.Dispose();
            }

            // Initialize render target for depth map (this is global for all light sources)
            _shadowRenderTarget = new RenderTarget2D(base.Game.GraphicsDevice, SHADOW_MAP_SIZE, SHADOW_MAP_SIZE, 1, surfaceFormat);

            // We need a custom depth output buffer so that we can retrieve the values once the
            //   scene has been rendered
            _shadowDepthBuffer = new DepthStencilBuffer(base.Game.GraphicsDevice, SHADOW_MAP_SIZE, SHADOW_MAP_SIZE, DepthFormat.Depth24);
        }


        private void CreateShadowMap(GameTime gameTime)
        {
            #region Technique Setup

            // Set our state for a first pass render onto the shadow map surface
            base.GraphicsDevice.SetRenderTarget(0, this._shadowRenderTarget);

            // Keep a copy of the previous depth buffer.
            DepthStencilBuffer prevDepthBuffer = base.GraphicsDevice.DepthStencilBuffer;

            // Use our custom depth buffer because we need to grab the values afterwards
            base.GraphicsDevice.DepthStencilBuffer = this._shadowDepthBuffer;

            // Clear the surfaces (set to visible color)
            base.GraphicsDevice.Clear(Color.Green);
            base.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Green, 1.0f, 0);
            #endregion

            #region Iterate Scene Objects

            // Draw the shadow buffer
            SceneGraphManager.Draw(gameTime, CurrentRenderTechnique.CreateShadowMap, 0);

            #endregion

            #region Technique Cleanup

            // Reset the rendertargets back to their original render targets
            base.GraphicsDevice.SetRenderTarget(0, null);
            base.GraphicsDevice.DepthStencilBuffer = prevDepthBuffer;
            ShadowMap = this._shadowRenderTarget.GetTexture();
            #endregion
        }
    }
}
