/*
 * Holds the settings of a point or spot light: a four-component position, colour, range, falloff,
 * cone values, and a base direction turned by Euler angles in degrees. It also caches the light's
 * distance to the active camera. Update moves a light that follows a scene object onto that
 * object, aims it along the camera's view, and refreshes DistanceToPlayer. Name meets IUniqueName.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Managers;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.Interfaces;

namespace GlasshouseEngine.Lights
{
    public class Light : IUniqueName
    {
        /// <summary>
        /// LightType is stored as an int, not this enum, so values are not checked against it.
        /// </summary>
        public enum eLightType
        {
            Point,
            Spot
        }

        Vector4 positionValue;
        Color colorValue = Color.White;
        float rangeValue = 30;
        float falloffValue = 2f;
        GlasshouseSceneObject followTarget;
        Vector3 rotation;

        /// <summary>
        /// The base direction points straight down. The Direction getter rotates it by Rotation
        /// each time it is read.
        /// </summary>
        Vector3 direction = new Vector3(0, -1, 0);
        /// <summary>
        /// By default the outer cone value is larger than the inner one.
        /// </summary>
        float outerCone = 0.75f;
        float innerCone = 0.25f;
        int lightType;

        /// <summary>
        /// Written only by Update, so it reflects the camera position at the last call.
        /// </summary>
        float distanceToPlayer = 0;

        string _name;

        public float DistanceToPlayer
        {
            get { return distanceToPlayer; }
            set { distanceToPlayer = value; }
        }

        /// <summary>
        /// The shorter constructors default to white and an empty name.
        /// </summary>
        public Light(Vector4 initialPosition)
            : this(initialPosition, Color.White, "")
        {
        }

        public Light(Vector4 initialPosition, Color lightColor)
            : this(initialPosition, lightColor, "")
        {
        }

        public Light(Vector4 initialPosition, Color lightColor, string name)
        {
            Position = initialPosition;
            Color = lightColor;
            Name = name;
        }

        public Vector4 Position
        {
            get
            {
                return positionValue;
            }
            set
            {
                positionValue = value;
            }
        }

        /// <summary>
        /// The getter drops w. The setter always writes w = 1, while Update's follow path writes w
        /// = 0.
        /// </summary>
        public Vector3 VectorPosition
        {
            get
            {
                return new Vector3(positionValue.X, positionValue.Y, positionValue.Z);
            }
            set
            {
                positionValue = new Vector4(value, 1);
            }
        }

        public Color Color
        {
            get
            {
                return colorValue;
            }
            set
            {
                colorValue = value;
            }
        }

        public float Range
        {
            get
            {
                return rangeValue;
            }
            set
            {
                rangeValue = value;
            }
        }

        public float Falloff
        {
            get
            {
                return falloffValue;
            }
            set
            {
                falloffValue = value;
            }
        }

        public GlasshouseSceneObject FollowTarget
        {
            get
            {
                return followTarget;
            }
            set
            {
                followTarget = value;
            }
        }

        /// <summary>
        /// The getter applies yaw from Rotation.Y, pitch from X and roll from Z, all in degrees, to
        /// the stored base direction. The setter stores a new base direction unrotated, so with a
        /// nonzero Rotation, reading it back returns a rotated vector.
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                Matrix mat = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y),
                    MathHelper.ToRadians(rotation.X),
                    MathHelper.ToRadians(rotation.Z));

                return Vector3.Transform(direction, mat);
            }
            set
            {
                direction = value;
            }
        }

        public float OuterCone
        {
            get
            {
                return outerCone;
            }
            set
            {
                outerCone = value;
            }
        }

        public float InnerCone
        {
            get
            {
                return innerCone;
            }
            set
            {
                innerCone = value;
            }
        }

        public int LightType
        {
            get
            {
                return lightType;
            }
            set
            {
                lightType = value;
            }
        }

        /// <summary>
        /// The Vector3 form uses 0 to 1 channels, and the setter goes through the Color property.
        /// </summary>
        public Vector3 VectorColor
        {
            get
            {
                return colorValue.ToVector3();
            }
            set
            {
                Color = new Color(value);
            }
        }

        #region Update
        /// <summary>
        /// Needs CameraManager.ActiveCamera to be set. A followed light copies the target's
        /// position with w = 0 and takes the camera's view direction as its base direction.
        /// </summary>
        public void Update()
        {
            if (FollowTarget != null)
            {
                Position = new Vector4(FollowTarget.Position, 0);
                Direction = CameraManager.ActiveCamera.ViewDir;
            }

            // The distance uses only x, y and z, measured to the camera rather than to a player
            // object.
            distanceToPlayer = Vector3.Distance(VectorPosition, CameraManager.ActiveCamera.Position);
        }
        #endregion

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Vector3 Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }


    }
}
