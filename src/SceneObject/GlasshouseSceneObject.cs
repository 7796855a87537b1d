/*
 * Ties a loaded model, a material effect and a JigLibX rigid body with a box-based collision skin
 * into one scene object that moves, collides, plays sounds and draws itself. The constructor runs
 * in a fixed order: it loads the model, stores the material, position and physics material, binds
 * the effect to every mesh part, and then builds the body and skin with a default box. Each frame
 * Update refreshes the audio emitter, the attraction flag and the culling result, and Draw uses
 * that culling result together with the render phase to pick a technique and push shader
 * parameters. Gun input reaches the body as impulses through ApplyGunForce and ApplyForce. The
 * collision callback plays the collision cue once for each new pair of skins.
 */
using GlasshouseEngine.Audio;
using GlasshouseEngine.Core;
using GlasshouseEngine.Helpers;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Textures;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Color=Microsoft.Xna.Framework.Graphics.Color;
using Point=Microsoft.Xna.Framework.Point;

namespace GlasshouseEngine.SceneObject
{
    /// <summary>
    /// Represents a child/moveable Glasshouse scene object in a scene graph
    /// </summary>
    public class GlasshouseSceneObject : IGlasshouseUpdateable, IGlasshouseTransformable, IUniqueName, ICollidable
    {

        // Fields
        private const int MAX_MAGNETISM = 10;
        /// <summary>
        /// Z offset of AttractionPoint, which is passed through the weapon's world matrix to find
        /// where pulled objects are drawn towards.
        /// </summary>
        private const float DISTANCE_FROM_GUN = 4.5f;

        private string _shaderTechnique = "MultipleLights";
        private bool isEffectsParamsDirty = true;

        /// <summary>
        /// Mask colours for the depth-map pass: glass writes black and every other technique writes
        /// white.
        /// </summary>
        private readonly Vector4 blackV4 = new Vector4(0.0f,0.0f,0.0f,1.0f);
        private readonly Vector4 whiteV4 = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

        private const int MAX_LIGHTS = 8;
        /// <summary>
        /// Culling radius is the first mesh's bounding sphere radius times this value, so a radius
        /// of 1 culls with 2.2.
        /// </summary>
        private const float SPHERE_MODIFIER = 2.2f;

        private Color ambient;
        
        #region Persistent objects for parameter values
        /// <summary>
        /// These handles are taken from the effect assigned to each mesh part in SetupMaterials;
        /// every part gets the same material effect, so the handles all point at that effect's
        /// parameters.
        /// </summary>
        private EffectParameter viewEffectParameter;
        private EffectParameter projectionEffectParameter;
        private EffectParameter cameraPositionEffectParameter;
        private EffectParameter worldEffectParameter;
        private EffectParameter numLightsEffectParameter;
        private EffectParameter ambientLightColorEffectParameter;
        private EffectParameter shadowMapEffectParameter;
        private EffectParameter solidMapEffectParameter;
        private EffectParameter glassMaskMapEffectParameter;
        private EffectParameter lightViewProjEffectParameter;
        private EffectParameter maskColorEffectParameter;
        private EffectParameter isShadowCastingEffectParameter;
        private EffectParameter skipLightingEffectParameter;
        #endregion /Parameter Value Objects

        /// <summary>
        /// Set once the cue has played. It is cleared when a new skin pair arrives in OnCollision
        /// or when Update sees no contacts.
        /// </summary>
        private bool IsCollisionSoundPlayed = false;
        /// <summary>
        /// The last skin pair reported to OnCollision, used to tell a new contact from a repeated
        /// one.
        /// </summary>
        private CollisionSkin _currentSkin0 = null;
        private CollisionSkin _currentSkin1 = null;
        /// <summary>
        /// Lets gun force keep acting after the object leaves the gun frustum; Update clears it
        /// once the weapon stops attracting.
        /// </summary>
        private bool _isBeingAttracted = false;
        private GlasshouseAudioEmitter _glasshouseAudioEmitter = new GlasshouseAudioEmitter();
        private String _collisionCue = "";

        public bool IsShadowCasting;
        public bool SkipLighting;
        
        /// <summary>
        /// The setter only stores the reference; mesh parts keep the effect bound in
        /// SetupMaterials.
        /// </summary>
        public Material Material { get { return _material; } set { _material = value; } }

        /// <summary>
        /// The current diffuse texture frame. If &lt; 0, the texture
        /// is considered a 'single' texture.
        /// </summary>
        public float DiffuseTextureFrame
        {
            get
            {
                return _diffuseTextureFrame;
            }
            set
            {
                // The getter returns this raw float, while the lookup below uses a rounded copy.
                _diffuseTextureFrame = value;
                // Math.Round defaults to banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
                int roundDiffuseTextureFrame = (int)Math.Round(_diffuseTextureFrame);

                // Negative frames are clamped to frame 0 for the texture lookup.
                if (roundDiffuseTextureFrame < 0)
                    roundDiffuseTextureFrame = 0;

                // Replaces only the last character of the base name with the frame number. For
                // example, "crate1" with 2.6 becomes "crate3", and frame 12 becomes "crate12".
                string newDiffuseTextureName =
                    _material.DiffuseTextureNameValue.Substring(0, _material.DiffuseTextureNameValue.Length - 1) +
                    roundDiffuseTextureFrame.ToString();

                _material.DiffuseTexture = TextureManager.GetTexture(newDiffuseTextureName) as GlasshouseTexture;

            }
        }
        
        private float _diffuseTextureFrame;


        /// <summary>
        /// _position holds the position given before the body exists, _rotation holds the Euler
        /// angles last set, and _scale is used only when building the render world matrix.
        /// </summary>
        private Vector3 _position = Vector3.Zero, _rotation = Vector3.Zero, _scale = Vector3.One;

        private string _name;
        public string Name { get { return _name; } set { _name = value; } }

        // Model 
        private string _modelName; public string ModelName { get { return _modelName; } set { _modelName = value; _model = ModelManager.GetModel(_modelName); } }
        
        private IGlasshouseModel _model;
        public IGlasshouseModel Model { get { return _model; } set { _model = value; } }

        // Physics
        private JigLibX.Physics.Body _body; public JigLibX.Physics.Body Body { get { return _body; } }
        private JigLibX.Collision.CollisionSkin _skin; public JigLibX.Collision.CollisionSkin Skin { get { return _skin; } }

        /// <summary>
        /// Sized to the model's bone count in SetupMaterials and refilled with absolute bone
        /// transforms on each Draw.
        /// </summary>
        private Matrix[] transforms;

        // Physics
        private float _mass; public Vector3 Velocity { get { return Body.Velocity; } }
        public Vector3 Position
        {
            get
            {
                // Reads the body directly, so the value reflects physics movement.
                return Body.Position;
            }
            set
            {
                // During construction the body is still null, so only _position is stored;
                // SetupSceneObjectPhysics then copies it into the new body.
                _position = value;
                if (Body != null)
                    Body.MoveTo(value, Body.Orientation);
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                // Angles are absolute and in radians: Y is yaw, X is pitch and Z is roll.
                _rotation = value;

                if(Body != null)
                {
                    Vector3 scale;
                    Quaternion rot_quat;
                    Vector3 trans;
                    // The current orientation is decomposed so that its scale and translation
                    // parts can be kept while the rotation is replaced.
                    Body.Orientation.Decompose(out scale,out rot_quat, out trans);

                    Body.Orientation = Matrix.CreateFromYawPitchRoll(_rotation.Y, _rotation.X, _rotation.Z) *
                                        Matrix.CreateScale(scale) *
                                        Matrix.CreateTranslation(trans);
                    // MoveTo commits the new orientation at the body's current position.
                    Body.MoveTo(Position, Body.Orientation);
                }

            }
        }
        
        /// <summary>
        /// Affects only GetWorldMatrix for drawing; collision boxes are not resized.
        /// </summary>
        public Vector3 Scale { get { return _scale; } set { _scale = value; } }

        public float Mass
        {
            get
            {
                return _mass;
            }
            set
            {
                // Only stores the value; SetMass is what pushes mass into the body.
                _mass = value;
            }
        }

        // Bounding Boxes
        private List<Box> _boundingBoxes; public List<Box> BoundingBoxes { get { return _boundingBoxes; } }
        /// <summary>
        /// Scales gun force by Magnetism / MAX_MAGNETISM, so 5 halves the force and 0 cancels it.
        /// </summary>
        public int Magnetism { get; set; } // How likely is an item to move towards player?
        
        private bool _isDefaultBBSet = false;
        private BoundingBox _defaultBoundingBox;
        /// <summary>
        /// Body position captured on the last Update, used by PositionDelta.
        /// </summary>
        private Vector3 _oldPosition;
        /// <summary>
        /// Recomputed on each Draw that passes the culling check.
        /// </summary>
        private Matrix _worldMatrix;
        private BoundingSphere cullingSphere;
        private bool needToDraw;
        
        // Book-keeping
        public bool AttachedToReciever { get; set; }
        /// <summary>
        /// Boxes added later with the default overloads take these properties.
        /// </summary>
        private JigLibX.Collision.MaterialProperties _materialProperties; public JigLibX.Collision.MaterialProperties MaterialProps { 
            get { return _materialProperties; }
            set
            {
                _materialProperties = value;
                // During construction the skin does not exist yet, so the value is only stored and
                // the default box picks it up later.
                if (_skin == null)
                {
                    return;
                }

                // Applies the properties to every primitive already in the skin.
                for (int i = _skin.NumPrimitives; i-- > 0; )
                {
                    _skin.SetMaterialProperties(i, _materialProperties);
                }
            }
        
        }

        public bool Immovable { get { return Body.Immovable; } set { Body.Immovable = value; } }


        private Material _material;

        private readonly static Vector3 AttractionPoint = new Vector3(0, 0, DISTANCE_FROM_GUN);

        /// <summary>
        /// JigLibX MaterialProperties takes elasticity, static roughness and dynamic roughness, in
        /// that order.
        /// </summary>
        private readonly static MaterialProperties DEFAULT_MATERIAL_PROPS = new MaterialProperties(0.0f,
            0.8f,
            0.7f);

        /// <summary>
        /// View Matrix represents the world matrix of the scene game object
        /// </summary>
        public Matrix ViewMatrix
        {
            get
            {
                // Returns exactly the matrix built by GetWorldMatrix.
                return GetWorldMatrix();
            }
        }

        public string CollisionCue { get { return _collisionCue; } set { _collisionCue = value; } }
        public GlasshouseAudioEmitter SceneObjectGlasshouseAudioEmitter { get { return _glasshouseAudioEmitter; } set { _glasshouseAudioEmitter = value; } }

        /// <summary>
        /// The Shader Effect Technique this item will be rendered with
        /// </summary>
        public string ShaderTechnique
        {
            get
            {
                return _shaderTechnique;
            }
            set
            {
                _shaderTechnique = value;
            }
        }

        /// <summary>
        /// When false, Draw skips pushing camera, world, light and shadow parameters, so the shared
        /// effect keeps its last values.
        /// </summary>
        public bool IsEffectsParamsDirty { get { return isEffectsParamsDirty; } set { isEffectsParamsDirty = value; } }

        public GlasshouseSceneObject(string name) : this(name, MaterialManager.DefaultMaterial, Vector3.Zero, DEFAULT_MATERIAL_PROPS, new Random()) { }
        public GlasshouseSceneObject(string name, Material mat, Random r) : this(name, mat, Vector3.Zero, DEFAULT_MATERIAL_PROPS, r) { }
        public GlasshouseSceneObject(string name, Material mat, Vector3 pos, Random r) : this(name, mat, pos, DEFAULT_MATERIAL_PROPS, r) { }
        
        /// <summary>
        /// Order matters: Material must be set before SetupMaterials reads its effect, and
        /// MaterialProps must be set before SetupSceneObjectPhysics adds the default box that uses
        /// them.
        /// </summary>
        public GlasshouseSceneObject(string name, Material mat, Vector3 pos, MaterialProperties props, Random random)
        {
            ModelName = name;
            Material = mat;
            Position = pos;
            MaterialProps = props;
            SetupMaterials();
            SetupSceneObjectPhysics();
        }

        // Additional Helper Functions 
        private void SetupMaterials()
        {

            // Reloads the model by name, then sizes the bone transform array to match it.
            _model = ModelManager.GetModel(_modelName);
            transforms = new Matrix[_model.BaseModel.Bones.Count];

            ambient = Color.Black;

            foreach (ModelMesh mesh in _model.BaseModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {

                    // Every mesh part receives the same material effect instance, so parameter
                    // changes affect all objects sharing that material.
                    meshPart.Effect = _material.MaterialEffect;
                    viewEffectParameter = meshPart.Effect.Parameters["view"];
                    projectionEffectParameter = meshPart.Effect.Parameters["projection"];
                    cameraPositionEffectParameter = meshPart.Effect.Parameters["cameraPosition"];
                    worldEffectParameter = meshPart.Effect.Parameters["world"];
                    numLightsEffectParameter = meshPart.Effect.Parameters["numLights"];
                    ambientLightColorEffectParameter = meshPart.Effect.Parameters["ambientLightColor"];
                    solidMapEffectParameter = meshPart.Effect.Parameters["SolidMap"];
                    glassMaskMapEffectParameter = meshPart.Effect.Parameters["GlassMaskMap"];

                    shadowMapEffectParameter = meshPart.Effect.Parameters["ShadowMap"];
                    lightViewProjEffectParameter = meshPart.Effect.Parameters["LightViewProj"];
                    maskColorEffectParameter = meshPart.Effect.Parameters["maskColor"];
                    isShadowCastingEffectParameter = meshPart.Effect.Parameters["IsShadowCasting"];
                    skipLightingEffectParameter = meshPart.Effect.Parameters["SkipLighting"];
                }
            }
        }

        // Scene-dependent Variable Setup
        private void SetupSceneObjectPhysics()
        {
            // The body starts at the position stored by the Position setter during construction.
            _body = new JigLibX.Physics.Body();
            Body.Position = _position;

            _skin = new JigLibX.Collision.CollisionSkin(Body);
            Body.CollisionSkin = _skin;
            // Freezing lets a resting body sleep, so ApplyForce calls SetActive before it adds an
            // impulse.
            Body.AllowFreezing = true;
            // Routes skin contacts to OnCollision for the collision sound.
            Body.CollisionSkin.callbackFn += new CollisionCallbackFn(OnCollision);


            _boundingBoxes = new List<Box>();

            // Seeds PositionDelta so the first Update reads zero rather than a jump from the
            // origin.
            _oldPosition = Position;

            UseDefaultBoundingBox();
            EnablePhysics();
        }

        public void UseDefaultBoundingBox()
        {
            // Bounding box
            BoundingBox bb = GetDefaultBoundingBox();
            // AddBoundingBox also registers its own outline, so two orange debug boxes are added
            // for this box.
            GlasshouseEngine.LineManager.AddBox(bb, Color.Orange, this);
            AddBoundingBox(bb);

        }

        public void ApplyForce(Vector3 forcePosition, float affectRadius, float magnitude, Vector3 maskVector)
        {

            // The vector points from the force origin to the body, so a positive magnitude pushes
            // the body away and a negative one pulls it in.
            Vector3 deltaVector = Body.Position - forcePosition;

            normalizedDelta.X = deltaVector.X;
            normalizedDelta.Y = deltaVector.Y;
            normalizedDelta.Z = deltaVector.Z;

            normalizedDelta.Normalize();

            float _length = deltaVector.Length();

            // Falloff is linear in distance. With a radius of 10, a distance of 4 and a magnitude
            // of 2, the impulse length is 2 × 0.6 = 1.2.
            normalizedDelta *= magnitude * ((affectRadius - _length) / affectRadius);

            Body.SetActive();
            // maskVector scales each axis separately, so (1,0,1) removes the vertical component of
            // the impulse.
            Body.ApplyWorldImpulse(normalizedDelta * maskVector);
        }

        /// <summary>
        /// Scratch vector overwritten on every ApplyForce call.
        /// </summary>
        private Vector3 normalizedDelta = new Vector3();

        /// <summary>
        /// Apply gun force to a colliable item. Direction determines whether item should be attracted or repelled from player's gun
        /// </summary>
        /// <param name="gunPosition"></param>
        /// <param name="direction"></param>
        public virtual void ApplyGunForce(Vector3 gunPosition, float direction)
        {
            // For example, Magnetism 5 with direction -1 gives -0.5.
            direction *= Magnetism / (float)MAX_MAGNETISM;

            Vector3 attractPos = gunPosition;

            // Check view frustum to determine whether to apply game physics
            if (CameraManager.ActiveCamera.GunFrustum.Contains(Position) == ContainmentType.Disjoint && !_isBeingAttracted)
            {
                return;
            }

            _isBeingAttracted = true;

            if (direction < 0)
            {
                // A negative direction pulls towards AttractionPoint in weapon space instead of
                // towards the gun position.
                attractPos = CameraManager.ActiveCamera.WeaponWorldMatrix(AttractionPoint).Translation;
            }

            ApplyForce(attractPos, GlasshouseWeapon.MAX_AFFECT_RADIUS, direction, Vector3.One);
            // Damps linear speed by 3% and spin by 1% on each call, which steadies held objects.
            Body.Velocity *= 0.97f;
            Body.AngularVelocity *= 0.99f;
        }

        // Adds an extra bouning box AABB-style
        public void AddBoundingBox(BoundingBox box)
        {
            AddBoundingBox(box, Vector3.Zero);
        }

        public void AddBoundingBox(BoundingBox box, Vector3 rotation)
        {
            AddBoundingBox(box, rotation, _materialProperties);
        }

        public void AddBoundingBox(BoundingBox box, MaterialProperties props)
        {
            AddBoundingBox(box, Vector3.Zero, props);
        }

        public void AddBoundingBox(BoundingBox box, Vector3 rotation, MaterialProperties props)
        {
            AddBoundingBox(BoundingBoxHelper.CreateNonAABB(box, rotation), props);
        }

        public void AddBoundingBox(Box box, MaterialProperties props)
        {

            _boundingBoxes.Add(box);
            _skin.AddPrimitive(box, 1, props);

            // Moving the body to its own position refreshes the skin so the new primitive takes
            // its world placement.
            _body.MoveTo(Position, Body.Orientation);
            Vector3[] cornerPoints = BoundingBoxHelper.JigLibBoxToXNACorners(box);
            GlasshouseEngine.LineManager.AddBox(cornerPoints, Color.Orange, this);
        }

        // Debug 
        public void DebugPrimitives(Color c)
        {
            // A disabled body draws no debug boxes.
            if (!_body.IsBodyEnabled)
                return;

            for (int i = 0; i < _skin.NumPrimitives; i++)
            {
                // Treats every primitive as a Box, which matches what AddBoundingBox adds.
                Box box = _skin.GetPrimitiveLocal(i) as Box;
                Vector3[] cornerPoints;
                box.GetCornerPoints(out cornerPoints);
                GlasshouseEngine.LineManager.AddBox(BoundingBoxHelper.JigLibCornersToXNA(cornerPoints), c, this);
            }
        }

        private bool OnCollision(CollisionSkin skin0, CollisionSkin skin1)
        {
            // Reset, if obj has collided with a different type of object
            if (_currentSkin0 != skin0 && _currentSkin1 != skin1)
            {
                _currentSkin0 = skin0;
                _currentSkin1 = skin1;
                IsCollisionSoundPlayed = false;
            }

            if (CollisionCue.Length > 0 && !IsCollisionSoundPlayed)
            {
                IsCollisionSoundPlayed = true;

                // Mean absolute velocity component times 25. For a velocity of (2,-4,0) this is
                // (2+4+0)/3 = 2, and 2 × 25 gives a speed of 50.
                float speed = (Math.Abs(_body.Velocity.X) + Math.Abs(_body.Velocity.Y) + Math.Abs(_body.Velocity.Z)) / 3.0f;
                speed *= 25.0f;

                AudioManager.Play3DCue(CollisionCue, SceneObjectGlasshouseAudioEmitter, speed);

            }


            // Returning true lets JigLibX go on to resolve the contact.
            return true;
        }

        /// <summary>
        /// Sets mass on the object
        /// </summary>
        /// <param name="mass">mass to set in kilograms</param>
        /// <returns>CM offset as a Vector3</returns>
        public Vector3 SetMass(float mass)
        {
            // The full mass is given to each primitive rather than split among them. The return
            // value is the average of their centres of mass.
            _mass = mass;
            Vector3 ret = Vector3.Zero;

            for (int i = 0; i < _skin.NumPrimitives; i++)
            {
                Primitive prim = _skin.GetPrimitiveLocal(i);
                ret += SetMassOnPrimitive(mass, prim);
            }

            return ret / (float)_skin.NumPrimitives;

        }

        /// <summary>
        /// Computes solid-distribution mass properties for one primitive and writes that
        /// primitive's mass to the body. With several primitives, the last one processed sets
        /// Body.Mass.
        /// </summary>
        private Vector3 SetMassOnPrimitive(float mass, Primitive prim)
        {
            float primitiveMass = 0.0f;
            Vector3 CoM = Vector3.Zero;
            Matrix inertia = Matrix.Identity;
            

            PrimitiveProperties primProps = new PrimitiveProperties(PrimitiveProperties.MassDistributionEnum.Solid,
                PrimitiveProperties.MassTypeEnum.Mass,
                mass);

            prim.GetMassProperties(primProps, out primitiveMass, out CoM, out inertia);

            Body.Mass = primitiveMass;
            return CoM;
        }

        public virtual Microsoft.Xna.Framework.Matrix GetWorldMatrix()
        {
            // Applies scale first, then the first primitive's local orientation, then the body
            // orientation, then the body position. At least one primitive must exist.
            return Matrix.CreateScale(_scale) *
                     _skin.GetPrimitiveLocal(0).Transform.Orientation * 
                     _body.Orientation * 
                     Matrix.CreateTranslation(_body.Position);
        }


        public virtual void Update(GameTime gameTime)
        {
           

            // With no current contacts, the next collision may play its cue again.
            if (_body.CollisionSkin.Collisions.Count <= 0)
            {
                IsCollisionSoundPlayed = false;
            }

            // Update Audio Emitter Variable
            _glasshouseAudioEmitter.Velocity = Body.Velocity;
            // A zero velocity falls back to Vector3.Forward, because normalizing zero would give
            // NaN.
            _glasshouseAudioEmitter.Forward = Body.Velocity == Vector3.Zero ? Vector3.Forward : Vector3.Normalize(Body.Velocity);
            _glasshouseAudioEmitter.Position = Body.Position;
            _glasshouseAudioEmitter.Up = Vector3.Up;
   
            // Store values
            _oldPosition = Body.Position;

            if (!GlasshouseWeapon.IsAttracting)
            {
                _isBeingAttracted = false;
            }

            cullingSphere.Center = Position;
            cullingSphere.Radius = _model.BaseModel.Meshes[0].BoundingSphere.Radius * SPHERE_MODIFIER;
            // The result is read by Draw; only phase 0 ignores it.
            needToDraw = (CameraManager.ActiveCamera.ViewFrustum.Contains(cullingSphere) != ContainmentType.Disjoint);

            // Models whose file name contains this substring skip culling and are always drawn.
            if (Model.FileName.Contains("EMA2"))
                needToDraw = true;
        }

        public virtual void Draw(GameTime gameTime, GlasshouseRenderingEngine.CurrentRenderTechnique technique, int renderPhase)
        {
            if (!needToDraw && renderPhase != 0)
                return;

            // Bone transforms are refreshed before the world matrix, since both feed the world
            // parameter below.
            _model.BaseModel.CopyAbsoluteBoneTransformsTo(transforms);

            _worldMatrix = GetWorldMatrix();

            // If shadow casting or dual phase
            if (renderPhase == 0 && !IsShadowCasting)
                return;
            else if (renderPhase == 1 && ShaderTechnique == "Glass")
                return;
            else if (renderPhase == 2 && ShaderTechnique != "Glass")
                return;

                // The player volume object never renders.
                if (_modelName == GlasshousePlayer.PLAYER_VOLUME_NAME)
                        return;

                foreach (ModelMesh mesh in _model.BaseModel.Meshes)
                {
                    foreach (Effect currentEffect in mesh.Effects)
                    {
                        // Shadow-map and depth-map passes override the object's own technique;
                        // other passes use ShaderTechnique.
                        if (technique == GlasshouseRenderingEngine.CurrentRenderTechnique.CreateShadowMap)
                        {
                            currentEffect.CurrentTechnique = currentEffect.Techniques["CreateShadowMap"];
                        }
                        else if (technique == GlasshouseRenderingEngine.CurrentRenderTechnique.CreateDepthMap)
                        {
                            currentEffect.CurrentTechnique = currentEffect.Techniques["CreateDepthMap"];

                            if (ShaderTechnique == "Glass")
                            {
                                maskColorEffectParameter.SetValue(blackV4);
                            }
                            else
                            {
                                maskColorEffectParameter.SetValue(whiteV4);
                            }



                        }
                        else
                        {
                            currentEffect.CurrentTechnique = currentEffect.Techniques[_shaderTechnique];

                            if (ShaderTechnique == "Glass")
                            {
                                // Glass samples the solid scene and glass mask produced by the
                                // rendering engine.
                                solidMapEffectParameter.SetValue(GlasshouseRenderingEngine.SolidMap);
                                glassMaskMapEffectParameter.SetValue(GlasshouseRenderingEngine.GlassMaskMap);
                            }

                        }

                        if (isEffectsParamsDirty)
                        {
                            viewEffectParameter.SetValue(CameraManager.ActiveCamera.ViewMatrix);
                            projectionEffectParameter.SetValue(CameraManager.ActiveCamera.ProjectionMatrix);
                            cameraPositionEffectParameter.SetValue(CameraManager.ActiveCamera.Position);

                            // The mesh's absolute bone transform is placed before the object world
                            // matrix, so each mesh sits correctly within the model.
                            worldEffectParameter.SetValue(transforms[mesh.ParentBone.Index] * _worldMatrix);

                            numLightsEffectParameter.SetValue(LightManager.NumLights);
                            ambientLightColorEffectParameter.SetValue(ambient.ToVector4());

                            glassMaskMapEffectParameter.SetValue(GlasshouseRenderingEngine.GlassMaskMap);
                            shadowMapEffectParameter.SetValue(GlasshouseRenderingEngine.ShadowMap);
                            lightViewProjEffectParameter.SetValue(LightManager.CreateLightViewProjectionMatrix());
                            isShadowCastingEffectParameter.SetValue(IsShadowCasting);
                            skipLightingEffectParameter.SetValue(SkipLighting);
                            // The "life" parameter is looked up by name on each draw rather than
                            // through a cached handle.
                            currentEffect.Parameters["life"].SetValue(SceneGraphManager.NormalizedLife);
                        }
                        
                    }
                    // Draws the mesh once all of its effects have been set up.
                    mesh.Draw();
                }
        }

        public BoundingBox GetDefaultBoundingBox()
        {
            // The box is read once from the first element of the model's Tag array and cached;
            // later model changes do not refresh it.
            if (!_isDefaultBBSet)
            {
                object[] tags = (object[])_model.BaseModel.Tag;
                _defaultBoundingBox = (BoundingBox)tags[0];

                _isDefaultBBSet = true;
            }

            return _defaultBoundingBox;
        }

        public void DisablePhysics()
        {
            _body.DisableBody();
        }

        public void EnablePhysics()
        {
            _body.EnableBody();
        }

        /// <summary>
        /// After this, GetWorldMatrix needs a new primitive before it can be called again.
        /// </summary>
        public void ClearBoundingBoxes()
        {
            Skin.RemoveAllPrimitives();
            _boundingBoxes.Clear();
            GlasshouseEngine.LineManager.ClearList(this);
        }


        /// <summary>
        /// A single list is reused, so every caller gets the same instance and its contents are
        /// replaced on the next read.
        /// </summary>
        List<Box> collBoxes = new List<Box>(); 
        // Used for visibility (transform our boxes to world space)
        public List<Box> CollisionBoxes
        {
            get
            {
                // A disabled body reports null rather than an empty list.
                if (!Body.IsBodyEnabled)
                    return null;

                collBoxes.Clear();

                for (int i = 0; i < Skin.NumPrimitives; i++)
                {
                    // If primitve is a box
                    collBoxes.Add(Skin.GetPrimitiveNewWorld(i) as Box);
                }

                return collBoxes;
            }
        }

        public BoundingSphere CullingSphere
        {
            get
            {
                return cullingSphere;
            }
            set
            {
                cullingSphere = value;
            }
        }
        /// <summary>
        /// Displacement since the last Update stored _oldPosition.
        /// </summary>
        public Vector3 PositionDelta { get { return Body.Position - _oldPosition; } }
    }
}
