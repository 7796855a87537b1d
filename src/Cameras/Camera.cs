/*
 * Keeps a camera's orientation as a quaternion plus running pitch, yaw and roll totals in degrees,
 * and turns them with the position into a view matrix, cached camera axes and a view direction.
 * Rotate updates both the quaternion and the totals, then calls UpdateViewMatrix. Update also
 * refreshes the two bounding frustums. WeaponWorldMatrix reads the cached axes, so it reflects the
 * pose only as of the last Rotate or Update. ProjectionMatrix is only assigned from outside, so
 * ViewFrustum carries a projection only once one is set and Update has run.
 */
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Cameras
{
    public class Camera
    {
        /// <summary>
        /// Left non-readonly because Rotate passes them by ref; changing one changes the rotation
        /// axis for every camera.
        /// </summary>
        protected static Vector3 WORLD_X_AXIS = new Vector3(1.0f, 0.0f, 0.0f);
        protected static Vector3 WORLD_Y_AXIS = new Vector3(0.0f, 1.0f, 0.0f);
        protected static Vector3 WORLD_Z_AXIS = new Vector3(0.0f, 0.0f, 1.0f);

        /// <summary>
        /// Reset copies these into the field-of-view and clip-plane fields; this class never builds
        /// a projection from them.
        /// </summary>
        public const float DEFAULT_FOVX = 65.0f;
        public const float DEFAULT_ZNEAR = 0.1f;
        public const float DEFAULT_ZFAR = 89.0f;

        private Matrix _viewMatrix;
        private Matrix _projectionMatrix;
        private float _fovx;
        private float _znear;
        private float _zfar;
        private Vector3 _xAxis;
        private Vector3 _yAxis;
        private Vector3 _zAxis;
        private Vector3 _viewDir;
        private Vector3 _position;
        private Quaternion _orientation;
        /// <summary>
        /// The totals store the negated sum of the angles passed to Rotate; pitch is held within
        /// -90 to 90.
        /// </summary>
        protected float _accumPitchDegrees;
        protected float _accumRollDegrees;
        protected float _accumYawDegrees;
        private string _name;
        private Vector3 createRotationVectorInDegrees;
        /// <summary>
        /// The position before the most recent Position set; WeaponWorldMatrix subtracts the move
        /// since then.
        /// </summary>
        private Vector3 _oldPosition;
        /// <summary>
        /// Built from a 2 x 2 orthographic box spanning depths 1 to 1000, combined with the view
        /// matrix.
        /// </summary>
        private Microsoft.Xna.Framework.BoundingFrustum _gunFrustum;
        private Microsoft.Xna.Framework.BoundingFrustum _viewFrustum;

        public Camera(string name)
        {
            Name = name;
            Reset();
        }

        public void Reset()
        {
            // The cached axes, view direction and _oldPosition keep their previous values; the
            // view matrix stays default until Rotate or Update rebuilds it.
            _viewMatrix = new Matrix();
            _projectionMatrix = new Matrix();
            // These frustums are created once here; Update only replaces their Matrix.
            _gunFrustum = new BoundingFrustum(_viewMatrix * Matrix.CreateOrthographic(2.0f, 2.0f, 1.0f, 1000.0f));
            _viewFrustum = new BoundingFrustum(_viewMatrix * _projectionMatrix);

            _fovx = DEFAULT_FOVX;
            _znear = DEFAULT_ZNEAR;
            _zfar = DEFAULT_ZFAR;

            _position = new Vector3(0.0f, 0.0f, 0.0f);
            _orientation = Quaternion.Identity;
            _accumPitchDegrees = _accumYawDegrees = _accumRollDegrees = 0.0f;
        }

        public void Update(GameTime gameTime)
        {
            // The view matrix is rebuilt first so both frustums use the current pose.
            UpdateViewMatrix();
            _gunFrustum.Matrix = _viewMatrix * Matrix.CreateOrthographic(2.0f, 2.0f, 1.0f, 1000.0f);
            _viewFrustum.Matrix = _viewMatrix * _projectionMatrix;
        }

        /// <summary>
        /// Argument order is heading = Y, pitch = X, roll = Z. The first call sends the current
        /// totals back through Rotate, whose sign flip adds their negation: a yaw total of 30
        /// becomes 30 + (-30) = 0. The second call then applies the requested angles, which are
        /// stored negated.
        /// </summary>
        public void RotateTo(Vector3 orientation)
        {
            Vector3 oldOri = CreateRotationVectorInDegrees();
            Rotate(oldOri.Y, oldOri.X, oldOri.Z);
            Rotate(orientation.Y, orientation.X, orientation.Z);
        }

        public void Rotate(float headingDegrees, float pitchDegrees, float rollDegrees)
        {
            // Inputs are negated before use, so the totals and the quaternion follow the negated
            // angles.
            headingDegrees = -headingDegrees;
            pitchDegrees = -pitchDegrees;

            rollDegrees = -rollDegrees;

            _accumPitchDegrees += pitchDegrees;
            _accumYawDegrees += headingDegrees;
            _accumRollDegrees += rollDegrees;

            // Clamp example: total pitch 80 and an input of -20 become +20, giving 100. Then pitch
            // = 90 - (100 - 20) = 10 and the total is set to 90, so only the remaining 10 degrees
            // are applied.
            if (_accumPitchDegrees > 90.0f)
            {
                pitchDegrees = 90.0f - (_accumPitchDegrees - pitchDegrees);
                _accumPitchDegrees = 90.0f;
            }
            if (_accumPitchDegrees < -90.0f)
            {
                pitchDegrees = -90.0f - (_accumPitchDegrees - pitchDegrees);
                _accumPitchDegrees = -90.0f;
            }

            float heading = MathHelper.ToRadians(headingDegrees);
            float pitch = MathHelper.ToRadians(pitchDegrees);
            float roll = MathHelper.ToRadians(rollDegrees);

            Quaternion rot;

            // Zero angles are skipped. Heading is concatenated with rot as the first operand, but
            // pitch and roll use _orientation first, so the two kinds of turn combine with the
            // existing orientation in opposite orders. Swapping the operands changes how the turns
            // compound.
            if (heading != 0.0f)
            {
                Quaternion.CreateFromAxisAngle(ref WORLD_Y_AXIS, heading, out rot);
                Quaternion.Concatenate(ref rot, ref _orientation, out _orientation);
            }
            if (pitch != 0.0f)
            {
                Quaternion.CreateFromAxisAngle(ref WORLD_X_AXIS, pitch, out rot);
                Quaternion.Concatenate(ref _orientation, ref rot, out _orientation);
            }
            if (roll != 0.0f)
            {
                Quaternion.CreateFromAxisAngle(ref WORLD_Z_AXIS, roll, out rot);
                Quaternion.Concatenate(ref _orientation, ref rot, out _orientation);
            }

            UpdateViewMatrix();
        }

        /// <summary>
        /// Virtual, so subclasses can change how the view is derived. The axes are read from the
        /// first three columns of the rotation matrix.
        /// </summary>
        protected virtual void UpdateViewMatrix()
        {
        // Construct our camera space matrix from the orientation quaternion
            Matrix.CreateFromQuaternion(ref _orientation, out _viewMatrix);

        // Extract and cache the camera axes
            _xAxis.X = _viewMatrix.M11;
            _xAxis.Y = _viewMatrix.M21;
            _xAxis.Z = _viewMatrix.M31;

        _yAxis.X = _viewMatrix.M12;
            _yAxis.Y = _viewMatrix.M22;
            _yAxis.Z = _viewMatrix.M32;

        _zAxis.X = _viewMatrix.M13;
            _zAxis.Y = _viewMatrix.M23;
            _zAxis.Z = _viewMatrix.M33;

        // Apply the translation part of the matrix. Note we need to
        // negate the camera position to ensure it moves the opposite
        // way to our camera. 
        // Note we are using our dot product operator here.
            _viewMatrix.M41 = -Vector3.Dot(_xAxis, _position); 
            _viewMatrix.M42 = -Vector3.Dot(_yAxis, _position);
            _viewMatrix.M43 = -Vector3.Dot(_zAxis, _position);

            // The view direction is the negated z axis, so the camera looks down its local -Z.
            _viewDir.X = -_zAxis.X;
            _viewDir.Y = -_zAxis.Y;
            _viewDir.Z = -_zAxis.Z;
        }

        /// <summary>
        /// Passing _position makes the later subtraction just the last move.
        /// </summary>
        public Matrix WeaponWorldMatrix(Vector3 offset)
        {
            return WeaponWorldMatrix(offset, _position);
        }

        /// <summary>
        /// The offset is in camera space: X along the x axis, Y along the y axis, Z along ViewDir.
        /// The last move is then subtracted. Example: position set from (0,0,0) to (0,0,5), zero
        /// offset, pos = position: the result is (0,0,5) - (0,0,5) = (0,0,0).
        /// </summary>
        public Matrix WeaponWorldMatrix(Vector3 offset, Vector3 pos)
        {
            Vector3 weapPos = pos;

            weapPos += (_xAxis * offset.X);
            weapPos += (_yAxis * offset.Y);
            weapPos += (ViewDir * offset.Z);
            weapPos -= (_position - _oldPosition);

            // The totals are already negated, so negating them again restores the sign of the
            // inputs. Under XNA's row-vector convention, X rotation applies first, then Y, then Z,
            // then the translation.
            return Matrix.CreateRotationX(MathHelper.ToRadians(-_accumPitchDegrees)) *
                   Matrix.CreateRotationY(MathHelper.ToRadians(-_accumYawDegrees)) *
                   Matrix.CreateRotationZ(MathHelper.ToRadians(-_accumRollDegrees)) *
                   Matrix.CreateTranslation(weapPos);
        }

        public Vector3 Position
        {
            get { return _position; }
            // Setting the same value twice makes the old and new positions equal, so the weapon
            // offset correction drops to zero.
            set { _oldPosition = _position; _position = value; }
        }

        /// <summary>
        /// X holds pitch, Y yaw and Z roll, in the negated form the totals use.
        /// </summary>
        public Vector3 CreateRotationVectorInDegrees()
        {
            return new Vector3(_accumPitchDegrees, _accumYawDegrees, _accumRollDegrees);
        }

        public Vector3 CreateRotationVectorInRadians()
        {
            return new Vector3(MathHelper.ToRadians(_accumPitchDegrees), MathHelper.ToRadians(_accumYawDegrees), MathHelper.ToRadians(_accumRollDegrees));
        }

        /// <summary>
        /// Only the totals change; the quaternion and view matrix are untouched, while the pitch
        /// clamp and WeaponWorldMatrix use the new values.
        /// </summary>
        public void SetRotationVector(Vector3 vector)
        {
            _accumPitchDegrees = vector.X;
            _accumYawDegrees = vector.Y;
            _accumRollDegrees = vector.Z;
        }

        /// <summary>
        /// Setting this leaves the totals and the view matrix unchanged until the next Rotate or
        /// Update.
        /// </summary>
        public Quaternion Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public float NearPlane
        {
            get { return _znear; }
            set { _znear = value; }
        }

        public float FarPlane
        {
            get { return _zfar; }
            set { _zfar = value; }
        }

        public float FieldOfView
        {
            get { return _fovx; }
            set { _fovx = value; }
        }

        public Matrix ViewMatrix
        {
            get { return _viewMatrix; }
        }

        public Matrix ProjectionMatrix
        {
            get { return _projectionMatrix; }
            set { _projectionMatrix = value; }
        }

        public Microsoft.Xna.Framework.BoundingFrustum GunFrustum
        {
            get { return _gunFrustum; }
        }

        public Microsoft.Xna.Framework.BoundingFrustum ViewFrustum
        {
            get { return _viewFrustum; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        /// <summary>
        /// The setter's value is overwritten by the next UpdateViewMatrix; WeaponWorldMatrix reads
        /// it through this property.
        /// </summary>
        public Vector3 ViewDir
        {
            get { return _viewDir; }
            set { _viewDir = value; }
        }
    }
}
