/*
 * A fixed turret that finds the player, turns to face them, draws a red laser along its aim and
 * damages them on a reload cycle. The constructor builds three scene objects (the base, a turret
 * raised above it and a laser dot), fixes a perspective detection cone along the default
 * direction, adds five laser lines and arms the gun after a timeout. Each Update call moves the
 * turret onto the base and steers the aim toward the player when they are in the cone and not
 * below the base, or back to the default direction otherwise. It then rebuilds a narrow shooting
 * box along the aim to decide whether to shoot. Damage needs both IsArmed and readyToFire; a shot
 * clears readyToFire and Reload sets it again once the timer passes RELOAD_TIME.
 */
using System.Collections.Generic;
using GlasshouseEngine.Managers;
using GlasshouseEngine.Models;
using GlasshouseEngine.SceneObject;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using JigLibX.Geometry;

namespace GlasshouseEngine.Core
{
    public class GlasshouseSentryGun
    {
        /// <summary>
        /// Each Update, the Lerp covers this fraction of the gap between the current aim and the
        /// wanted direction, so the turret eases round instead of snapping.
        /// </summary>
        private const float turnSpeed = 0.025f;
        public const int BULLET_DAMAGE = 5;
        /// <summary>
        /// Milliseconds of game time between Reload calls. At 16.7 ms per frame the timer passes 25
        /// on every second frame, so at most one damaging shot lands per two frames.
        /// </summary>
        private const int RELOAD_TIME = 25;
        /// <summary>
        /// Lowers the aim point below the player object's position, and places the laser dot this
        /// far beyond the ray's hit distance.
        /// </summary>
        private const float TARGET_OFFSET = 0.5f;
        private const int TURRET_FOV_DEGREES = 60;
        private const int TURRET_RANGE = 100;
        /// <summary>
        /// Applied once when the turret is created and again on every Update, which keeps the
        /// turret this far above the base.
        /// </summary>
        private const float SentryGunTurretHeightOffset = 1.25f;
        /// <summary>
        /// Aspect ratio of the detection cone, so it is 1.3 times wider than it is tall.
        /// </summary>
        private const float TARGETTING_MATRIX_VIEW_RATIO = 1.3f;
        private const float SENTRYGUN_CROUCH_OFFSET = 0.5f;

        /// <summary>
        /// Set only in the constructor, from the turret's starting position and defaultDirection.
        /// Detection therefore stays in a fixed cone wherever the turret is aiming.
        /// </summary>
        private readonly BoundingFrustum targettingFrustum = new BoundingFrustum(Matrix.Identity);
        /// <summary>
        /// Rebuilt every Update from the current aim with a 2 by 2 orthographic projection. This
        /// gives a 2-unit-square box running from 1 to 100 units along aimFront.
        /// </summary>
        private readonly BoundingFrustum shootingFrustum = new BoundingFrustum(Matrix.Identity);

        /// <summary>
        /// Starts as the zero vector and is normalized after the first Update, together with
        /// aimRight and aimUp.
        /// </summary>
        private Vector3 aimFront;
        private Vector3 aimRight;
        private Vector3 aimUp;
        private Vector3 wantedDirection;
        private Vector3 defaultDirection;
        private bool readyToFire = true;
        private Matrix targettingProjectionMatrix;
        private Matrix shootingProjectionMatrix;
        private Matrix targettingViewMatrix;
        private GlasshouseSceneObject laserDot;
        private GlasshouseSceneObject sentryGunBase;
        private GlasshouseSceneObject sentryGunTurret;
        private List<Line> _laserLines;

        private AudioManager.Cue3D sentryGunFireCue;

        private bool _isArmed;
        /// <summary>
        /// Tracks the previous detection state, so the lock-on sound plays only on the Update where
        /// the player first enters the cone.
        /// </summary>
        private bool _lockedOn;
        private int roundsFired;
        private float timer;
        /// <summary>
        /// Cleared when the fire cue starts and set again by SoundReady when the cue completes, so
        /// fire sounds never overlap.
        /// </summary>
        private bool _soundReady = true;
        /// <summary>
        /// A scratch vector that is reused on each Update to set the turret position.
        /// </summary>
        private Vector3 turretPosAssigner;

        public GlasshouseSentryGun(Vector3 pos, Vector3 defaultDirection)
        {
            this.defaultDirection = defaultDirection;
            CreateLaserDot();

            CreateSentryGunBase(pos);
            CreateSentryGunTurret(pos);

            aimFront = new Vector3();
            aimUp = Vector3.Up;
            _laserLines = new List<Line>();

            // The field of view is 60 degrees, the near plane is at 1 and the far plane at
            // TURRET_RANGE, so the player is detected only between 1 and 100 units away.
            targettingProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(
                    TURRET_FOV_DEGREES), TARGETTING_MATRIX_VIEW_RATIO, 1, TURRET_RANGE);
            targettingViewMatrix = Matrix.CreateLookAt(sentryGunTurret.Position, sentryGunTurret.Position+defaultDirection,
                                                       Vector3.Up);
            targettingFrustum.Matrix = targettingViewMatrix*targettingProjectionMatrix;

            shootingProjectionMatrix = Matrix.CreateOrthographic(2.0f, 2.0f, 1.0f, 100.0f);

            #region add Lines
            // Five red lines make up the beam: one at the turret centre and four offset by 0.005
            // up, down, right and left. Their end points start at the still-zero aimFront until
            // PositionLaserLine moves them.
            var point = sentryGunTurret.Position;
            _laserLines.Add(GlasshouseEngine.LineManagerAlwaysOn.AddLine(point, aimFront, Color.Red, null, true));

            point.Y += 0.005f;
            _laserLines.Add(GlasshouseEngine.LineManagerAlwaysOn.AddLine(point, aimFront, Color.Red, null, true));

            point.Y -= 2*0.005f;
            _laserLines.Add(GlasshouseEngine.LineManagerAlwaysOn.AddLine(point, aimFront, Color.Red, null, true));

            point = sentryGunTurret.Position;
            point.X += 0.005f;
            _laserLines.Add(GlasshouseEngine.LineManagerAlwaysOn.AddLine(point, aimFront, Color.Red, null, true));

            point.X -= 2*0.005f;
            _laserLines.Add(GlasshouseEngine.LineManagerAlwaysOn.AddLine(point, aimFront, Color.Red, null, true));

            GlasshouseEngine.LineManager.AddLine(sentryGunTurret.Position, sentryGunTurret.Position + defaultDirection);
            #endregion

            // IsArmed stays false for this IntervalManager delay, so ShootAtTarget does nothing
            // until it runs.
            IntervalManager.SetTimeout(() => { IsArmed = true; }, 1000);
        }

        public GlasshouseSceneObject SentryGunBase
        {
            get { return sentryGunBase; }
            set { sentryGunBase = value; }
        }
                                    
        public bool IsArmed
        {
            get { return _isArmed; }
            set { _isArmed = value; }
        }

        #region GlasshouseSentryGun sceneobject setup

        private void CreateSentryGunTurret(Vector3 pos)
        {
            string SentryGunTurretPath = @"Content/Models/SentryGunTurret";
            ModelManager.AddModel(new GlasshouseModel(SentryGunTurretPath), SentryGunTurretPath);
            pos.Y += SentryGunTurretHeightOffset;
            sentryGunTurret = new GlasshouseSceneObject
                (SentryGunTurretPath, MaterialManager.SentryGun, pos, new Random());
            sentryGunTurret.Immovable = true;
            // Physics is off, so the turret's position comes from Update copying the base
            // position, not from the simulation.
            sentryGunTurret.DisablePhysics();
            SceneGraphManager.AddObject(sentryGunTurret);
        }

        private void CreateSentryGunBase(Vector3 pos)
        {
            string SentryGunPath = @"Content/Models/SentryGun";
            ModelManager.AddModel(new GlasshouseModel(SentryGunPath), SentryGunPath);
            SentryGunBase = new GlasshouseSceneObject
                (SentryGunPath, MaterialManager.SentryGun, pos, new Random());
            SceneGraphManager.AddObject(SentryGunBase);
        }

        private void CreateLaserDot()
        {
            string laserModelPath = @"Content/Models/LaserDot";
            ModelManager.AddModel(new GlasshouseModel(laserModelPath), laserModelPath);
            laserDot = new GlasshouseSceneObject(laserModelPath, MaterialManager.LaserDot, new Random());
            laserDot.Immovable = true;
            laserDot.DisablePhysics();
            SceneGraphManager.AddObject(laserDot);
        }

        #endregion

        public void Update(GameTime gameTime, GlasshousePlayer player)
        {
            // The frame's elapsed milliseconds are added up here and used for the reload check at
            // the end.
            timer += (float) gameTime.ElapsedGameTime.TotalMilliseconds;
            turretPosAssigner.X = SentryGunBase.Position.X;
            turretPosAssigner.Y = SentryGunBase.Position.Y + SentryGunTurretHeightOffset;
            turretPosAssigner.Z = SentryGunBase.Position.Z;
            sentryGunTurret.Position = turretPosAssigner;
            shootingFrustum.Matrix = Matrix.CreateLookAt(sentryGunTurret.Position, sentryGunTurret.Position + aimFront,
                                                         Vector3.Up)*
                                     shootingProjectionMatrix;

            // A position that only intersects the cone still counts. A player below the base's Y
            // is ignored even when inside the cone.
            if (targettingFrustum.Contains(player.Position) != ContainmentType.Disjoint &&
                player.Position.Y >= SentryGunBase.Position.Y)
            {
                var target = player.PlayerSceneObject.Position;
                // The aim point is lowered, for example from a player object Y of 2 to 1.5, or to
                // 1.0 when crouched.
                target.Y -= TARGET_OFFSET;
                if (player.IsCrouched)
                {
                    target.Y -= SENTRYGUN_CROUCH_OFFSET;
                }
                // Unit vector from the turret toward the aim point.
                wantedDirection = -Vector3.Normalize(sentryGunTurret.Position - target);
                if (!_lockedOn)
                {
                    AudioManager.Play3DCue("SentryGunLockedOn", SentryGunBase.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
                }
                _lockedOn = true;
            }
            else
            {
                wantedDirection = defaultDirection;
                _lockedOn = false;
            }

            // A dot of -0.99 or less means the two directions are about 172 degrees or more apart.
            // Lerping straight across would pass near zero, so the aim first swings toward
            // aimRight.
            if (Vector3.Dot(aimFront, wantedDirection) > -0.99)
                aimFront = Vector3.Lerp(aimFront, wantedDirection, turnSpeed);
            else
                aimFront = Vector3.Lerp(aimFront, aimRight, turnSpeed);

            // Rebuilds the right and up vectors from the new front so the three stay perpendicular
            // before normalizing.
            aimRight = Vector3.Cross(aimFront, aimUp);
            aimUp = Vector3.Cross(aimRight, aimFront);

            aimFront.Normalize();
            aimRight.Normalize();
            aimUp.Normalize();

            float yaw = 0;
            float pitch = 0;

            // Yaw uses only X and Z. For example, aimFront (0,0,1) gives -π/2+π/2 = 0 and (1,0,0)
            // gives π/2. Pitch stays 0, so the model turns only horizontally.
            yaw = -(float) Math.Atan2(aimFront.Z, aimFront.X) + MathHelper.PiOver2;
            sentryGunTurret.Rotation = new Vector3(0, yaw, pitch);

            // Distance along the aim to the nearest hit on the player's collision boxes.
            float distToIntersection = DistanceToTarget(sentryGunTurret.Position, player.AllColBox, aimFront);

            PositionLaserLine(distToIntersection);
            laserDot.Position = aimFront * (distToIntersection + TARGET_OFFSET) + (sentryGunTurret.Position);

            // A shot needs the player's position fully inside the shooting box and nearer to the
            // turret than the nearest box hit along the aim.
            if (shootingFrustum.Contains(player.Position) == ContainmentType.Contains)
                if (Vector3.Distance(sentryGunTurret.Position, player.Position) < distToIntersection)
                {
                    ShootAtTarget(player);
                }
            // Runs after the shot check, so a shot and a reload can both happen in the same
            // Update.
            if (timer > RELOAD_TIME)
            {
                timer = 0;
                Reload();
            }
        }

        private void PositionLaserLine(float dist)
        {
            foreach (var line in _laserLines)
            {
                // Every line is moved to start at the turret centre, with its end dist units along
                // aimFront.
                line.StartPoint = sentryGunTurret.Position;
                line.EndPoint = aimFront*dist + line.StartPoint;
            }
        }

        /// <summary>
        /// Starts from Single.MaxValue and keeps what GetLowest returns for each box. With no
        /// boxes, the result is Single.MaxValue.
        /// </summary>
        private static float DistanceToTarget(Vector3 testPos, IEnumerable<Box> boxes, Vector3 direction)
        {
            float shortestDist = Single.MaxValue;

            foreach (var box in boxes)
            {
                float? intersectDist = GlasshousePlayer.GetClosestRayIntersection(box, testPos, direction);
                shortestDist = GlasshousePlayer.GetLowest(intersectDist, shortestDist);
            }

            return shortestDist;
        }

        private void ShootAtTarget(GlasshousePlayer player)
        {
            // Once damage has been applied, readyToFire stays false until the next Reload,
            // whatever number of Updates see the player in the box.
            if (readyToFire && IsArmed)
            {
                player.ApplyDamage(BULLET_DAMAGE, this);
                if (_soundReady)
                {
                    _soundReady = false;
                    sentryGunFireCue = AudioManager.Play3DCue("SentryGunFire", SentryGunBase.SceneObjectGlasshouseAudioEmitter, AudioManager.DEFAULT_VOLUME_LEVEL);
                    // Hooks the cue's completion to SoundReady, which lets the next shot play the
                    // fire sound again.
                    sentryGunFireCue.SoundComplete = SoundReady;
                }
                roundsFired++;
                readyToFire = false;
            }
        }


        private void SoundReady(object sender, EventArgs e)
        {
            _soundReady = true;
        }

        private void Reload()
        {
            readyToFire = true;
        }
    }
}
