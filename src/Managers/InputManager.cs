/*
 * Polls keyboard, gamepad and mouse once per game update, keeping the previous frame's states so
 * callers can tell a fresh press from a held one. Update also turns mouse motion, or the right
 * stick when a controller is in use, into camera rotation by re-centering the cursor each frame.
 * The query members then read these stored states to answer gameplay questions such as movement,
 * jumping, pulling, pushing and crouching, and menu questions such as up, down, select and cancel.
 * Keyboard queries pass through the remapping table filled by LoadKeyMap, so that table must be
 * loaded before any of them run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GlasshouseEngine.Settings;
using GlasshouseEngine.UI;
using LuaInterface;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GlasshouseEngine.Managers
{
    public class InputManager : GameComponent
    {
        #region Fields

        /// <summary>
        /// The Current and Last states are public so other code can make its own edge checks;
        /// Update shifts each Current state into Last before polling again.
        /// </summary>
        public KeyboardState CurrentKeyboardState;
        public GamePadState CurrentGamePadState;
        public MouseState CurrentMouseState;
        public KeyboardState LastKeyboardState;
        public GamePadState LastGamePadState;
        public MouseState LastMouseState;

        /// <summary>
        /// Static, so every InputManager and caller shares one flag; it picks stick or mouse for
        /// looking and chooses trigger or mouse buttons for pull and push.
        /// </summary>
        public static bool isUsingController = false;

        /// <summary>
        /// Holds the controller crouch toggle between frames, because the shoulder button flips it
        /// rather than being held.
        /// </summary>
        bool xboxToggleCrouch = false;

        float _mouseSensitivity;
        /// <summary>
        /// When false, Update pins the cursor to the window centre and uses its motion for camera
        /// look; when true, the cursor is left free.
        /// </summary>
        bool _mouseEnabled;

        Hashtable _keyMap;

        #endregion

        #region Constructor

        public InputManager(Game game)
            : base(game)
        {
            Enabled = true;

            _mouseSensitivity = GameSettings.SavedSettings.ControllerSensitivity;
        }

        #endregion

        #region Controls

        /// <summary>
        /// Builds a new table that replaces any earlier one, so each call starts from the given
        /// list alone.
        /// </summary>
        public void LoadKeyMap(List<KeyValuePair<Keys, Keys>> keys)
        {
            _keyMap = new Hashtable();

            foreach (KeyValuePair<Keys, Keys> pair in keys)
            {
                // Pairs where either side is Keys.None are skipped; a duplicate Value makes
                // Hashtable.Add throw.
                if (pair.Value != 0 && pair.Key != 0)
                {
                    // The table is keyed by pair.Value, so asking for pair.Value's key yields
                    // pair.Key.
                    _keyMap.Add(pair.Value, pair.Key);
                }
            }
        }

        #endregion

        #region XNA Methods

        /// <summary>
        /// Must run once per frame before any query, since every edge check compares this frame's
        /// state with the one saved here.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState = CurrentGamePadState;
            CurrentKeyboardState = Keyboard.GetState();
            CurrentGamePadState = GamePad.GetState(PlayerIndex.One);

            // Re-read every frame so a sensitivity change in the settings applies at once.
            _mouseSensitivity = GameSettings.SavedSettings.ControllerSensitivity;

            Rectangle rect = Game.Window.ClientBounds;

            var centerX = rect.Width / 2;
            var centerY = rect.Height / 2;

            var offsetX = 0;
            var offsetY = 0;

                LastMouseState = CurrentMouseState;
                CurrentMouseState = Mouse.GetState();

                // The offset is the cursor's distance from the window centre, taken as centre
                // minus position; with an 800-wide window, a cursor at x = 410 gives 400 - 410 =
                // -10.
                offsetX = centerX - CurrentMouseState.X;
                offsetY = centerY - CurrentMouseState.Y;

                if (isUsingController)
                {
                            // Replaces the mouse offsets with stick values; both centre terms
                            // cancel, leaving offsetX = -X*10 and offsetY = Y*10, so stick (0.5,
                            // 0.5) gives (-5, 5).
                            offsetX = (int)(centerX - (CurrentGamePadState.ThumbSticks.Right.X * 10 + (centerX)));
                            offsetY = (int)(centerY - (CurrentGamePadState.ThumbSticks.Right.Y * -10 + (centerY)));
                }

                // Looking happens only while the mouse is captured; re-centering after every read
                // makes the next frame's offset the motion since this one.
                if (!_mouseEnabled)
                {
                    Mouse.SetPosition(centerX, centerY);
                    RotateSmoothly(offsetX, offsetY, 0);
                }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turning capture off, by passing false, snaps the cursor to the centre at once, so the
        /// first captured frame does not see a large jump.
        /// </summary>
        public void EnableMouse(bool doEnable)
        {
            _mouseEnabled = doEnable;

            if (!doEnable)
            {
                Rectangle rect = Game.Window.ClientBounds;

                var centerX = rect.Width / 2;
                var centerY = rect.Height / 2;

                Mouse.SetPosition(centerX, centerY);
            }

        }

        /// <summary>
        /// Values arrive as raw pixel or stick offsets and are scaled by the saved sensitivity;
        /// roll is always passed as 0 from Update.
        /// </summary>
        void RotateSmoothly(float headingDegrees, float pitchDegrees, float rollDegrees)
        {
            headingDegrees *= _mouseSensitivity;
            pitchDegrees *= _mouseSensitivity;
            rollDegrees *= _mouseSensitivity;

            // While the camera manager is disabled, the look input for that frame is dropped.
            if(GlasshouseEngine.CameraManager.Enabled)
                CameraManager.ActiveCamera.Rotate(headingDegrees, pitchDegrees, rollDegrees);
        }

        #endregion

        #region Input Queries

        public bool KeyboardKeyJustPressed(Keys key)
        {
            // Remapping comes first, so a caller asking for a key is answered by whatever key the
            // map binds to it.
            key = RemapKey(key);

            // Holding gamepad X counts as E on every frame it is down, not just the first; this
            // test uses the remapped key.
            if (key == Keys.E)
            {
                if (CurrentGamePadState.Buttons.X == ButtonState.Pressed)
                {
                    return true;
                }
            }

            return CurrentKeyboardState.IsKeyDown(key)
                && LastKeyboardState.IsKeyUp(key);
        }

        public bool ControllerButtonJustPressed(Buttons button)
        {
            return CurrentGamePadState.IsButtonDown(button)
                   && LastGamePadState.IsButtonUp(button);
        }

        /// <summary>
        /// Throws if LoadKeyMap has not run, since _keyMap stays null until then.
        /// </summary>
        private Keys RemapKey(Keys key)
        {
            if (_keyMap.ContainsKey(key))
            {
                return (Keys) _keyMap[key];
            }
            
            return key;
        }

        #endregion   
     
        #region Convience

        /// <summary>
        /// Builds a camera-relative direction in the XZ plane, plus a jump component in Y. W, S, A
        /// and D are read as raw keys with no remapping.
        /// </summary>
        public Vector3 GetMovementVector()
        {
            var nextMovement = Vector3.Zero;

            // Only the Y component, the heading, is used below.
            Vector3 rot = CameraManager.ActiveCamera.CreateRotationVectorInRadians();

            if (CurrentKeyboardState.IsKeyDown(Keys.W) || CurrentGamePadState.ThumbSticks.Left.Y > 0)
            {
                // Forward is the heading turned back by 90 degrees; at heading 0 this gives X =
                // cos(-π/2) = 0 and Z = sin(-π/2) = -1. Opposite keys cancel, and diagonals are
                // not normalized, so length reaches √2.
                nextMovement.Z += (float)Math.Sin(rot.Y - MathHelper.ToRadians(90)) * 1;
                nextMovement.X += (float)Math.Cos(rot.Y - MathHelper.ToRadians(90)) * 1;
            }

            if (CurrentKeyboardState.IsKeyDown(Keys.S) || CurrentGamePadState.ThumbSticks.Left.Y < 0)
            {
                nextMovement.Z += (float)Math.Sin(rot.Y - MathHelper.ToRadians(90)) * -1;
                nextMovement.X += (float)Math.Cos(rot.Y - MathHelper.ToRadians(90)) * -1;
            }

            // Strafing uses the heading itself; at heading 0, A adds X = -1 and D adds X = +1.
            if (CurrentKeyboardState.IsKeyDown(Keys.A) || CurrentGamePadState.ThumbSticks.Left.X < 0)
            {
                nextMovement.Z += (float)Math.Sin(rot.Y) * -1;
                nextMovement.X += (float)Math.Cos(rot.Y) * -1;
            }

            if (CurrentKeyboardState.IsKeyDown(Keys.D) || CurrentGamePadState.ThumbSticks.Left.X > 0)
            {
                nextMovement.Z += (float)Math.Sin(rot.Y) * 1;
                nextMovement.X += (float)Math.Cos(rot.Y) * 1;
            }

            // Jump is an edge check, so it fires on one frame only; Space goes through the remap.
            if (KeyboardKeyJustPressed(Keys.Space) || ControllerButtonJustPressed(Buttons.A))
            {
                // The controller's jump value is a tenth of the keyboard's.
                nextMovement.Y = InputManager.isUsingController ? .1f : 1f;
            }
            
            return nextMovement;
        }

        /// <summary>
        /// Mouse edges depend on Update having saved the last state, and it does so even when the
        /// mouse is free.
        /// </summary>
        public bool LeftMouseJustPressed()
        {
            return LastMouseState.LeftButton == ButtonState.Released && CurrentMouseState.LeftButton == ButtonState.Pressed;
        }

        public bool LeftMouseJustReleased()
        {
            return LastMouseState.LeftButton == ButtonState.Pressed && CurrentMouseState.LeftButton == ButtonState.Released;
        }

        /// <summary>
        ///     Determines whether the user wants to return to the menu.
        /// </summary>
        public bool ReturnToMenu
        {
            get
            {
                // Start and BigButton count while held, not only on the frame they are first
                // pressed.
                return KeyboardKeyJustPressed(Keys.Escape) || CurrentGamePadState.Buttons.Start == ButtonState.Pressed || CurrentGamePadState.Buttons.BigButton == ButtonState.Pressed;
            }
        }

        /// <summary>
        ///     Determines whether the user wants to navigate the menu system upwards.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                // Each direction fires once per press: on a new D-pad press, or on the frame the
                // stick crosses from neutral or the opposite side.
                return KeyboardKeyJustPressed(Keys.Up) || 
                    (CurrentGamePadState.DPad.Up == ButtonState.Pressed && LastGamePadState.DPad.Up != ButtonState.Pressed) ||
                    (CurrentGamePadState.ThumbSticks.Left.Y > 0 && LastGamePadState.ThumbSticks.Left.Y <= 0);
            }
        }

        public bool MenuDown
        {
            get
            {
                return KeyboardKeyJustPressed(Keys.Down) || 
                    (CurrentGamePadState.DPad.Down == ButtonState.Pressed && LastGamePadState.DPad.Down != ButtonState.Pressed) ||
                    (CurrentGamePadState.ThumbSticks.Left.Y < 0 && LastGamePadState.ThumbSticks.Left.Y >= 0);
            }
        }

        public bool MenuLeft
        {
            get
            {
                return KeyboardKeyJustPressed(Keys.Left) || (CurrentGamePadState.DPad.Left == ButtonState.Pressed &&
                    LastGamePadState.DPad.Left != ButtonState.Pressed) ||
                    (CurrentGamePadState.ThumbSticks.Left.X < 0 && LastGamePadState.ThumbSticks.Left.X >= 0);
            }
        }

        public bool MenuRight
        {
            get {
                return KeyboardKeyJustPressed(Keys.Right) || 
                    (CurrentGamePadState.DPad.Right == ButtonState.Pressed && LastGamePadState.DPad.Right != ButtonState.Pressed) ||
                    (CurrentGamePadState.ThumbSticks.Left.X > 0 && LastGamePadState.ThumbSticks.Left.X <= 0);
            }
        }

        public bool MenuSelect
        {
            get
            {
                return KeyboardKeyJustPressed(Keys.Space) || KeyboardKeyJustPressed(Keys.Enter) ||
                       (CurrentGamePadState.Buttons.A == ButtonState.Pressed && LastGamePadState.Buttons.A != ButtonState.Pressed) ||
                       (CurrentGamePadState.Buttons.Start == ButtonState.Pressed && LastGamePadState.Buttons.Start != ButtonState.Pressed);
            }
        }

        public bool MenuCancel
        {
            get 
            {
                // Escape here is the same key that PauseGame and ReturnToMenu test, so one press
                // answers all three on that frame.
                return KeyboardKeyJustPressed(Keys.Escape) ||
                       (CurrentGamePadState.Buttons.B == ButtonState.Pressed && LastGamePadState.Buttons.B != ButtonState.Pressed) ||
                       (CurrentGamePadState.Buttons.Back == ButtonState.Pressed && LastGamePadState.Buttons.Back != ButtonState.Pressed);
            }
        }

        public bool PauseGame
        {
            get
            {
                return KeyboardKeyJustPressed(Keys.Escape) || 
                       (CurrentGamePadState.Buttons.Back == ButtonState.Pressed && LastGamePadState.Buttons.Back != ButtonState.Pressed) ||
                       (CurrentGamePadState.Buttons.Start == ButtonState.Pressed && LastGamePadState.Buttons.Start != ButtonState.Pressed);
            }
        }

        /// <summary>
        /// Pull reads the left mouse button or any right-trigger travel above 0, depending on the
        /// shared controller flag; both are held checks.
        /// </summary>
        internal bool IsUsingGravityTowards()
        {
            if (!isUsingController)
            {
                return CurrentMouseState.LeftButton == ButtonState.Pressed;
            }
            else
            {
                return CurrentGamePadState.Triggers.Right > 0;
            }
        }

        internal bool IsUsingGravityAway()
        {
            if (!isUsingController)
            {
                return CurrentMouseState.RightButton == ButtonState.Pressed;
            }
            else
            {
                return CurrentGamePadState.Triggers.Left > 0;
            }
        }

        internal bool IsToggleUseKey()
        {
            return KeyboardKeyJustPressed(Keys.E);
        }

        /// <summary>
        /// Unlike IsToggleUseKey, this reads E directly, with no remap and no gamepad X.
        /// </summary>
        internal bool IsUseKeyDown()
        {
            return CurrentKeyboardState.IsKeyDown(Keys.E);
        }

        public bool IsActionKeyPressed()
        {
            return IsToggleUseKey();
        }

        /// <summary>
        /// The keyboard crouches only while Left Control is held. On a controller, the crouch flips
        /// when the left shoulder is released.
        /// </summary>
        internal bool IsCrouching()
        {
            if (!isUsingController)
            {
                return CurrentKeyboardState.IsKeyDown(Keys.LeftControl);
            }
            else
            {
                // The release test stays true for the whole frame, so each call within one frame
                // flips the toggle again; call this once per update.
                if (CurrentGamePadState.Buttons.LeftShoulder == ButtonState.Released && LastGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    xboxToggleCrouch = !xboxToggleCrouch;
                }
                return xboxToggleCrouch;
            }
        }

        #endregion
    }
}
