/*
 * Places a first-person weapon model in front of the camera each frame, with physics off and no
 * force applied when it fires. GetWorldMatrix combines three effects: a barrel spin that grows by
 * SpindleRotationVelocity on every call, a vertical bob from the sine of GunSine, and a random
 * scale jitter driven by GunShake. The resulting offset is handed to the active camera, which
 * turns it into world space. Draw renders only when IsVisible is exactly 1.
 */
using System;
using GlasshouseEngine.Managers;
using GlasshouseEngine.SceneObject;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Core
{
  /// <summary>
  /// A weapon may have a main 'graphic' and a 'spindle'
  /// The spindle rotates along the Z axis based on the fire
  /// rate of the weapon and the render phases
  /// </summary>
  public class GlasshouseWeapon : GlasshouseSceneObject
  {
    // static final values
    private const float DEFAULT_GUN_Y_OFFSET = -0.5f;
    /// <summary>
    /// Bob amplitude: the gun's Y moves at most 0.010 either side of its -0.5 rest height.
    /// </summary>
    private const float WALKING_SINE_MODIFIER = 0.010f;
    private const float STANDING_SINE_MODIFIER = 0.005f;

    // members
    private Vector3 _weaponPosition = new Vector3(0.5f, DEFAULT_GUN_Y_OFFSET, 0.6f);
    private float _gunSine;
    private float _spindleRotationPosition;
    private readonly Random rShake = new Random();
    /// <summary>
    /// Static, so one attraction flag is shared by every weapon instance.
    /// </summary>
    private static bool _isAttracting;
    private float _attractSpeed = -1.0f;
    private float _repelSpeed = 5.0f;
    private float _isVisible = 1;

    // static members
    public static String PLAYER_WEAPON_NAME = "EMA2";
    public static String PLAYER_SPINDLE_NAME = "EMA2_Spindle";
    public static float MAX_AFFECT_RADIUS = 20f;

    public GlasshouseWeapon(string name,
                            Material mat)
      : base(name, mat, new Random())
    {
      // The weapon is placed purely relative to the camera, so it starts with no extra offset and
      // takes no part in physics.
      WorldOffset = Vector3.Zero;
      DisablePhysics();
    }

    #region Members

    public Vector3 WeaponPosition
    {
      get { return _weaponPosition; }
      set
      {
        _weaponPosition = value;
      }
    }

    public Vector3 WorldOffset { get; set; }

    public static bool IsAttracting
    {
      get { return _isAttracting; }
      set
      {
        _isAttracting = value;
      }
    }

    public float AttractSpeed
    {
      get { return _attractSpeed; }
      set { _attractSpeed = value; }
    }

    public float RepelSpeed
    {
      get { return _repelSpeed; }
      set { _repelSpeed = value; }
    }

    public float IsVisible
    {
      get { return _isVisible; }
      set { _isVisible = value; }
    }

    /// <summary>
    /// A gun will have a 'fire rate' determined by the default weapon profile
    /// </summary>
    public float SpindleRotationVelocity { get; set; }

    /// <summary>
    /// Weapon shake is done utilizing the player gun shake amount 
    /// </summary>
    public float GunShake { get; set; }

    /// <summary>
    /// To make the weapon look like it is performing the 'walking animation'
    /// then we will utilize some modifiers to perform a sine wave to alter 
    /// the position of the gun.  This is similar to the arm movements you
    /// sometimes may see in a 3rd person game when performing a running animation.
    /// </summary>
    public float GunSine
    {
      get { return _gunSine; }
      set { _gunSine = value; }
    }

    #endregion

    #region Virtual Overrides

    public override void Draw(GameTime gameTime, 
                              GlasshouseRenderingEngine.CurrentRenderTechnique technique,
                              int renderPhase)
    {
      // IsVisible is a float used as a flag; any value other than exactly 1 hides the weapon.
      if (_isVisible == 1)
        base.Draw(gameTime, technique, renderPhase);
    }

    public override Matrix GetWorldMatrix()
    {
      // Rotation accumulates per call rather than per unit of elapsed time, so the spin speed
      // follows how often the world matrix is requested.
      _spindleRotationPosition += SpindleRotationVelocity;
      // Example: GunSine of pi/2 gives Y = -0.5 + 0.010 = -0.49, and 3pi/2 gives -0.51.
      _weaponPosition.Y = DEFAULT_GUN_Y_OFFSET + ((float)Math.Sin(GunSine) * WALKING_SINE_MODIFIER);
      // The difference of two NextDouble values lies in (-1, 1). GunShake is divided by 11.25
      // degrees in radians (about 0.196) and then scaled by 0.025. With GunShake 0.196 the factor
      // is 1 ± up to 0.025, so the whole offset vector is scaled by between 0.975 and 1.025.
      float gunDrift = (float)((rShake.NextDouble() - rShake.NextDouble()) * (GunShake / (11.25f * 0.0174532925f)) * 0.025) + 1;

      // The Z spin comes first in the product, so under XNA's row-vector order it turns the model
      // about its own Z axis before the camera matrix places it. WorldOffset is added after the
      // drift scaling, so it is not jittered.
      return Matrix.CreateRotationZ(_spindleRotationPosition)
             * CameraManager.ActiveCamera.WeaponWorldMatrix(
               WeaponPosition*gunDrift + WorldOffset);
    }

    public override void ApplyGunForce(Vector3 gunPosition,
                                       float direction)
    {
      // Fireing this gun against an object doesn't apply force to the object.
    }

    #endregion
  }
}
