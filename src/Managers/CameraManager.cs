/*
 * Keeps a static, name-keyed registry of cameras and one active camera, shared by all code through
 * static members. Initialize creates and activates a camera named "main", and each Update advances
 * only the active camera. SetAllCamerasProjectionMatrix rebuilds every registered camera's
 * projection for a new aspect ratio and remembers it. GetCustomFrustum uses that stored ratio with
 * the active camera's view and clip planes.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using GlasshouseEngine.Cameras;
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace GlasshouseEngine.Managers
{
    public class CameraManager : GameComponent
    {
        private static Camera _camera;
        /// <summary>
        /// Non-generic, so lookups return object and need a cast back to Camera.
        /// </summary>
        private static Hashtable _cameraHashtable = new Hashtable();
        /// <summary>
        /// Zero until SetAllCamerasProjectionMatrix is first called; the one-argument
        /// GetCustomFrustum uses it.
        /// </summary>
        private static float _aspectRatio;

        public static Camera ActiveCamera
        {
            get { return _camera; }
        }
        
        public CameraManager(Game game) : base(game)
        {
            Enabled = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            ResetActiveCamera();
        }

        /// <summary>
        /// Removing the old camera first frees its name, so registering the new "main" is not
        /// skipped as a duplicate by AddCamera.
        /// </summary>
        public void ResetActiveCamera()
        {
            RemoveCamera(_camera);
            _camera = new Camera("main");
            AddCamera(_camera, _camera.Name);
            SetActiveCamera(_camera);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (Enabled)
            {
                // Only the active camera is updated; other registered cameras stay as they are.
                _camera.Update(gameTime);
            }
        }

        public static void RemoveCamera(Camera camera)
        {
            if (camera != null && _cameraHashtable.ContainsKey(camera.Name))
            {
                _cameraHashtable.Remove(camera.Name);
            }
        }

        public static void RemoveCamera(string cameraName)
        {
            if (_cameraHashtable.Contains(cameraName))
            {
                _cameraHashtable.Remove(cameraName);
            }
        }

        /// <summary>
        /// The first camera registered under a name wins; later adds with that name are silently
        /// ignored.
        /// </summary>
        public static void AddCamera(Camera newCamera, string cameraName)
        {
            if (!_cameraHashtable.Contains(cameraName))
            {
                _cameraHashtable.Add(cameraName, newCamera);
            }
        }

        public static void SetAllCamerasProjectionMatrix(float aspectRatio)
        {
            _aspectRatio = aspectRatio;
            foreach (Camera camera in _cameraHashtable.Values)
            {
                // The camera's field of view is in degrees and is converted with π/180; for
                // example, 45 becomes about 0.785 radians.
                camera.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                    camera.FieldOfView * .017453292f, aspectRatio, camera.NearPlane, camera.FarPlane);
            }
        }

        /// <summary>
        /// Unlike the cameras' own field of view, fieldOfView is passed straight to XNA and so must
        /// already be in radians. View times projection matches XNA's row-vector order.
        /// </summary>
        public static BoundingFrustum GetCustomFrustum(float fieldOfView, float aspectRatio)
        {
            Matrix projMatrix =
                Matrix.CreatePerspectiveFieldOfView(fieldOfView,
                                                    aspectRatio, ActiveCamera.NearPlane, ActiveCamera.FarPlane);
            Matrix viewMatrix = ActiveCamera.ViewMatrix;

            return new BoundingFrustum(viewMatrix * projMatrix);
        }

        public static BoundingFrustum GetCustomFrustum(float fieldOfView)
        {
            return GetCustomFrustum(fieldOfView, _aspectRatio);
        }

        /// <summary>
        /// An unknown name leaves the active camera unchanged.
        /// </summary>
        public static void SetActiveCamera(string cameraName)
        {
            if (_cameraHashtable.ContainsKey(cameraName))
            {
                SetActiveCamera(_cameraHashtable[cameraName] as Camera);
            }
        }

        /// <summary>
        /// Does not require the camera to be registered, and accepts null.
        /// </summary>
        public static void SetActiveCamera(Camera camera)
        {
            _camera = camera;
        }

        public static Camera GetActiveBaseCamera()
        {
            return _camera;
        }
    }
}
