/*
 * Keeps the scene in static collections shared across the program: a node tree under Root, flat
 * lists of nodes and scene objects, localized forces and sentry guns. AddObject adds each scene
 * object to the tree and to both flat lists at once. Drawing and name lookup use the flat lists,
 * while Update, input and gun forces walk the tree. The flag set by SetEnabled controls drawing,
 * input, gun forces and the component Update, but not UpdateSentryGuns. Both the constructor and
 * Clear replace every collection with a new empty one.
 */
using System;
using System.Collections.Generic;
using GlasshouseEngine.Core;
using Microsoft.Xna.Framework;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.SceneObject.SceneGraph;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// Manages the scene graph: updating, input handling and drawing of the scene objects.
    /// </summary>
    public class SceneGraphManager : GameComponent
    {
        public static int culled;
        #region Declaration
        private static Node _root;
        private static List<SceneObjectNode> _flatNodeList;
        private static List<GlasshouseSceneObject> _flatSceneObjectList;
        private static List<LocalizedForce> _forces;
        public static float NormalizedLife;
        private static List<GlasshouseSentryGun> _sentryGunList;
        /// <summary>
        /// False until SetEnabled(true) is called, so nothing draws, updates or handles input
        /// before then.
        /// </summary>
        private static bool _drawEnabled;
        #endregion

        #region Properties

        public static Node Root
        {
            get { return _root; }
        }

        #endregion

        public SceneGraphManager(Game game)
            : base(game)
        {
            Enabled = true;
            #region Initialize
            _root = new Node();
            _flatNodeList = new List<SceneObjectNode>();
            _flatSceneObjectList = new List<GlasshouseSceneObject>();
            _forces = new List<LocalizedForce>();
            _sentryGunList = new List<GlasshouseSentryGun>();
            #endregion
        }

        /// <summary>
        /// Unlike UnloadContent, this does not call UnloadContent on the old tree. It replaces the
        /// sentry gun list as well, which UnloadContent keeps.
        /// </summary>
        internal static void Clear()
        {
            #region Create stuff again
            _root = new Node();
            _flatNodeList = new List<SceneObjectNode>();
            _flatSceneObjectList = new List<GlasshouseSceneObject>();
            _forces = new List<LocalizedForce>();
            _sentryGunList = new List<GlasshouseSentryGun>();
            #endregion
        }

        public static void SetEnabled(bool enabled)
        {
            _drawEnabled = enabled;
        }

        #region Public methods (AddObjectMethods, GetObjectMethods, Update, Draw, LoadContent)

        public static List<GlasshouseSceneObject> SceneObjects
        {
            get { return _flatSceneObjectList; }
        }


        public static List<GlasshouseSentryGun> SentryGunList
        {
            get { return _sentryGunList; }
            set { _sentryGunList = value; }
        }

        public static bool DrawEnabled
        {
            get { return _drawEnabled; }
        }

        /// <summary>
        /// Passes the same player to every gun in list order. Because this is a foreach loop, the
        /// list must not be changed during it.
        /// </summary>
        public static void UpdateSentryGuns(GameTime gameTime, GlasshousePlayer player)
        {
            foreach (var sentryGun in _sentryGunList)
            {
                sentryGun.Update(gameTime, player);
            }
        }

        /// <summary>
        /// Marks the effect parameters of every scene object for refresh. SetGraphClean below
        /// clears the same flag on each of them.
        /// </summary>
        public static void SetGraphDirty()
        {
            foreach (var sceneObj in _flatSceneObjectList)
            {
                sceneObj.IsEffectsParamsDirty = true;
            }
        }


        public static void SetGraphClean()
        {
            foreach (var sceneObj in _flatSceneObjectList)
            {
                sceneObj.IsEffectsParamsDirty = false;
            }
        }

        /// <summary>
        /// Draws in the order the objects were added, going through the flat list rather than the
        /// tree.
        /// </summary>
        public static void Draw(GameTime gameTime, GlasshouseRenderingEngine.CurrentRenderTechnique technique, int renderPhase)
        {
            if (DrawEnabled)
            {
                foreach (var sceneObj in _flatSceneObjectList)
                {
                    sceneObj.Draw(gameTime, technique, renderPhase);
                }
            }
        }

        public static void HandleInput(GameTime gameTime, InputManager input)
        {
            if (DrawEnabled)
            {
                _root.HandleInput(gameTime, input);
            }
        }

        public static void ApplyGunForce(Vector3 gunPosition, float direction)
        {
            if (DrawEnabled)
            {
                _root.ApplyGunForce(gunPosition, direction);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (DrawEnabled)
            {
                base.Update(gameTime);

                // Localized forces are updated before the tree, so objects see this frame's
                // forces.
                foreach (var force in _forces)
                {
                    force.Update(gameTime);
                }

                _root.Update(gameTime);
            }
        }

        public static void LoadContent()
        {
            _root.LoadContent();
        }

        /// <summary>
        /// Forces and both flat lists are emptied, but _root is not replaced and _sentryGunList is
        /// left as it is.
        /// </summary>
        public static void UnloadContent()
        {
            _root.UnloadContent();
            _forces.Clear();
            _flatNodeList.Clear();
            _flatSceneObjectList.Clear();
        }

        public static void AddObject(GlasshouseSceneObject newObject)
        {
            // Each object gets its own node, attached directly under the root and kept in step
            // with both flat lists.
            var node = new SceneObjectNode(newObject);
            _root.AddNode(node);
            _flatNodeList.Add(node);
            _flatSceneObjectList.Add(newObject);
        }

        public static void AddObject(LocalizedForce force)
        {
            _forces.Add(force);
        }

        /// <summary>
        /// Uses an exact Name comparison and returns the earliest added match, so duplicate names
        /// resolve to the first one. It throws when no node matches.
        /// </summary>
        internal static GlasshouseSceneObject GetObject(string sceneObjName)
        {
            SceneObjectNode data =
                _flatNodeList.Find(obj => obj.SceneObject.Name == sceneObjName);
            if (data == null)
                throw new Exception("Oh fuck GlasshouseSceneObject not found!");
            return data.SceneObject;
        }

        #endregion
    }
}
