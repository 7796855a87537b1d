/*
 * Runs a first-person player controller. The constructor and CreateWeapon build the player volume,
 * weapon and spindle. Each frame, Update rebuilds the list of collision boxes from the level and
 * scene objects, then moves the camera and audio listener. HandleInput reads those boxes and the
 * frame scale Update computed, and uses them for ground snapping, jumping and sliding along walls.
 * It then pushes the final position into the physics body and drives gun, crouch and footstep
 * handling. _actualWorldPosition is the position that counts; the scene object is only placed from
 * it. CreateWeapon must run before Update or HandleInput, since both dereference Weapon and
 * WeaponSpindle.
 */
using System;
using System.Collections.Generic;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Managers;
using GlasshouseEngine.SceneObject;
using GlasshouseEngine.Events;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Helpers;
using GlasshouseShared;
using Microsoft.Xna.Framework.Input;
using GlasshouseEngine.Models;
using GlasshouseEngine.Settings;

namespace GlasshouseEngine.Core
{
	public class GlasshousePlayer
	{
		/// <summary>
		/// Also the starting Y of the player body, and twice JUMP_READY_DIST.
		/// </summary>
		public const int PLAYER_HEIGHT = 5;
		public static string PLAYER_VOLUME_NAME = "PlayerVolume";
		public static string PLAYER_WEAPON_NAME = "PlayerWeapon";
		private const float PLAYER_MASS = 10f;
		private const float BLINDNESS_THRESHOLD = 0.5f;
		private const float WALL_COLLISION_DIST = 0.5f;
		private const float COLLISION_SELECTION_THRESH = 1.5f;
		private const float CROUCH_OFFSET = 3.5f;
		private const float CROUCH_DIST = 1f;
		private const float HOVER_OVER_DIST = 0.25f;
		/// <summary>
		/// 2.5 units: the player counts as grounded within this distance of the ground, and it is
		/// added to a ground height to get standing height.
		/// </summary>
		private const float JUMP_READY_DIST = PLAYER_HEIGHT / 2f;
		/// <summary>
		/// Frame length at which _fpsScale is 1; a 16 ms frame gives a scale of 2, doubling every
		/// per-frame step.
		/// </summary>
		private const float IDEAL_TIMESTEP_MS = 8f;
		/// <summary>
		/// Compared with milliseconds summed in Update; each time the sum passes it, one life point
		/// is restored.
		/// </summary>
		private const int REGENERATION_INTERVAL = 10;
		/// <summary>
		/// About 0.196; HandleGunInput clamps the spindle velocity to plus or minus this value.
		/// </summary>
		public const float MAX_SPINDLE_VEL = (0.0625f * (float)Math.PI);
		/// <summary>
		/// Multiplied into the spindle velocity on every HandleGunInput call, so the spin fades
		/// when neither gun button is held.
		/// </summary>
		private const float GUN_DECELERATION = 0.97f;
		/// <summary>
		/// Gun textures EMADiffuse0 to EMADiffuse3; the texture frame index is taken modulo this
		/// count.
		/// </summary>
		private const int MAX_GUN_TEXTURE_FRAMES = 4;
		private const int MIN_GUN_TEXTURE_FRAMES = 0;

		private readonly GlasshouseGame _game;

		private float _fpsScale;
		/// <summary>
		/// Scratch vector holding the horizontal direction from a test ray origin to the closest
		/// box point. ScaleByCollisions reuses it for the wall push after ScaleSingleCollision
		/// returns.
		/// </summary>
		private Vector3 _garbageVector = Vector3.Zero;
		/// <summary>
		/// The four corner ray origins used by GetClosestRayIntersection. The array is static, so
		/// every call on any instance overwrites the same entries.
		/// </summary>
		private readonly static Vector3[] cacheIntersect = new Vector3[4] { new Vector3(), new Vector3(), new Vector3(), new Vector3() };
		private static Ray _testRay = new Ray();
		/// <summary>
		/// The standing bounding box. It is shrunk for crouching and restored on standing up.
		/// </summary>
		private BoundingBox _originalBoundingBox;
		/// <summary>
		/// While a crouch or stand tween runs, HandleCrouching starts no new transition.
		/// </summary>
		private bool _crouchTweenActive;
		private bool _isCrouched;
		private bool _isFootstepReady = true;
		private readonly Random _footstepRandom = new Random();
		private bool _inAir;
		/// <summary>
		/// Starts true so that not pressing either gun button on the first frames plays no
		/// power-down sound.
		/// </summary>
		private bool isPowerDownPlaying = true;
		private bool isPowerUpPlaying;
		private AudioManager.Cue3D EMA_Loop;
		private int gunTextureFrame;
		private readonly List<Box> _collGeomBoxes;
		private readonly List<Box> _sceneObjBoxes;
		/// <summary>
		/// The union of the level boxes and scene-object boxes, rebuilt by every Update.
		/// </summary>
		private readonly List<Box> _allCollBoxes;
		private int playerLife = 100;
		/// <summary>
		/// Life at or below this ends the player in ApplyDamage: life 15 hit for 5 drops to 10 and
		/// kills.
		/// </summary>
		private int BULLET_DEATH_THRESH = 10;
		/// <summary>
		/// Vertical motion carried across HandleInput calls and written into the movement vector's
		/// Y.
		/// </summary>
		private float yVeloc;
		private Vector3 _actualWorldPosition;
		private float _regenerationTimer;

		#region Properties
		/// <summary>
		/// Reads the scene object, which ApplyMovementVector places HOVER_OVER_DIST above
		/// _actualWorldPosition. The setter writes both positions so they agree until the next
		/// move.
		/// </summary>
		public Vector3 Position
		{
			get { return PlayerSceneObject.Position; }
			set { PlayerSceneObject.Position = _actualWorldPosition = value; }
		}

		public bool IsAlive { get; set; }

		public GlasshouseSceneObject PlayerSceneObject { get; set; } // USES PLAYER_VOLUME_NAME.
		public GlasshouseWeapon Weapon { get; private set; } // USES PLAYER_WEAPON_NAME.
		public GlasshouseWeapon WeaponSpindle { get; set; } // USES PLAYER_SPINDLE_NAME.

		public bool CanJump { get; set; }
		public Vector3 CameraPosition { get; set; }
		public bool NoClipping { get; set; }
		public List<Box> AllColBox { get { return _allCollBoxes; } }
		public int PlayerLife
		{
			get { return playerLife; }
		}

		public bool IsCrouched
		{
			get { return _isCrouched; }
		}
		#endregion

		public event EventHandler<EventArgs> PlayerDied;
		public event EventHandler<SingleFloatEventArgs> PlayerBlinded;

		/// <summary>
		/// Registers the player volume model, places the body at (0, PLAYER_HEIGHT, 0) with mass 10
		/// and preloads gun textures. The weapon is created separately by CreateWeapon.
		/// </summary>
		public GlasshousePlayer(GlasshouseGame game)
		{
			_game = game;

			IsAlive = true;
			CanJump = true;

			_collGeomBoxes = new List<Box>();
			_sceneObjBoxes = new List<Box>();
			_allCollBoxes = new List<Box>();

			// Create the player character.
			GlasshouseModel playerModel = new GlasshouseModel(Directories.GetModelPath(PLAYER_VOLUME_NAME));
			ModelManager.AddModel(playerModel, PLAYER_VOLUME_NAME);

			PlayerSceneObject = new GlasshouseSceneObject(PLAYER_VOLUME_NAME,
				MaterialManager.DefaultMaterial,
				new Vector3(0f, PLAYER_HEIGHT, 0f),
				new MaterialProperties(0.0f, 0.0f, 0.0f),
				new Random());
			PlayerSceneObject.SetMass(PLAYER_MASS);
			PlayerSceneObject.Body.AllowFreezing = false; // Any chance that we make the player mobile, the rigid body shouldn't freeze.

			// The bounding box now defines more than collisions with other items.
			// This defines actual player movement within the game world.
			_originalBoundingBox = PlayerSceneObject.GetDefaultBoundingBox();

			LoadGunTextures();
		}

		/// <summary>
		/// Requests each texture frame that UpdateGunTextureFrame later selects by index; the
		/// returned textures are not kept here.
		/// </summary>
		private void LoadGunTextures()
		{
			for (int i = 0; i < MAX_GUN_TEXTURE_FRAMES; i++)
			{
				TextureManager.GetTexture(Directories.GetTexturePath("EMADiffuse" + i));
			}
		}

		// Construct the weapon.
		public void CreateWeapon()
		{
			// Models are added to ModelManager only if not already registered. Each call still
			// builds new weapon objects and adds them to the scene graph.
			if (!ModelManager.ModelExists(PLAYER_WEAPON_NAME))
			{
				var weaponModel = new GlasshouseModel(Directories.GetModelPath(GlasshouseWeapon.PLAYER_WEAPON_NAME));
				ModelManager.AddModel(weaponModel, PLAYER_WEAPON_NAME);
			}
			Weapon = new GlasshouseWeapon(PLAYER_WEAPON_NAME, MaterialManager.EMATexture);
			Weapon.IsShadowCasting = false;

			if (!ModelManager.ModelExists(GlasshouseWeapon.PLAYER_SPINDLE_NAME))
			{
				var spindleModel = new GlasshouseModel(Directories.GetModelPath(GlasshouseWeapon.PLAYER_SPINDLE_NAME));
				ModelManager.AddModel(spindleModel, GlasshouseWeapon.PLAYER_SPINDLE_NAME);
			}
			WeaponSpindle = new GlasshouseWeapon(GlasshouseWeapon.PLAYER_SPINDLE_NAME, MaterialManager.EMATexture);
			WeaponSpindle.IsShadowCasting = false;

			SceneGraphManager.AddObject(Weapon);
			SceneGraphManager.AddObject(WeaponSpindle);
		}

		private Vector3 _movementVector;
		private Vector3 _unscaledMovementVector; // Initially created for GlasshouseSentryGun; no scaling is done on this vector!

		#region UPDATE
		/// <summary>
		/// Per-frame upkeep: frame scale, life regeneration, collision box lists, platform carry,
		/// camera placement and listener placement, in that order.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			// Account for different framerates.
			_fpsScale = (float)gameTime.ElapsedGameTime.TotalMilliseconds / IDEAL_TIMESTEP_MS;
			_regenerationTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (_regenerationTimer > REGENERATION_INTERVAL)
			{
				// The timer resets to zero rather than subtracting the interval, so at most one
				// point is regained per call.
				_regenerationTimer = 0f;
				RegenerateLife();
			}
			// Life of 0 to 100 mapped to 0 to 1.
			SceneGraphManager.NormalizedLife = (float)playerLife / 100f;

			WeaponSpindle.IsVisible = Weapon.IsVisible;

			UpdateCollisionList(_collGeomBoxes, _game.Level.CollisionGeometry);
			UpdateCollisionList(_sceneObjBoxes, SceneGraphManager.SceneObjects);

			// The combined list is rebuilt after both source lists so that ground and wall tests
			// in HandleInput see this frame's boxes.
			AllColBox.Clear();
			AllColBox.AddRange(_collGeomBoxes);
			AllColBox.AddRange(_sceneObjBoxes);

			//Fix player pos if standing on a moving platform
			var underPlayer = GetObjectBelowPlayer(_actualWorldPosition, _sceneObjBoxes);
			if (underPlayer != null)
			{
				AddPlatformMotionToPlayer(underPlayer);
			}

			// CameraPosition is the offset animated by the crouch tween: 0 when standing,
			// -CROUCH_DIST when crouched.
			CameraManager.ActiveCamera.Position = _actualWorldPosition + CameraPosition;

			UpdateAudioLocation();
		}

		/// <summary>
		/// Zeroes the vertical input while airborne, so a jump can only start from the ground.
		/// Horizontal input is multiplied by the mass of 10.
		/// </summary>
		private Vector3 ScaleMovementVector(Vector3 movementVec)
		{
			// Allow the player to move in the air slightly.
			if (!CanJump)
				movementVec.Y = 0;

			movementVec.X *= PLAYER_MASS;
			movementVec.Z *= PLAYER_MASS;

			return movementVec;
		}

		public Vector3 LastMovementVector
		{
			get
			{
				return _unscaledMovementVector;
			}
		}

		/// <summary>
		/// Steps: scale the input, find the ground height, settle toward standing height, decide on
		/// a jump, trim the motion against nearby boxes, then apply it.
		/// </summary>
		public void HandleInput(InputManager input)
		{
			_unscaledMovementVector = input.GetMovementVector();
			
			// Scale the movement vector.
			_movementVector = ScaleMovementVector(_unscaledMovementVector);

			if (NoClipping)
			{
				// No-clip mode skips every ground and wall test.
				ApplyMovementVector(input, _movementVector / 200f * _fpsScale);
				return;
			}

			//Check if near enough to the ground to be able to jump, and if the position will be changed
			float distanceToGround = DistanceToGround(_actualWorldPosition, AllColBox);
			// The height of the top surface below the player plus 2.5, which is the Y the player
			// should stand at.
			float heightToSnap = GetHeightOfNearest(_actualWorldPosition, AllColBox) + JUMP_READY_DIST;

			// Grounded. A landing after a jump, where CanJump is still false, triggers the pad
			// rumble and the landing step sound.
			if (distanceToGround <= JUMP_READY_DIST)
			{
				if (_inAir)
					OnPlayerCollision();
				_inAir = false;

				//On landing anim
				if (!CanJump)
				{
					if (Managers.InputManager.isUsingController)
					{
						GamePad.SetVibration(PlayerIndex.One, 1f, 1f);
                        // Stops the rumble after 150 ms.
                        IntervalManager.SetTimeout(TurnOffVibrate, 150);
                    }

					AudioManager.Play3DCue("Step2", PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
				}

				//Can jump
				CanJump = true;
			}
			else
				_inAir = true;

			//Snap to ground
			if (heightToSnap <= _actualWorldPosition.Y)
				yVeloc -= 0.3f * _fpsScale;
			else if (heightToSnap > _actualWorldPosition.Y)
				_actualWorldPosition.Y += 0.1f;

			// Snaps to the target when within 0.1. Above the target, the branch before this
			// subtracts 0.3 times the scale from yVeloc as gravity; below it, Y rises 0.1 per
			// call.
			if (Math.Abs(heightToSnap - _actualWorldPosition.Y) < 0.1f)
			{
				_actualWorldPosition.Y = heightToSnap;
				yVeloc = 0f;
			}


			//Precheck position to see if your new position will change the ground
			float futureHeight = GetHeightOfNearest(_actualWorldPosition + (_movementVector / 200f * _fpsScale), AllColBox) + JUMP_READY_DIST;

			// Together with the next line, this test reduces to futureHeight - Y >
			// distanceToGround. For example, at Y 7.5 with ground distance 2.5, a ledge ahead
			// giving futureHeight 13 yields 5.5 > 2.5, so vertical speed is cancelled and no jump
			// starts.
			float currentHeightDiff = futureHeight - (heightToSnap + _actualWorldPosition.Y - JUMP_READY_DIST);
			float heightDiffToSnapOff = JUMP_READY_DIST + (distanceToGround - heightToSnap);

			// If future position has us lose our footing
			if (currentHeightDiff > heightDiffToSnapOff)
				yVeloc = 0f;
			// Else if we may jump do so
			else if (CanJump && _movementVector.Y > 0 && CanUncrouch())
			{
				// Do jump
				CanJump = false;
				// With gravity removing 0.3 times the scale per call, upward speed at scale 1
				// lasts about 20 calls.
				yVeloc = 6f * _fpsScale;
				AudioManager.Play3DCue("Jump2", PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
			}

			_movementVector.Y = yVeloc;
			// Input X of 1 becomes 10 after the mass scaling and 0.05 units per frame at scale 1.
			Vector3 motionVector = _movementVector / 200f * _fpsScale; // 200f is so that move speed feels the same!

			// Boxes are selected around the predicted position, not the current one. The selection
			// uses the value GetSqDistanceToPoint returns, compared with 1.5.
			var nearestBoxes = NearestBoxes(_actualWorldPosition + motionVector, AllColBox, COLLISION_SELECTION_THRESH);
			_movementVector = ScaleByCollisions(_movementVector, nearestBoxes);

			ApplyMovementVector(input, _movementVector / 200f * _fpsScale);
		}

        /// <summary>
        /// Scheduled by the landing rumble in HandleInput.
        /// </summary>
        private static void TurnOffVibrate() {
            GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
        }

		/// <summary>
		/// One nearby box, its closest point to the tested position, and the distance value
		/// NearestBoxes computed.
		/// </summary>
		internal struct BoxCollisionData
		{
			public Vector3 ClosestBoxPoint;
			public float Distance;
			public Box Box;
		}

		// Given a movement vector, scale the vector such that the player does
		// not navigate inside another box. 
		private Vector3 ScaleByCollisions(Vector3 movementVec, IEnumerable<BoxCollisionData> nearestBoxes)
		{
			foreach (var collData in nearestBoxes)
			{
				Vector3 collisionPoint;

				//Shooting a ray at the player's "knees"
				Vector3 testPos = _actualWorldPosition; testPos.Y -= 2.3f;

				_garbageVector.Y = 0;
				_garbageVector.X = collData.ClosestBoxPoint.X - testPos.X;
				_garbageVector.Z = collData.ClosestBoxPoint.Z - testPos.Z;
				var testRay = new Ray(testPos, _garbageVector);

				bool unchanged;
				Vector3 tempMovementVec = ScaleSingleCollision(movementVec, collData, testRay, out unchanged);

				if (!unchanged)
				{
					movementVec = tempMovementVec;

					// This stops the player as he approaches very closely to a wall.
					if (collData.Distance < WALL_COLLISION_DIST)
						movementVec += -_garbageVector * PLAYER_MASS;
				}
				else
				{
					//Shooting a ray at the player's eye level if above didn't work out
					testPos = _actualWorldPosition;
					// The eye ray follows the crouch offset, so it starts 1 unit lower while
					// crouched.
					testPos.Y += CameraPosition.Y;

					_garbageVector.Y = 0;	
					_garbageVector.X = collData.ClosestBoxPoint.X - testPos.X;
					_garbageVector.Z = collData.ClosestBoxPoint.Z - testPos.Z;

					testRay.Position = testPos;
					testRay.Direction = _garbageVector;

					tempMovementVec = ScaleSingleCollision(movementVec, collData, testRay, out unchanged);

					if (!unchanged)
					{
						movementVec = tempMovementVec;

						// This stops the player as he approaches very closely to a wall.
						if (collData.Distance < WALL_COLLISION_DIST)
							movementVec += -_garbageVector * PLAYER_MASS;
					}
				}
			}

			return movementVec;
		}

		// ScaleSingleCollision
		private static Vector3 ScaleSingleCollision(Vector3 movementVec, BoxCollisionData coll, Ray r, out bool unchanged)
		{
			Vector3 collNormal;
			BoundingBoxHelper.BoxIntersectsRay(coll.Box, r, out collNormal);

			if (collNormal == Vector3.Zero)
			{
				unchanged = true;
				return collNormal;
			}

			// I figure out the inverse of the collision normal.
			Vector3 invNormal = Vector3.One - GlasshouseMathHelper.AbsVector3(collNormal);

			float result;
			Vector3.Dot(ref movementVec, ref collNormal, out result);
			if (result < 7.5f)
			{
				movementVec *= invNormal;
			}

			unchanged = false;
			return movementVec;
		}

		/// <summary>
		/// Moves the position that counts, bobs the gun, resets the physics body onto that
		/// position, then runs sound, gun, crouch and orientation upkeep.
		/// </summary>
		private void ApplyMovementVector(InputManager input, Vector3 movementVec)
		{
			_actualWorldPosition = _actualWorldPosition + movementVec;

			if (movementVec.X != 0 || movementVec.Z != 0)
			{
				// The bob advances 0.1 per call while moving horizontally and 0.01 while standing
				// still.
				Weapon.GunSine += gunSineMod;
				WeaponSpindle.GunSine += gunSineMod;
			}
			else
			{
				Weapon.GunSine += gunSineMod * 0.1f;
				WeaponSpindle.GunSine += gunSineMod * 0.1f;
			}

			// Forces and velocity changes are cleared before the body is placed, so only this
			// call's impulse acts on it.
			PlayerSceneObject.Body.ClearForces();
			PlayerSceneObject.Body.ClearVelChanged();
			PlayerSceneObject.Position = new Vector3(_actualWorldPosition.X, _actualWorldPosition.Y + HOVER_OVER_DIST, _actualWorldPosition.Z);
			PlayerSceneObject.Body.ApplyBodyImpulse(movementVec);

			HandleMovementSounds(movementVec);
			HandleGunInput(input);
			HandleCrouching(input);

			TendTowardsUpright();

			// A static flag, shared by every weapon.
			GlasshouseWeapon.IsAttracting = input.IsUsingGravityTowards();
		}
		#endregion

		#region COLLISION
		// Returns the boxes that lie within the threshold of the position.
		private static List<BoxCollisionData> NearestBoxes(Vector3 position, IEnumerable<Box> boxes, float thresh)
		{
			var sList = new List<BoxCollisionData>();

			var dest = default(Vector3);
			foreach (var c in boxes)
			{
				float distance = c.GetSqDistanceToPoint(ref dest, position);
				if (distance < thresh)
				{
					var b = new BoxCollisionData()
						{ Box = c, ClosestBoxPoint = dest, Distance = distance };
					sList.Add(b);
				}
			}
			return sList;
		}

		// Returns the distance to the nearest piece of ground.
		private static float DistanceToGround(Vector3 testPos, IEnumerable<Box> boxes)
		{
			var minimumY = float.MaxValue;
			foreach (Box c in boxes)
			{
				// the ray doesn't "scan" over the entire box.
				float? result = GetClosestRayIntersection(c, testPos, Vector3.Down);
				minimumY = GetLowest(result, minimumY);
			}
			return minimumY;
		}

		/// <summary>
		/// Ignores null and exactly zero, so a ray starting on a surface does not count as a hit.
		/// </summary>
		public static float GetLowest(float? val, float threshold)
		{
			if (val != null && val < threshold && val != null && val != 0)
			{
				return (float)val;
			}
			return threshold;
		}

		/// <summary>
		/// Goes through boxes and finds the lowest intersection below the player.
		/// </summary>
		/// <param name="testPos">The position of the player.</param>
		/// <param name="boxes">			Boxes to test.</param>
		/// <returns>The nearest box below the player.</returns>
		private Box GetObjectBelowPlayer(Vector3 testPos, IEnumerable<Box> boxes)
		{
			float minimumY = float.MaxValue;
			Box nearest = null;
			foreach (Box c in boxes)
			{
				float? result = GetClosestRayIntersection(c, testPos, Vector3.Down);
				if (result != null)
				{
					if (result < minimumY && result != null && result != 0)
					{
						minimumY = (float)result;
						nearest = c;
					}
				}
			}

			return nearest;
		}

		/// <summary>
		/// Returns the Y of the top of the nearest box below testPos, or 0 when none qualifies. A
		/// box counts only if a ray cast upward from (X, -Y, Z) hits it at a distance r with r - Y
		/// below the player's Y, lowered by 1 when crouched.
		/// </summary>
		public float GetHeightOfNearest(Vector3 testPos, List<Box> boxes)
		{
			Vector3 invertTestPos = new Vector3(testPos.X, -testPos.Y, testPos.Z);

			float minimumY = float.MaxValue;
			float snapToHeight = 0f;

			Vector3 pos = _actualWorldPosition;
			if (IsCrouched)
				pos.Y -= CROUCH_DIST;

			

			foreach (Box c in boxes)
			{
				float? result = GetClosestRayIntersection(c, testPos, Vector3.Down);
				if (result != null)
				{
					if (result < minimumY && result != null && result != 0)
					{
						//Test direction
						float? resultInvert = GetClosestRayIntersection(c, invertTestPos, Vector3.Up);
						if (resultInvert != null)
						{
							if (resultInvert + invertTestPos.Y < pos.Y)
							{
								minimumY = (float)result;
								// A hit 2 below testPos.Y = 9 gives a snap height of 7.
								snapToHeight = testPos.Y - (float)result;
							}
						}
					}
				}
			}
			return snapToHeight;
		}

		/// <summary>
		/// Checks whether there is room above the player to stand up.
		/// </summary>
		private bool CanUncrouch()
		{
			// With CameraPosition.Y at -1 while crouched, the test direction is (0, 2, 0).
			var motion = new Vector3(0, 1f - CameraPosition.Y, 0f);
			return !IsForwardCollision(motion, AllColBox);
		}

		/// <summary>
		/// Casts four parallel rays from the corners of a 1 by 1 square centred on rayPosition and
		/// returns the smallest nonzero hit distance, or null if every ray misses.
		/// </summary>
		public static float? GetClosestRayIntersection(Box box, Vector3 rayPosition, Vector3 rayDirection)
		{
			cacheIntersect[0] = SetVector3(cacheIntersect[0], rayPosition.X + WALL_COLLISION_DIST, rayPosition.Y, rayPosition.Z + WALL_COLLISION_DIST);
			cacheIntersect[1] = SetVector3(cacheIntersect[1], rayPosition.X + WALL_COLLISION_DIST, rayPosition.Y, rayPosition.Z - WALL_COLLISION_DIST);
			cacheIntersect[2] = SetVector3(cacheIntersect[2], rayPosition.X - WALL_COLLISION_DIST, rayPosition.Y, rayPosition.Z + WALL_COLLISION_DIST);
			cacheIntersect[3] = SetVector3(cacheIntersect[3], rayPosition.X - WALL_COLLISION_DIST, rayPosition.Y, rayPosition.Z - WALL_COLLISION_DIST);

			float minimumY = float.MaxValue;
			foreach (Vector3 vec in cacheIntersect)
			{
				_testRay.Position = vec;
				_testRay.Direction = rayDirection;

				float? result = BoundingBoxHelper.BoxIntersectsRay(box, _testRay);
				minimumY = GetLowest(result, minimumY);
			}
			if (minimumY != float.MaxValue)
				return minimumY;
			return null;
		}

		/// <summary>
		/// Vector3 is a struct, so the changed copy is returned and the caller must store it back.
		/// </summary>
		private static Vector3 SetVector3(Vector3 vec, float x, float y, float z)
		{
			vec.X = x;
			vec.Y = y;
			vec.Z = z;

			return vec;
		}

		/// <summary>
		/// Reports a hit closer than 1 along motionVector from the player's position, lowered by 1
		/// when crouched.
		/// </summary>
		private bool IsForwardCollision(Vector3 motionVector, IEnumerable<Box> boxes)
		{
			//Get position
			Vector3 pos = _actualWorldPosition;
			if (IsCrouched)
				pos.Y -= CROUCH_DIST;

			_testRay.Position = pos;
			_testRay.Direction = motionVector;

			foreach (Box c in boxes)
			{
				float? result = GetClosestRayIntersection(c, pos, motionVector);
				if (result != null && result < 1f && result != null)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Adds the per-frame PositionDelta of each enabled, non-magnetised scene object whose skin
		/// primitive compares equal to the platform box. A platform therefore carries the player
		/// only when its Magnetism is 0.
		/// </summary>
		private void AddPlatformMotionToPlayer(Box platform)
		{
			//Find non magnetized
			foreach (GlasshouseSceneObject obj in SceneGraphManager.SceneObjects)
			{
				if (obj.Body.IsBodyEnabled)
				{
					for (int p = 0; p < obj.Skin.NumPrimitives; p++)
					{
						if (obj.Magnetism == 0 && obj.Skin.GetPrimitiveNewWorld(p) == platform)
						{
							_actualWorldPosition += obj.PositionDelta;
						}
					}
				}
			}
		}

		/// <summary>
		/// Every element of source is cast to ICollidable, so any other element type throws
		/// InvalidCastException. Items whose box list is null are skipped.
		/// </summary>
		private static void UpdateCollisionList(List<Box> listToUpdate, System.Collections.IList source)
		{
			listToUpdate.Clear();

			foreach (ICollidable icollidable in source)
			{
				List<Box> boxes = icollidable.CollisionBoxes;
				if (boxes != null)
					listToUpdate.AddRange(boxes);
			}
		}

		private void OnPlayerCollision()
		{
		}

		/// <summary>
		/// Sets IsAlive false before raising PlayerDied, so handlers see the player as dead.
		/// </summary>
		public void KillPlayer()
		{
			IsAlive = false;
			AudioManager.Play3DCue("Death", PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);

			if (PlayerDied != null)
			{
				PlayerDied(this, EventArgs.Empty);
			}
		}
		// Changes the play of the blindness effect.
		public void BlindPlayer(float blindness)
		{
			if (PlayerBlinded != null)
			{
				PlayerBlinded(this, new SingleFloatEventArgs(blindness));
			}
		}

		/// <summary>
		/// Plays Step1, Step2 or Step3 at random, only while on the ground and after the previous
		/// step has finished.
		/// </summary>
		private void HandleMovementSounds(Vector3 movementVector)
		{
			// Play sounds
			if (movementVector.X != 0 || movementVector.Z != 0)
			{
				if (CanJump && _isFootstepReady)
				{
					_isFootstepReady = false;
					var Step = AudioManager.Play3DCue("Step" + (_footstepRandom.Next(3) + 1), PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
					Step.SoundComplete += onSoundComplete;
				}
			}
		}

		/// <summary>
		/// Unsubscribes first so each cue releases its handler once, then allows the next footstep.
		/// </summary>
		void onSoundComplete(object sender, EventArgs e)
		{
			var sound = (AudioManager.Cue3D)sender;
			sound.SoundComplete -= onSoundComplete;

			_isFootstepReady = true;
		}

		/// <summary>
		/// Attraction takes priority over repulsion. Each held frame adds plus or minus 0.005 to
		/// the spin after the 0.97 decay, and the result is clamped.
		/// </summary>
		private void HandleGunInput(InputManager input)
		{
			_spindleRotVel *= GUN_DECELERATION;
			if (input.IsUsingGravityTowards())
			{
				SceneGraphManager.ApplyGunForce(PlayerSceneObject.Body.Position, Weapon.AttractSpeed);
				_spindleRotVel += 0.005f;
				HandleEMASound();
			}
			else if (input.IsUsingGravityAway())
			{
				SceneGraphManager.ApplyGunForce(PlayerSceneObject.Body.Position, Weapon.RepelSpeed);
				_spindleRotVel -= 0.005f;
				HandleEMASound();
			}
			else
			{
				// Only play powerdown once if EMA is in powerdown mode.
				if (EMA_PowerUp != null)
				{
					// Drops every SoundComplete handler, including the one that would start the
					// hum loop, so letting go during power-up never begins the loop.
					EMA_PowerUp.SoundComplete = null;
				}
				if (!isPowerDownPlaying)
				{
					if (EMA_Loop != null)
					{
						try
						{
							// Exceptions thrown while stopping the loop cue are discarded.
							EMA_Loop.cue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
						}
						catch { }
					}
					isPowerDownPlaying = true;
					isPowerUpPlaying = false;
					AudioManager.Play3DCue("EMA_PowerDown",
						PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
				}
			}
			_spindleRotVel = MathHelper.Clamp(_spindleRotVel, -MAX_SPINDLE_VEL, MAX_SPINDLE_VEL);
			WeaponSpindle.SpindleRotationVelocity = _spindleRotVel;
			WeaponSpindle.GunShake = WeaponSpindle.SpindleRotationVelocity;

			Weapon.GunShake = WeaponSpindle.SpindleRotationVelocity;

			UpdateGunTextureFrame();
		}

		/// <summary>
		/// Plays power-up once per press. When it finishes and the gun is still on, the EMA_Loop
		/// hum starts. Nothing plays while the weapon's IsVisible is 0.
		/// </summary>
		private void HandleEMASound()
		{
			if (Weapon.IsVisible == 0)
				return;

			if (!isPowerUpPlaying)
			{
				isPowerUpPlaying = true;
				isPowerDownPlaying = false;
				EMA_PowerUp = AudioManager.Play3DCue("EMA_PowerUp",
					PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
				EMA_PowerUp.SoundComplete += delegate(object sender, EventArgs e)
				{
					// Loop EMA hum if EMA is in powerup mode.
					if (!isPowerDownPlaying)
					{
						EMA_Loop = AudioManager.Play3DCue("EMA_Loop",
							PlayerSceneObject.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
					}
				};
			}
		}

		private float _spindleRotVel;
		private AudioManager.Cue3D EMA_PowerUp;
		private float gunTextureFloat;
		private float gunSineMod = 0.1f;

		/// <summary>
		/// Accumulates spin into a float and takes floor modulo 4 as the frame, so 6.3 gives frame
		/// 2. Values below 0 gain 400, and values above 4000 reset to 100.
		/// </summary>
		public void UpdateGunTextureFrame()
		{
			gunTextureFrame++;
			gunTextureFloat += _spindleRotVel;

			if (gunTextureFloat < MIN_GUN_TEXTURE_FRAMES)
				gunTextureFloat += 400;
			else if (gunTextureFloat > MAX_GUN_TEXTURE_FRAMES * 1000)
				gunTextureFloat = 100;

			gunTextureFrame = (int)Math.Floor(gunTextureFloat) % MAX_GUN_TEXTURE_FRAMES;
			Weapon.DiffuseTextureFrame = gunTextureFrame;
		}

		/// <summary>
		/// Crouching sets _isCrouched at once and shrinks the box by 3.5 when the 150 ms tween
		/// ends. Standing needs headroom from CanUncrouch and clears _isCrouched only when its
		/// tween ends.
		/// </summary>
		private void HandleCrouching(InputManager input)
		{
			bool crouch = input.IsCrouching();
			if (crouch && !IsCrouched && !_crouchTweenActive)
			{
				// From standing to crouching.
				var tween = new TweenPairs
					{
						{ "CameraPosition", new Vector3(0, -CROUCH_DIST, 0) }
					};

				var tweenObj = new Tweener(this, tween, TweenManager.easeOutCubic, 150);
				tweenObj.OnComplete += delegate
				{
					_crouchTweenActive = false;
					PlayerSceneObject.ClearBoundingBoxes();
					var newMax = new Vector3(_originalBoundingBox.Max.X, _originalBoundingBox.Max.Y - CROUCH_OFFSET,
											 _originalBoundingBox.Max.Z);
					PlayerSceneObject.AddBoundingBox(new BoundingBox(_originalBoundingBox.Min, newMax));
				};

				_isCrouched = true;
				_crouchTweenActive = true;
				GlasshouseEngine.TweenManager.Add(tweenObj);
			}
			else if (!crouch && IsCrouched && !_crouchTweenActive)
			{
				// From crouching to standing.
				if (CanUncrouch())
				{
					var tween = new TweenPairs
					{
						{"CameraPosition", new Vector3(0, 0, 0)}
					};

					var tweenObj = new Tweener(this, tween, TweenManager.linear, 150);
					tweenObj.OnComplete += delegate
					{
						_crouchTweenActive = false;
						_isCrouched = false;

						PlayerSceneObject.ClearBoundingBoxes();
						PlayerSceneObject.AddBoundingBox(_originalBoundingBox);
					};

					_crouchTweenActive = true;
					GlasshouseEngine.TweenManager.Add(tweenObj);
				}
			}
		}

		private void UpdateAudioLocation()
		{
			// Forward is derived from the camera's yaw minus 90 degrees: a yaw of 0 gives (cos
			// -90°, 0, sin -90°) = (0, 0, -1).
			AudioManager.Listener.Position = _actualWorldPosition;

			var forward = default(Vector3);

			var rotationVector = CameraManager.ActiveCamera.CreateRotationVectorInRadians();
			forward.Z = (float)Math.Sin(rotationVector.Y - MathHelper.ToRadians(90));
			forward.X = (float)Math.Cos(rotationVector.Y - MathHelper.ToRadians(90));
			AudioManager.Listener.Forward = Vector3.Normalize(forward);

			AudioManager.Listener.Up = Vector3.Up;

			AudioManager.Listener.Velocity = PlayerSceneObject.Body.Velocity;
		}

		/// <summary>
		/// Resets the body's rotation on every move, so physics impulses never tip the player over.
		/// </summary>
		private void TendTowardsUpright()
		{
			PlayerSceneObject.Body.Orientation = Matrix.Identity;
		}
		#endregion

		/// <summary>
		/// Adds one point per interval, capped at 100.
		/// </summary>
		private void RegenerateLife()
		{
			if (playerLife < 100)
				playerLife += 1;
		}

		/// <summary>
		/// Clamps life at 0. The IsAlive check means a player already dead is not killed again;
		/// otherwise, reaching BULLET_DEATH_THRESH disarms the attacking sentry and kills the
		/// player.
		/// </summary>
		internal void ApplyDamage(int damage, GlasshouseSentryGun s)
		{
			playerLife -= damage;

			if (playerLife < 0) 
				playerLife = 0;

			if (playerLife <= BULLET_DEATH_THRESH && IsAlive)
			{
				s.IsArmed = false;
				KillPlayer();
			}
		}
	}
}
