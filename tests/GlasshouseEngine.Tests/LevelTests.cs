/*
 * Drives the running game through the fixture to check level play from end to end. Each test
 * starts a level, places the player or turns the camera, and holds keys or mouse buttons. It then
 * lets frames pass or waits for a condition, and asserts on positions, flags, screens and played
 * cues. Values the game keeps private, such as the sentry gun's laser lines, the gameplay screen's
 * bloom effect and the scene graph's force list, are read by reflection by field name, so renaming
 * those fields breaks these tests.
 */
using System.Linq;
using GlasshouseEngine.Core;
using GlasshouseEngine.GameScreens;
using GlasshouseEngine.Managers;
using GlasshouseEngine.SceneObject;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GlasshouseEngine.Tests
{
    /// <summary>
    /// Playing the levels: loading, moving, the EMA, sentry guns, death, checkpoints, tooltips,
    /// receivers, platforms, scripted events and the level end.
    /// </summary>
    [Collection("Game")]
    public class LevelTests
    {
        private readonly GameFixture _game;

        public LevelTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// The cast fails for an item that is not a GlasshouseSceneObject, which is why the lights
        /// below are fetched with their own cast instead.
        /// </summary>
        private GlasshouseSceneObject Object(string name)
        {
            return _game.Do(() => (GlasshouseSceneObject)ScriptingManager.ScriptedItemList[name]);
        }

        private Vector3 PositionOf(string name)
        {
            // The lookup and the position read are two separate Do calls, so the position is the
            // one current when the second call runs.
            GlasshouseSceneObject obj = Object(name);
            return _game.Do(() => obj.Position);
        }

        /// <summary>
        /// Moves the player and sets the camera rotation, given as (pitch, heading, 0) in degrees,
        /// in one Do call. It then lets two frames pass so the game can react to the new place
        /// before any check, for example by triggering an event whose box holds that point. Heading
        /// 90 turns W toward -X, as the movement test shows.
        /// </summary>
        private void PlaceAndLook(GlasshouseGame game, Vector3 position, float headingDegrees, float pitchDegrees)
        {
            _game.Do(() =>
            {
                game.Player.Position = position;
                CameraManager.ActiveCamera.RotateTo(new Vector3(pitchDegrees, headingDegrees, 0));
            });
            _game.Frames(2);
        }

        [Fact]
        public void PlayShowsTheLoadingScreenThenTheFirstLevelWithItsTitle()
        {
            _game.ToMainMenu();
            _game.ClickEntry("Play");
            _game.WaitFor(() => ScreenManager.GetScreens().OfType<LoadingScreen>().Any(), 5000);
            _game.WaitFor(() => ScreenManager.GetScreens().OfType<TitleScreen>().Any(), 10000);
            var title = _game.Do(() => ScreenManager.GetScreens().OfType<TitleScreen>().Single());
            Assert.Equal("Level 1: The Plate", _game.Do(() => title.Message));
            GlasshouseGame game = _game.Gameplay.GGame;
            // The first level's title screen shows while the gameplay is still disabled; it is
            // enabled only later, and only then is the level name checked.
            Assert.False(_game.Do(() => game.Enabled));

            _game.WaitFor(() => game.Enabled, 10000);
            Assert.Equal("Level1", _game.Do(() => game.Level.LevelName));
        }

        [Fact]
        public void KeysMoveRelativeToTheViewFloorsHoldAndWallsStop()
        {
            GlasshouseGame game = _game.Play();
            Vector3 start = _game.Do(() => game.Player.Position);
            // 2.75 is the height the player rests at on the first level's floor; later checks
            // compare with it to one decimal place.
            Assert.Equal(2.75f, start.Y, 1);

            _game.Hold(Keys.W);
            _game.Frames(20);
            _game.Release();
            Vector3 forward = _game.Do(() => game.Player.Position);
            Assert.True(forward.Z < start.Z - 1, "W moves along the view (-Z)");
            Assert.Equal(start.X, forward.X, 1);
            Assert.Equal(2.75f, forward.Y, 1);

            // Starting at x = -15, z = -20 with heading 90, ninety frames of W must carry the
            // player toward -X into the wall at x = -20. The player must end between x = -20 and x
            // = -17, with Z still -20 to the nearest unit.
            PlaceAndLook(game, new Vector3(-15, 2.5f, -20), 90, 0);
            _game.Hold(Keys.W);
            _game.Frames(90);
            _game.Release();
            Vector3 atWall = _game.Do(() => game.Player.Position);
            Assert.True(atWall.X < -17, "W turned with the view moves along -X");
            Assert.True(atWall.X > -20, "the wall at x = -20 stops the player");
            Assert.Equal(-20, atWall.Z, 0);
        }

        [Fact]
        public void MouseTurnsTheView()
        {
            GlasshouseGame game = _game.Play();
            Vector3 before = _game.Do(() => CameraManager.ActiveCamera.ViewDir);
            _game.Do(() =>
            {
                // Places the cursor 100 pixels right of the window centre, taken from
                // ClientBounds; after two frames the view direction's X must have grown by more
                // than 0.1.
                Rectangle window = _game.Game.Window.ClientBounds;
                Mouse.SetPosition(window.Width / 2 + 100, window.Height / 2);
            });
            _game.Frames(2);
            Vector3 after = _game.Do(() => CameraManager.ActiveCamera.ViewDir);
            Assert.True(after.X > before.X + 0.1f, "moving the mouse right turns the view right");
        }

        [Fact]
        public void SpaceJumpsOnlyFromTheGround()
        {
            GlasshouseGame game = _game.Play();
            _game.Press(Keys.Space);
            _game.Frames(3);
            float high = _game.Do(() => game.Player.Position.Y);
            Assert.True(high > 2.9f, "the jump lifts the player");
            Assert.False(_game.Do(() => game.Player.CanJump));
            // A second Space while in the air must not start a new jump: the player comes down to
            // 2.75 once CanJump is true again.
            _game.Press(Keys.Space);
            _game.WaitFor(() => game.Player.CanJump, 5000);
            Assert.Equal(2.75f, _game.Do(() => game.Player.Position.Y), 1);
        }

        [Fact]
        public void CrouchingPassesUnderTheVentAndStandingNeedsHeadroom()
        {
            GlasshouseGame game = _game.Play();
            // Heading 0 faces -Z toward the vent; sixty frames of W alone must leave a standing
            // player short of z = -26.
            PlaceAndLook(game, new Vector3(-15, 2.5f, -20), 0, 0);
            _game.Hold(Keys.W);
            _game.Frames(60);
            Assert.True(_game.Do(() => game.Player.Position.Z) > -26, "the vent stops a standing player");

            // Holding LeftControl with W crouches; within forty frames the player must be past z =
            // -27, under the vent.
            _game.Hold(Keys.W, Keys.LeftControl);
            _game.Frames(40);
            Assert.True(_game.Do(() => game.Player.IsCrouched));
            Assert.True(_game.Do(() => game.Player.Position.Z) < -27, "a crouching player passes under");
            // Release lets go of Control too, so a crouch that remains thirty frames later is kept
            // by the game itself for lack of room.
            _game.Release();
            _game.Frames(30);
            Assert.True(_game.Do(() => game.Player.IsCrouched), "no headroom to stand up");

            _game.Hold(Keys.W, Keys.LeftControl);
            // Past z = -31 the vent ends, and once the keys are released the player must stand up
            // without any input.
            _game.WaitFor(() => game.Player.Position.Z < -31, 5000);
            _game.Release();
            _game.WaitFor(() => !game.Player.IsCrouched, 5000);
        }
    
        [Fact]
        public void TheEmaPullsAndPushesOnlyMagnetisedObjectsInItsView()
        {
            GlasshouseGame game = _game.Play();
            // At the origin, pitched down 6 degrees, the player faces MagCube1; Cube1 is the cube
            // that is not magnetised and must not move under either button.
            PlaceAndLook(game, new Vector3(0, 2.5f, 0), 0, -6);
            Vector3 cube = PositionOf("MagCube1");
            Vector3 plain = PositionOf("Cube1");

            HoldMouse(ButtonState.Pressed, ButtonState.Released, 30);
            Assert.True(PositionOf("MagCube1").Z > cube.Z + 1, "the left button pulls the magnetised cube");
            Assert.Equal(plain, PositionOf("Cube1"));

            // Puts the cube back where it started so the push is measured from the same place as
            // the pull.
            _game.Do(() => Object("MagCube1").Position = cube);
            HoldMouse(ButtonState.Released, ButtonState.Pressed, 30);
            Assert.True(PositionOf("MagCube1").Z < cube.Z - 1, "the right button pushes it away");
            Assert.Equal(plain, PositionOf("Cube1"));
        }

        /// <summary>
        /// Sets a mouse state through the fixture with only the chosen left and right buttons and
        /// holds it for the given number of frames. It then sets a default MouseState, in which
        /// every button is released, and lets two more frames pass, so the release has taken effect
        /// before positions are read.
        /// </summary>
        private void HoldMouse(ButtonState left, ButtonState right, int frames)
        {
            _game.Do(() => _game.SetMouse(new MouseState(0, 0, 0, left, ButtonState.Released, right, ButtonState.Released, ButtonState.Released)));
            _game.Frames(frames);
            _game.Do(() => _game.SetMouse(new MouseState()));
            _game.Frames(2);
        }

        [Fact]
        public void CubesFallRestOnFloorsStopAtWallsAndPlayTheirHitCues()
        {
            GlasshouseGame game = _game.Play();
            GlasshouseSceneObject cube = Object("MagCube1");
            // Clears the recorded cues first so WaitForCue below can only match a BoxHit from this
            // drop.
            _game.ClearCues();
            // Dropped from y = 6 at x = 8, z = -30, the cube must fall below 1.2 and, thirty
            // frames later, rest at y = 1 to one decimal place.
            _game.Do(() => cube.Position = new Vector3(8, 6, -30));
            _game.WaitFor(() => cube.Position.Y < 1.2f, 5000);
            _game.Frames(30);
            Assert.Equal(1f, PositionOf("MagCube1").Y, 1);
            _game.WaitForCue("BoxHit");

            // From z = -25, pitched down 17 degrees, ninety frames of the right button push the
            // cube toward -Z until the wall holds it at z = -39, still at y = 1.
            PlaceAndLook(game, new Vector3(8, 2.5f, -25), 0, -17);
            HoldMouse(ButtonState.Released, ButtonState.Pressed, 90);
            _game.Frames(60);
            Vector3 atWall = PositionOf("MagCube1");
            Assert.Equal(-39f, atWall.Z, 0);
            Assert.Equal(1f, atWall.Y, 0);
        }

        [Fact]
        public void SentryGunArmsLocksOnShootsAndKillsAndOnlyTheCurrentLevelsGunsAim()
        {
            // Level2 has exactly one sentry gun, and after it arms the player must still have a
            // life of 100 thirty frames later, before stepping into view.
            GlasshouseGame game = _game.Play("Level2");
            Assert.Single(_game.Do(() => SceneGraphManager.SentryGunList));
            GlasshouseSentryGun gun = _game.Do(() => SceneGraphManager.SentryGunList[0]);
            _game.WaitFor(() => gun.IsArmed, 3000);
            _game.Frames(30);
            Assert.Equal(100, _game.Do(() => game.Player.PlayerLife));

            _game.ClearCues();
            // At z = -25, facing forward, the player stands where the gun must hurt them; the
            // lock-on and fire cues must both be heard.
            PlaceAndLook(game, new Vector3(0, 2.5f, -25), 0, 0);
            _game.WaitFor(() => game.Player.PlayerLife < 100, 5000);
            _game.WaitForCue("SentryGunLockedOn");
            _game.WaitForCue("SentryGunFire");
            // The gun's laser lines sit in a private list read by reflection; the first line's end
            // point must come to x below -19 and within 1 of z = -25.
            var laser = _game.Do(() => ((System.Collections.Generic.List<Line>)typeof(GlasshouseSentryGun)
                .GetField("_laserLines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gun))[0]);
            _game.WaitFor(() => laser.EndPoint.X < -19 && System.Math.Abs(laser.EndPoint.Z + 25) < 1, 3000);

            // Left standing there, the player dies, and the game comes back with the player alive
            // and the gameplay enabled; the reload must still hold one gun only.
            _game.WaitFor(() => !game.Player.IsAlive, 10000);
            _game.WaitFor(() => game.Player.IsAlive && game.Enabled, 20000);
            Assert.Single(_game.Do(() => SceneGraphManager.SentryGunList));

            // Starting Level1 directly must empty the gun list, so a gun from the previous level
            // is not kept.
            _game.Do(() => game.StartGame("Level1"));
            Assert.Empty(_game.Do(() => SceneGraphManager.SentryGunList));
        }

        [Fact]
        public void LifeRegainsOutOfTheGunsView()
        {
            GlasshouseGame game = _game.Play("Level2");
            GlasshouseSentryGun gun = _game.Do(() => SceneGraphManager.SentryGunList[0]);
            _game.WaitFor(() => gun.IsArmed, 3000);
            PlaceAndLook(game, new Vector3(0, 2.5f, -25), 0, 0);
            // Life under 60 shows that damage was taken; back at the origin, twenty frames must
            // restore more than 10 points.
            _game.WaitFor(() => game.Player.PlayerLife < 60, 5000);
            PlaceAndLook(game, new Vector3(0, 2.5f, 0), 0, 0);
            int hurt = _game.Do(() => game.Player.PlayerLife);
            _game.Frames(20);
            Assert.True(_game.Do(() => game.Player.PlayerLife) > hurt + 10);
        }

        [Fact]
        public void FallingIntoThePitKillsPlaysTheDeathBloomAndReloadsTheLevel()
        {
            GlasshouseGame game = _game.Play();
            // The bloom settings come from the gameplay screen's private _effect field; the
            // intensity read before dying is the baseline the death bloom must change.
            var bloom = _game.Do(() => ((Effects.BloomEffect)typeof(GameplayScreen).GetField("_effect",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_game.Gameplay)).Settings);
            float intensity = _game.Do(() => bloom.BloomIntensity);
            GlasshouseLevel level = _game.Do(() => game.Level);
            _game.ClearCues();

            // Placing the player at x = 14, z = -6 with no other input must end in death, the
            // Death cue and a change in bloom intensity.
            PlaceAndLook(game, new Vector3(14, 2.5f, -6), 0, 0);
            _game.WaitFor(() => !game.Player.IsAlive, 5000);
            _game.WaitForCue("Death");
            _game.WaitFor(() => bloom.BloomIntensity != intensity, 2000);

            // A reload puts a new GlasshouseLevel in place, so reference inequality with the saved
            // level detects it, and the player then starts again at x = 0.
            _game.WaitFor(() => game.Level != level && game.Player.IsAlive, 10000);
            Assert.Equal(0f, _game.Do(() => game.Player.Position.X), 0);
        }

        [Fact]
        public void EnteringTheNextCheckpointAdvancesItAndSavesTheGame()
        {
            // The quick save file lives in the title folder; it is deleted after the level starts,
            // so its later presence shows that the checkpoint wrote it.
            string save = System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, "_SaveGame.xml");
            GlasshouseGame game = _game.Play();
            Assert.Equal(1, _game.Do(() => game.Level.CurrentCheckpoint));
            System.IO.File.Delete(save);

            // Visiting z = -30 and then the origin must keep checkpoint 1 and write no save. Only
            // reaching z = -48 moves to checkpoint 2 and saves Level1 as the current level.
            PlaceAndLook(game, new Vector3(0, 2.5f, -30), 0, 0);
            PlaceAndLook(game, new Vector3(0, 2.5f, 0), 0, 0);
            Assert.Equal(1, _game.Do(() => game.Level.CurrentCheckpoint));
            Assert.False(System.IO.File.Exists(save), "only the next checkpoint counts");
            PlaceAndLook(game, new Vector3(0, 2.5f, -48), 0, 0);
            Assert.Equal(2, _game.Do(() => game.Level.CurrentCheckpoint));
            Assert.Contains("<CurrentLevel>Level1</CurrentLevel>", System.IO.File.ReadAllText(save));
            // Ten more frames inside the checkpoint must not advance it a second time.
            _game.Frames(10);
            Assert.Equal(2, _game.Do(() => game.Level.CurrentCheckpoint));
        }

        [Fact]
        public void TooltipsShowOnceAndACreditShowsInTheCreditFont()
        {
            GlasshouseGame game = _game.Play();
            // At z = -6 on Level1 a plain tooltip shows; once removed, leaving and coming back
            // must not show it again.
            PlaceAndLook(game, new Vector3(0, 2.5f, -6), 0, 0);
            var tip = _game.Do(() => ScreenManager.GetScreens().OfType<TooltipScreen>().Single());
            Assert.Equal("Hold the left mouse button to pull a cube, the right one to push it.", _game.Do(() => tip.Message));
            Assert.False(_game.Do(() => tip.IsCredit));
            _game.Do(() => ScreenManager.RemoveScreen(tip));
            PlaceAndLook(game, new Vector3(0, 2.5f, 0), 0, 0);
            PlaceAndLook(game, new Vector3(0, 2.5f, -6), 0, 0);
            Assert.Empty(_game.Do(() => ScreenManager.GetScreens().OfType<TooltipScreen>()));

            // The same spot on Level2 holds a credit tooltip, which must be drawn with the very
            // font instance held by ScreenManager.CreditFont.
            game = _game.Play("Level2");
            PlaceAndLook(game, new Vector3(0, 2.5f, -6), 0, 0);
            tip = _game.Do(() => ScreenManager.GetScreens().OfType<TooltipScreen>().Single());
            Assert.True(_game.Do(() => tip.IsCredit));
            Assert.Equal("Glasshouse, made by its team", _game.Do(() => tip.Message));
            Assert.Same(_game.Do(() => ScreenManager.CreditFont), _game.Do(() => tip.Font));
        }

        [Fact]
        public void TheEnergyReceiverPullsACubeIntoIt()
        {
            GlasshouseGame game = _game.Play("Level2");
            GlasshouseSceneObject cube = Object("MagCube2");
            // Set just outside the receiver, the cube must be drawn in, attach and come to rest at
            // z = -10.6.
            _game.Do(() => cube.Position = new Vector3(-8, 1, -8.7f));
            _game.WaitFor(() => cube.AttachedToReciever, 5000);
            Assert.Equal(-10.6f, _game.Do(() => cube.Position.Z), 1);

            // Reads the first force from SceneGraphManager's private static _forces list. Moving
            // the cube 2.4 units toward +Z from that force's position must leave it still attached
            // after two frames.
            var force = _game.Do(() => ((System.Collections.Generic.List<LocalizedForce>)typeof(SceneGraphManager)
                .GetField("_forces", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))[0]);
            _game.Do(() => cube.Position = force.Position + new Vector3(0, 0, 2.4f));
            _game.Frames(2);
            Assert.True(_game.Do(() => cube.AttachedToReciever), "a cube within twice the radius stays attached");
        }

        [Fact]
        public void APlatformLiftedByItsEventCarriesThePlayerAndCompletesIntoTheNextEvent()
        {
            GlasshouseGame game = _game.Play();
            _game.ClearCues();
            // Placing the player at x = 8, y = 3, z = -24 sets off Platform1's event. The platform
            // rises past y = 6.24 with the PlatformMove cue and carries the player to y = 9.25.
            // The event that follows on completion must then set Spot1's range to 60.
            PlaceAndLook(game, new Vector3(8, 3f, -24), 0, 0);
            _game.WaitFor(() => Object("Platform1").Position.Y > 6.24f, 6000);
            _game.Frames(30);
            _game.WaitForCue("PlatformMove");
            Assert.Equal(9.25f, _game.Do(() => game.Player.Position.Y), 0);
            var spot = _game.Do(() => (Lights.Light)ScriptingManager.ScriptedItemList["Spot1"]);
            _game.WaitFor(() => spot.Range == 60, 3000);
        }

        [Fact]
        public void TheDoorOpensOnItsKeyClosesOnExitAndTheHoverLoopsBackAndPausesWithTheMenu()
        {
            GlasshouseGame game = _game.Play();
            // At z = -36 Door1 is closed at y = 5; E is its key and raises it above 13.9, and
            // moving back to z = -30 must lower it again below 5.1.
            PlaceAndLook(game, new Vector3(0, 2.5f, -36), 0, 0);
            _game.Frames(10);
            Assert.Equal(5f, PositionOf("Door1").Y, 1);
            _game.Press(Keys.E);
            _game.WaitFor(() => Object("Door1").Position.Y > 13.9f, 4000);
            PlaceAndLook(game, new Vector3(0, 2.5f, -30), 0, 0);
            _game.WaitFor(() => Object("Door1").Position.Y < 5.1f, 4000);

            // Mover1 goes between z = -20 and z = -30; seeing it reach both ends shows that it
            // turns back.
            _game.WaitFor(() => Object("Mover1").Position.Z > -20.1f, 5000);
            _game.WaitFor(() => Object("Mover1").Position.Z < -29.9f, 5000);
            // While the in-game menu is on top, Mover1's Z must stay exactly the same for 30
            // frames; after a second Escape unpauses the game, it must move again.
            _game.Press(Keys.Escape);
            Assert.IsType<InGameMenuScreen>(_game.Top);
            float z = PositionOf("Mover1").Z;
            _game.Frames(30);
            Assert.Equal(z, PositionOf("Mover1").Z);
            _game.Press(Keys.Escape);
            _game.WaitFor(() => game.Enabled && !game.IsPaused, 5000);
            _game.Frames(30);
            Assert.NotEqual(z, PositionOf("Mover1").Z);
        }

        /// <summary>
        /// Builds a relative event on Lamp1 and Spot1 that changes VectorPosition by end over a
        /// Duration of 100. Its position target is the player, it needs no key, and its box spans
        /// -100 to 100 on every axis. loop switches looping, reverse looping and
        /// always-loop-once-started on together.
        /// </summary>
        private static Events.ScriptingEvent LightEvent(string name, Vector3 end, bool loop)
        {
            return new Events.ScriptingEvent
            {
                Name = name, Targets = new System.Collections.Generic.List<string> { "Lamp1", "Spot1" },
                PositionTargets = new System.Collections.Generic.List<string> { "player" }, TargetProperty = "VectorPosition",
                StartValue = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), EndValue = end, Duration = 100,
                RequiredKey = "", IsLooping = loop, IsRelative = true, IsReverseLoop = loop, AlwaysLoopOnceStarted = loop, IsEnabled = ScriptingManager.TRUE,
                BoundingBox = new BoundingBox(new Vector3(-100, -100, -100), new Vector3(100, 100, 100)),
                TriggerSounds = new System.Collections.Generic.List<string>(), ExitEvents = new System.Collections.Generic.List<string>(),
                CompleteEvents = new System.Collections.Generic.List<string>()
            };
        }

        [Fact]
        public void AnEventWithSeveralTargetsMovesAndLoopsEachFromItsOwnPlace()
        {
            _game.Play();
            var lamp = _game.Do(() => (Lights.Light)ScriptingManager.ScriptedItemList["Lamp1"]);
            var spot = _game.Do(() => (Lights.Light)ScriptingManager.ScriptedItemList["Spot1"]);
            Vector3 lampAt = _game.Do(() => lamp.VectorPosition), spotAt = _game.Do(() => spot.VectorPosition);

            // Raise must move each light by +2 in Y from its own start, not to one shared point.
            _game.Do(() => ScriptingManager.AddScriptingEvent(LightEvent("Raise", new Vector3(0, 2, 0), false)));
            _game.WaitFor(() => lamp.VectorPosition == lampAt + new Vector3(0, 2, 0) && spot.VectorPosition == spotAt + new Vector3(0, 2, 0), 3000);

            // Bob then loops each light between +2 and +3 above its own start. Over 60 frames
            // neither light's X may change, and each Y must stay within that band with 0.01 of
            // slack.
            _game.Do(() => ScriptingManager.AddScriptingEvent(LightEvent("Bob", new Vector3(0, 1, 0), true)));
            int lampTurns = 0, spotTurns = 0;
            Vector3 lampLast = lampAt + new Vector3(0, 2, 0), spotLast = spotAt + new Vector3(0, 2, 0);
            for (int frame = 0; frame < 60; frame++)
            {
                _game.Frames(1);
                Vector3 l = _game.Do(() => lamp.VectorPosition), s = _game.Do(() => spot.VectorPosition);
                Assert.Equal(lampAt.X, l.X);
                Assert.Equal(spotAt.X, s.X);
                Assert.InRange(l.Y, lampAt.Y + 1.99f, lampAt.Y + 3.01f);
                Assert.InRange(s.Y, spotAt.Y + 1.99f, spotAt.Y + 3.01f);
                // A turn is counted whenever a light crosses start + 2.9 between two frames, in
                // either direction, so going up and coming back counts as two.
                if ((l.Y > lampAt.Y + 2.9f) != (lampLast.Y > lampAt.Y + 2.9f)) lampTurns++;
                if ((s.Y > spotAt.Y + 2.9f) != (spotLast.Y > spotAt.Y + 2.9f)) spotTurns++;
                lampLast = l;
                spotLast = s;
            }
            Assert.True(lampTurns >= 2 && spotTurns >= 2, "each light goes up and comes back down");
        }

        [Fact]
        public void TheLevelEndLoadsTheNextLevelAndTheLastRollsTheCreditsThenTheMenu()
        {
            GlasshouseGame game = _game.Play();
            // z = -56 is the level end: on Level1 it loads Level2 with its title. On Level2, the
            // last level, it shows the credits and then the main menu, after which the fixture
            // holds no gameplay screen.
            PlaceAndLook(game, new Vector3(0, 2.5f, -56), 0, 0);
            _game.WaitFor(() => game.Level.LevelName == "Level2", 10000);
            var title = _game.Do(() => ScreenManager.GetScreens().OfType<TitleScreen>().Single());
            Assert.Equal("Level 2: The Sentry", _game.Do(() => title.Message));
            _game.WaitFor(() => game.Enabled, 10000);

            PlaceAndLook(game, new Vector3(0, 2.5f, -56), 0, 0);
            _game.WaitFor(() => ScreenManager.GetScreens().OfType<CreditsScreen>().Any(), 10000);
            _game.WaitFor(() => ScreenManager.GetScreens().OfType<MainMenuScreen>().Any(), 70000);
            Assert.Null(_game.Gameplay);
        }

        [Fact]
        public void DeveloperCommentaryShowsTheDevItemsThatPlayLeavesOut()
        {
            _game.Play();
            // Plain play loads neither the DEV_Commentary1 item nor the DEV_Bob event; starting
            // Developer Commentary from the main menu must load both.
            Assert.False(_game.Do(() => ScriptingManager.ScriptedItemList.ContainsKey("DEV_Commentary1")));
            Assert.DoesNotContain("DEV_Bob", _game.Do(() => ScriptingManager.ScriptingItems.Select(e => e.Name).ToList()));

            _game.ToMainMenu();
            _game.ClickEntry("Developer Commentary");
            _game.WaitFor(() => _game.Gameplay != null && _game.Gameplay.GGame != null && _game.Gameplay.GGame.Enabled, 20000);
            Assert.True(_game.Do(() => ScriptingManager.ScriptedItemList.ContainsKey("DEV_Commentary1")));
            Assert.Contains("DEV_Bob", _game.Do(() => ScriptingManager.ScriptingItems.Select(e => e.Name).ToList()));
        }

        [Fact]
        public void EscPausesWithTheInGameMenuContinueResumesAndNewRestartsAfterConfirming()
        {
            GlasshouseGame game = _game.Play();
            // Escape pauses and opens the in-game menu with exactly these eight entries in this
            // order; Continue must unpause.
            _game.Press(Keys.Escape);
            var menu = (InGameMenuScreen)_game.Top;
            Assert.True(_game.Do(() => game.IsPaused));
            Assert.Equal(new[] { "Continue", "New", "Save", "Developer Commentary", "Load", "Options", "Controls", "Exit" },
                _game.Do(() => GameFixture.Entries(menu).Select(e => e.Message).ToArray()));
            _game.ClickEntry("Continue");
            _game.WaitFor(() => !game.IsPaused, 5000);

            // After the player has moved to z = -20, New asks first with a message box. Enter
            // accepts, and a new GlasshouseGame must start with the player back at z = 0.
            PlaceAndLook(game, new Vector3(0, 2.5f, -20), 0, 0);
            _game.Press(Keys.Escape);
            _game.ClickEntry("New");
            Assert.IsType<MessageBoxScreen>(_game.Top);
            _game.Press(Keys.Enter);
            _game.WaitFor(() => _game.Gameplay != null && _game.Gameplay.GGame != game && _game.Gameplay.GGame != null && _game.Gameplay.GGame.Enabled, 20000);
            Assert.Equal(0f, _game.Do(() => _game.Gameplay.GGame.Player.Position.Z), 0);
        }
    }
}
