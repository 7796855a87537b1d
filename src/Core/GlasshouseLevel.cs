/*
 * Loads one level asset and turns its item lists into engine state: textures and materials in the
 * global managers, scene objects, lights, sentry guns and scripting events, plus local lists of
 * death, checkpoint and collision boxes and tool tips. LoadLevel is the entry point. It first
 * clears this object and the global managers, then processes the lists in an order where later
 * steps look up what earlier ones registered. Light and object names are gathered in a table that
 * is handed to the scripting manager at the end. During play, the Is... methods test a position
 * against the stored boxes, and CurrentCheckpoint is an index that the caller advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GlasshouseEngine.Textures;
using GlasshouseEngine.Lights;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Models;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.Settings;
using GlasshouseShared;
using JigLibX.Physics;
using JigLibX.Utils;
using JigLibX.Geometry;
using JigLibX.Math;
using GlasshouseEngine.Helpers;
using GlasshouseEngine.Events;

namespace GlasshouseEngine.Core
{
    public class GlasshouseLevel
    {
        /// <summary>
        /// Axis-aligned boxes from collision items flagged as death geometry; IsInDeathGeometry
        /// scans them.
        /// </summary>
        private List<BoundingBox> _deathGeometryNodes;
        /// <summary>
        /// Rotated JigLibX boxes built from collision items that are neither death geometry nor
        /// checkpoints.
        /// </summary>
        private List<CollisionGeometry> _collisionGeometryNodes;
        private List<ToolTip> _toolTips;
        /// <summary>
        /// Holds only the objects made by ProcessLevelItem, so the bounding-item passes can find
        /// them by model name; sentry guns and localized forces are not added.
        /// </summary>
        private List<GlasshouseSceneObject> _sceneObjects;
        /// <summary>
        /// Maps a checkpoint ID to its BoundingBox. Key 0 is always the level's start box; the
        /// other keys come from collision items with a non-zero Checkpoint.
        /// </summary>
        private Hashtable _checkpointNodes;
        /// <summary>
        /// Maps a light or scene-object name to that object, keeping the first entry for each name.
        /// LoadLevel hands it to ScriptingManager.
        /// </summary>
        private Hashtable _scriptableItemList;
        private BoundingBox _startBox, _endBox;
        private string _levelName;
        /// <summary>
        /// -1 means no checkpoint is active, which makes IsInNextCheckpoint return false.
        /// UnloadContent resets it to this value.
        /// </summary>
        private int _currentCheckpoint = -1;
        private GlasshouseLevelNode _levelNode;
        private Effect _effect;
        /// <summary>
        /// Recreated on every LoadLevel; it is shared by all scene objects of the level and picks
        /// their collision sound cues.
        /// </summary>
        private Random _random;
        

        /// <summary>
        /// Allocates the empty collections so the list properties are usable before any level is
        /// loaded.
        /// </summary>
        public GlasshouseLevel()
        {
            Initialize();
        }

        public string LevelName
        {
            get { return _levelName; }
        }

        public List<BoundingBox> DeathGeometry
        {
            get { return _deathGeometryNodes; }
        }

        public List<CollisionGeometry> CollisionGeometry
        {
            get { return _collisionGeometryNodes; }
        }

        public List<ToolTip> ToolTips
        {
            get { return _toolTips; }
        }

        /// <summary>
        /// The bounding box used to detect the start of a level.
        /// </summary>
        public BoundingBox StartBoundingBox
        {
            get { return _startBox; }
        }

        public Hashtable Checkpoints
        {
            get { return _checkpointNodes; }
        }

        public int CurrentCheckpoint
        {
            get { return _currentCheckpoint; }
            set { _currentCheckpoint = value; }
        }

        /// <summary>
        /// Returns the centre of the checkpoint stored one key below CurrentCheckpoint. For
        /// example, CurrentCheckpoint 1 reads key 0, the start box. A missing key returns null from
        /// the Hashtable, and the unboxing cast then throws.
        /// </summary>
        public Vector3 CurrentCheckpointPosition
        {
            get
            {
                BoundingBox b = (BoundingBox) Checkpoints[_currentCheckpoint - 1];
                return BoundingBoxHelper.GetCenter(b);
            }
        }

        /// <summary>
        /// Empties this level's own lists and the global scene, light, scripting, material and
        /// debug-line managers, so nothing from the previous level stays registered.
        /// </summary>
        public void UnloadContent()
        {
            _toolTips.Clear();
            _deathGeometryNodes.Clear();
            _collisionGeometryNodes.Clear();
            _checkpointNodes.Clear();
            _sceneObjects.Clear();
            _scriptableItemList.Clear();
            SceneGraphManager.UnloadContent();
            SceneGraphManager.Clear();
            LightManager.Clear();
            ScriptingManager.Clear();
            MaterialManager.Clear();
            GlasshouseEngine.LineManager.ClearAll();
            GlasshouseEngine.LineManagerAlwaysOn.ClearAll();

            _currentCheckpoint = -1;
        }

        /// <summary>
        /// Replaces every collection with a new instance. LoadLevel calls it after UnloadContent
        /// has cleared the old ones.
        /// </summary>
        private void Initialize()
        {
            _deathGeometryNodes = new List<BoundingBox>();
            _collisionGeometryNodes = new List<CollisionGeometry>();
            _toolTips = new List<ToolTip>();
            _sceneObjects = new List<GlasshouseSceneObject>();
            _checkpointNodes = new Hashtable();
            _scriptableItemList = new Hashtable();
        }

        /// <summary>
        /// Builds the whole level from a manifest entry. The path is used as the level name and
        /// resolved to the content asset, and every item is created with the shared
        /// MaterialShader30 effect.
        /// </summary>
        public void LoadLevel(GlasshouseLevelManifestItem level)
        {
            // Must run first: the managers are global, and without this step a second load would
            // stack its objects, lights and events on top of the previous level's.
            UnloadContent();
            Initialize();

            _random = new Random();

            _levelName = level.Path;

            _levelNode = GlasshouseEngine.ContentManager.Load<GlasshouseLevelNode>(
                Directories.GetLevelPath(_levelName));
            _effect = GlasshouseEngine.ContentManager.Load<Effect>(
                Directories.GetShaderPath("MaterialShader30"));
                           

            List<LevelItem> levelItems = _levelNode.LevelItems;
            List<CollisionItem> collisionItems = _levelNode.CollisionItems;
            List<MaterialItem> materials = _levelNode.Materials;
            List<TextureItem> textures = _levelNode.Textures;
            List<ScriptingItem> scriptingItems = _levelNode.ScriptingItems;
            List<ModelBoundingItem> bbItems = _levelNode.ModelBoundingItems;
            List<ToolTip> nodeItems = _levelNode.ToolTips;
            List<GlasshouseShared.Light> lightNodes = _levelNode.Lights;
            _startBox = _levelNode.StartBoundingBox;
            _endBox = _levelNode.EndBoundingBox;

            AudioManager.FadeOutAndStopAllSounds();

            // Debug outlines: the start box is drawn in blue and the end box in red.
            GlasshouseEngine.LineManager.AddBox(_levelNode.StartBoundingBox, Color.Blue);
            GlasshouseEngine.LineManager.AddBox(_levelNode.EndBoundingBox, Color.Red);
            // Add the main checkpoint.
            _checkpointNodes.Add(0, _levelNode.StartBoundingBox);

            // Textures are registered first because ProcessMaterialItem fetches them from
            // TextureManager by path.
            foreach (var node in textures)
                ProcessTextureItem(node);

            foreach (var node in materials)
                ProcessMaterialItem(node);

            // Level items come after materials because ProcessLevelItem looks up each material by
            // name in MaterialManager.
            foreach (var node in levelItems)
                ProcessLevelItem(node);

            // Collision items fill the death, checkpoint and collision lists. Checkpoint IDs are
            // added after key 0, which is already taken by the start box.
            foreach (var node in collisionItems)
                ProcessesCollisionItem(node);

            foreach (var node in lightNodes)
                ProcessesLight(node);

            foreach (var node in nodeItems)
                ProcessToolTip(node);

            // Clear the default bounding boxes.
            foreach (var node in bbItems)
                ClearDefaultBoundingBox(node);

            // Items for clearing will be processed first, otherwise elements will be
            // removed that have already been added.
            foreach (var node in bbItems)
                ProcessBoundingItem(node);

            // Scripting events come after all lights and objects are in _scriptableItemList, which
            // becomes ScriptingManager.ScriptedItemList below.
            foreach (var node in scriptingItems)
                ProcessScriptingItem(node);

            // Draws the debug primitives of every object in the scene graph, not just the ones
            // made here.
            foreach (GlasshouseSceneObject b in SceneGraphManager.SceneObjects)
            {
                b.DebugPrimitives(Color.Red);
            }

            // A level with no lights gets one white light at the origin, so models are still lit.
            if (LightManager.NumLights == 0)
                AddDefaultLight();

            LightManager.RandomizeLightColors();            

            ScriptingManager.ScriptedItemList = _scriptableItemList;

            // Runs last because it searches the finished scene graph for energy receivers.
            ParseLocalizedForces();
        }

        /// <summary>
        /// Adds a LocalizedForce 0.9 units above each energy-receiver object, with arguments 1.6
        /// and -6. FindAll returns a separate list, so adding forces to the scene graph during the
        /// loop does not change the collection being iterated.
        /// </summary>
        private static void ParseLocalizedForces()
        {
            List<GlasshouseSceneObject> energyReceivers = 
                SceneGraphManager.SceneObjects.FindAll(
                    delegate(GlasshouseSceneObject s)
                    {
                        return s.ModelName == "Content/"
                            + Directories.ModelDir + "Generic/Puzzle_Objects/EnergyReceiver";
                    });

            foreach (var energyReceiver in energyReceivers)
            {
                Vector3 position = energyReceiver.Position;
                position.Y += 0.9f;


                var localForce = new LocalizedForce(position, 1.6f, -6f);

                SceneGraphManager.AddObject(localForce);
            }
        }

        /// <summary>
        /// Copies a scripting item field by field into a ScriptingEvent and registers it. Items
        /// whose name contains "DEV_" are dropped unless developer commentary is on.
        /// </summary>
        private static void ProcessScriptingItem(ScriptingItem item)
        {
            // Do not continue if developer-commentary is disabled.
            if(!GlasshouseEngine.IsDeveloperCommentary
                && item.Name.Contains("DEV_")) return;

            var scriptingEvent = new ScriptingEvent();
            scriptingEvent.Name = item.Name;
            scriptingEvent.Description = item.Description; 
            scriptingEvent.Targets = item.Targets;
            scriptingEvent.PositionTargets = item.PositionTargets;
            scriptingEvent.TargetProperty = item.TargetProperty;
            scriptingEvent.StartValue = item.StartValue;
            scriptingEvent.EndValue = item.EndValue;
            scriptingEvent.Duration = item.Duration;
            scriptingEvent.Delay = item.Delay;
            scriptingEvent.TriggerSounds = item.TriggerSounds;
            scriptingEvent.ExitEvents = item.ExitEvents;
            scriptingEvent.CompleteEvents = item.OnCompleteEvents;
            scriptingEvent.EasingFunction = item.EasingFunction;
            scriptingEvent.RequiredKey = item.RequiredKey;
            scriptingEvent.RequiredLocationMin = item.RequiredLocationMin;
            scriptingEvent.RequiredLocationMax = item.RequiredLocationMax;
            // The trigger volume is the axis-aligned box spanned by the required-location corners.
            scriptingEvent.BoundingBox = new BoundingBox(scriptingEvent.RequiredLocationMin,
                scriptingEvent.RequiredLocationMax);
            scriptingEvent.IsLooping = item.IsLooping;
            scriptingEvent.IsRelative = item.IsRelative;
            // The bool flag is stored as ScriptingManager's TRUE/FALSE constants rather than as a
            // bool.
            scriptingEvent.IsEnabled = item.IsEnabled ? ScriptingManager.TRUE : ScriptingManager.FALSE;
            scriptingEvent.IsReverseLoop = item.IsReverseLoop;
            scriptingEvent.IsNeverDisabled = item.IsNeverDisabled;
            scriptingEvent.AlwaysLoopOnceStarted = item.AlwaysLoopOnceStarted;
            
            ScriptingManager.AddScriptingEvent(scriptingEvent);
        }

        /// <summary>
        /// Removes the default bounding boxes of every object whose full model path matches the
        /// item's target. LoadLevel runs this for all bounding items before ProcessBoundingItem
        /// adds any, so a target listed by several items keeps all its added boxes.
        /// </summary>
        private void ClearDefaultBoundingBox(ModelBoundingItem item)
        {
            List<GlasshouseSceneObject> objects = 
                _sceneObjects.FindAll(
                        delegate(GlasshouseSceneObject obj)
                        { return "Content/" + Directories.ModelDir + item.Target == obj.ModelName; });

            foreach (var obj in objects)
                obj.ClearBoundingBoxes();
        }

        /// <summary>
        /// Adds the item's min/max box with its rotation to every object whose model path is
        /// "Content/" + ModelDir + Target.
        /// </summary>
        private void ProcessBoundingItem(ModelBoundingItem item)
        {
            List<GlasshouseSceneObject> objects =
                _sceneObjects.FindAll(
                        delegate(GlasshouseSceneObject obj) 
                        { return "Content/" + Directories.ModelDir + item.Target == obj.ModelName; });

            foreach (var obj in objects)
                obj.AddBoundingBox(new BoundingBox(item.Min, item.Max), item.Rotation);
        }   

        /// <summary>
        /// Builds a Material on the shared effect from texture names and scalar settings, then
        /// stores it under the material's name.
        /// </summary>
        private void ProcessMaterialItem(MaterialItem material)
        {
            var m = new Material(GlasshouseEngine.ContentManager, GlasshouseEngine.Device, _effect);
           
            // Loop through each diffuse texture, add it to the material.
            // Empty strings are ignored.
            foreach (var s in material.diffuseTextures)
            {
                // Ignore empty strings.
                if (s == "") continue;
                
                // Every non-empty name overwrites DiffuseTexture, so the last non-empty entry in
                // the list is the one kept.
                m.DiffuseTexture = TextureManager.GetTexture(Directories.GetTexturePath(s)) as GlasshouseTexture;
            }

            // An empty name leaves that texture slot unset. The "as" cast yields null if the
            // manager returns another texture type.
            if (material.SpecularTexture != "")
                m.SpecularTexture =
                    TextureManager.GetTexture(Directories.GetTexturePath(material.SpecularTexture)) as GlasshouseTexture;

            if(material.DecalTexture != "")
                m.DecalTexture =
                    TextureManager.GetTexture(Directories.GetTexturePath(material.DecalTexture)) as GlasshouseTexture;

            if (material.NormalMap != "")
                m.NormalTexture =
                    TextureManager.GetTexture(Directories.GetTexturePath(material.NormalMap)) as GlasshouseTexture;

            m.SpecularPower = material.SpecularPower;
            m.SpecularIntensity = material.SpecularIntensity;
            m.TextureUReps = material.TextureRepsU;
            m.TextureVReps = material.TextureRepsV;
            m.Color = new Color(material.Color);
            MaterialManager.AddMaterial(m, material.Name);
        }

        private static void ProcessTextureItem(TextureItem texture)
        {
            TextureManager.AddTexture(Directories.GetTexturePath(texture.Name), false);
        }

        /// <summary>
        /// Turns a level light into an engine light. The position gets a w of 0, and only the type
        /// string "spotLight" switches it to a spot light.
        /// </summary>
        private void ProcessesLight(GlasshouseShared.Light node)
        {
            var position = new Vector4(node.Position.X, node.Position.Y,
                                       node.Position.Z, 0);

            var light = new Lights.Light(position, new Color(node.LightColor), node.Name);
            
            if(node.LightType == "spotLight")
                light.LightType = (int)Lights.Light.eLightType.Spot;

            // Cone angles arrive in degrees and are converted to radians for every light, whether
            // it is a spot light or not.
            light.OuterCone = MathHelper.ToRadians(node.OuterCone);
            light.InnerCone = MathHelper.ToRadians(node.InnerCone);

            LightManager.AddLight(light);
            // Makes the light reachable by name from scripting events; a later light with the same
            // name is not registered.
            AddToScriptableItemList(node.Name, light);

            GlasshouseEngine.LineManager.AddLocator(node.Position, 5, Color.White);
        }

        /// <summary>
        /// Creates the runtime object for one level item. Sentry guns are handled separately and
        /// return early; every other item becomes a GlasshouseSceneObject registered in the scene
        /// graph, the scripting table and _sceneObjects.
        /// </summary>
        private void ProcessLevelItem(LevelItem node)
        {
            // Do not continue if developer-commentary is disabled.
            if (!GlasshouseEngine.IsDeveloperCommentary
                && node.Name.Contains("DEV_")) return;

            // We have to calculate the turn direction of a Sentry Gun
            // with a Yaw/Pitch matrix.
            if (node.ModelName.Contains("SentryGun"))
            {
                // Rotation is in degrees with Y as yaw, X as pitch and Z as roll. For example, a
                // rotation of (0, 90, 0) turns Forward (0, 0, -1) into (-1, 0, 0), which becomes
                // the gun's facing direction.
                Vector3 n = Vector3.Normalize(
                    Vector3.Transform(Vector3.Forward,
                        Matrix.CreateFromYawPitchRoll(
                                MathHelper.ToRadians(node.Rotation.Y),
                                MathHelper.ToRadians(node.Rotation.X),
                                MathHelper.ToRadians(node.Rotation.Z))));

                var sg = new GlasshouseSentryGun(node.Position, n);
                sg.SentryGunBase.Rotation = new Vector3(
                                MathHelper.ToRadians(node.Rotation.X),
                                MathHelper.ToRadians(node.Rotation.Y),
                                MathHelper.ToRadians(node.Rotation.Z));
                // Sentry guns go only into SentryGunList, so bounding items and scripting events
                // cannot target them by name.
                SceneGraphManager.SentryGunList.Add(sg);
                return;
            }

            // Magnetized standard cubes use the active material and model.
            if (node.Material == "StandardCubeMaterial" && node.Magnetism > 0)
            {
                // Changes the node itself: the material and model names used from here on are the
                // active variants, for example model "X" becomes "XActive".
                node.Material = "ActiveStandardCubeMaterial";
                node.ModelName = node.ModelName + "Active";
            }

            // We must setup our models so we can load them without
            // cycling back and forth through the content pipeline.
            var model = new GlasshouseModel(node.ModelName);
            // The model is registered under its name before the scene object that uses it is
            // created.
            ModelManager.AddModel(model, node.ModelName);


            Material m = MaterialManager.GetMaterial(node.Material);

            var so = new GlasshouseSceneObject(
                node.ModelName, m,
                node.Position, _random);
            so.Rotation = new Vector3(MathHelper.ToRadians(node.Rotation.X),
                                      MathHelper.ToRadians(node.Rotation.Y),
                                      MathHelper.ToRadians(node.Rotation.Z));

            SceneGraphManager.AddObject(so);

            so.Magnetism = node.Magnetism;
            so.ShaderTechnique = node.ShaderToUse;
            so.IsShadowCasting = node.IsShadowCasting;
            so.Name = node.Name;

            if (node.ModelName.Contains("Checkpoint"))
            {
                so.SkipLighting = true;
            }


            // Picks "BoxHit1" to "BoxHit5", because Next's upper bound is exclusive. Player
            // volumes get no collision cue.
            if (!node.ModelName.Contains("PlayerVolume"))
                so.CollisionCue = "BoxHit" + _random.Next(1, 6);

            // With physics disabled, the Immovable flag from the level data is ignored. SetMass
            // below is applied in both cases.
            if (!node.PhysicsDisabled)
                so.Immovable = node.Immovable;
            else
                so.DisablePhysics();

            so.SetMass(node.Mass);

            AddToScriptableItemList(node.Name, so);

            _sceneObjects.Add(so);
        }  

        /// <summary>
        /// Keeps the first object registered under a name; later ones are not stored in the table
        /// but still exist in their managers.
        /// </summary>
        private void AddToScriptableItemList(string name, object node)
        {
            // In the case of duplicate names, simply discard the copies for now.
            if (!_scriptableItemList.ContainsKey(name))
                _scriptableItemList.Add(name, node);
        }

        /// <summary>
        /// Sorts a collision item into one of three groups. Death geometry takes priority over a
        /// checkpoint ID, a non-zero ID becomes a checkpoint, and anything else becomes rotated
        /// collision geometry. Death and checkpoint boxes ignore the item's rotation.
        /// </summary>
        private void ProcessesCollisionItem(CollisionItem node)
        {
            if (node.Checkpoint != 0 || node.DeathGeometry)
            {
                if (node.DeathGeometry)
                {
                    var b = new BoundingBox(node.Min, node.Max);
                    _deathGeometryNodes.Add(b);
                    GlasshouseEngine.LineManager.AddBox(b, Color.Red);
                    return;
                }

                if (node.Checkpoint != 0)
                {
                    ProcessCheckpoint(node);
                    return;
                }
            }
            else
            {
                // Only this branch uses the rotation. It builds a JigLibX box oriented by the
                // rotation and draws its corners in yellow.
                Box b = BoundingBoxHelper.CreateNonAABB(new BoundingBox(node.Min, node.Max), node.Rotation);
                _collisionGeometryNodes.Add(new CollisionGeometry(b));
                GlasshouseEngine.LineManager.AddBox(BoundingBoxHelper.JigLibBoxToXNACorners(b), Color.Yellow, null);
            }
        }   

        /// <summary>
        /// Stores the item's axis-aligned box under its checkpoint ID. A repeated ID throws
        /// DuplicateNameException, which stops LoadLevel.
        /// </summary>
        private void ProcessCheckpoint(CollisionItem node)
        {
            if (_checkpointNodes.ContainsKey(node.Checkpoint))
                throw new DuplicateNameException("Two checkpoints with the" +
                                                 " same ID exist!");

            var b = new BoundingBox();
            b.Min = node.Min;
            b.Max = node.Max;
            _checkpointNodes.Add(node.Checkpoint, b);
        }

        /// <summary>
        /// Builds the trigger box from the tool tip's corners and marks the tip unseen, so
        /// IsInToolTip can return it in the new level.
        /// </summary>
        private void ProcessToolTip(ToolTip node)
        {
            node.BoundingBox = new BoundingBox(node.Min,node.Max);
            node.Viewed = false;
            GlasshouseEngine.LineManager.AddBox(node.BoundingBox, Color.BlueViolet, null);
            _toolTips.Add(node);
        }

        /// <summary>
        /// Called only when no lights were loaded. The light is also registered as "DefaultLight"
        /// for scripting, unless that name is already taken.
        /// </summary>
        private void AddDefaultLight()
        {
            Vector4 position = Vector4.Zero;

            var light = new Lights.Light(position, Color.White, "DefaultLight");

            LightManager.AddLight(light);
            AddToScriptableItemList(light.Name, light);
        }

        /// <summary>
        /// Returns true on the first death box that contains the position, and as a side effect
        /// runs player one's gamepad at full vibration until TurnOffVibrate fires 1000 units later.
        /// </summary>
        public bool IsInDeathGeometry(Vector3 position)
        {
            foreach (var death in DeathGeometry)
                if (death.Contains(position) == ContainmentType.Contains)
                {
                    GamePad.SetVibration(PlayerIndex.One, 1f, 1f);
                    IntervalManager.SetTimeout(TurnOffVibrate, 1000);
                    return true;
                }

            return false;
        }

        private static void TurnOffVibrate()
        {
            GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
        }

        /// <summary>
        /// Returns the first unseen tool tip that contains the position, or null. It does not set
        /// Viewed, so the caller must set it to stop the same tip from returning.
        /// </summary>
        public ToolTip IsInToolTip(Vector3 position)
        {
            foreach (var node in _toolTips)
                if (!node.Viewed &&
                    node.BoundingBox.Contains(position) == ContainmentType.Contains)
                    return node;

            return null;
        }

        public bool IsInLevelEndGeometry(Vector3 position)
        {
            return _endBox.Contains(position) == ContainmentType.Contains;
        }

        /// <summary>
        /// Tests the box stored under the key equal to CurrentCheckpoint. For example, with start
        /// box plus checkpoints 1 and 2, Count is 3, so indexes 0 to 2 are tested and 3 returns
        /// false.
        /// </summary>
        public bool IsInNextCheckpoint(Vector3 position)
        {
            if (_currentCheckpoint < 0
                || _currentCheckpoint + 1 > _checkpointNodes.Count)
                return false;

            var b = (BoundingBox)_checkpointNodes[_currentCheckpoint];
            return b.Contains(position) == ContainmentType.Contains;
        }
    }
}
