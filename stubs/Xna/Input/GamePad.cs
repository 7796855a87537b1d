// Stand-in for Microsoft XNA Framework 3.1: GamePad and its state types; no controller is ever attached.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        RightTrigger = 4194304,
        LeftTrigger = 8388608
    }

    public struct GamePadButtons
    {
        private readonly Buttons _buttons;

        public GamePadButtons(Buttons buttons)
        {
            _buttons = buttons;
        }

        internal Buttons Value { get { return _buttons; } }

        private ButtonState Get(Buttons b)
        {
            return (_buttons & b) == b ? ButtonState.Pressed : ButtonState.Released;
        }

        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }
        public ButtonState X { get { return Get(Buttons.X); } }
        public ButtonState Y { get { return Get(Buttons.Y); } }
        public ButtonState Back { get { return Get(Buttons.Back); } }
        public ButtonState Start { get { return Get(Buttons.Start); } }
        public ButtonState BigButton { get { return Get(Buttons.BigButton); } }
        public ButtonState LeftShoulder { get { return Get(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return Get(Buttons.LeftStick); } }
        public ButtonState RightStick { get { return Get(Buttons.RightStick); } }
    }

    public struct GamePadDPad
    {
        private readonly ButtonState _up, _down, _left, _right;

        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
        {
            _up = upValue;
            _down = downValue;
            _left = leftValue;
            _right = rightValue;
        }

        public ButtonState Up { get { return _up; } }
        public ButtonState Down { get { return _down; } }
        public ButtonState Left { get { return _left; } }
        public ButtonState Right { get { return _right; } }
    }

    public struct GamePadThumbSticks
    {
        private readonly Vector2 _left, _right;

        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            _left = leftThumbstick;
            _right = rightThumbstick;
        }

        public Vector2 Left { get { return _left; } }
        public Vector2 Right { get { return _right; } }
    }

    public struct GamePadTriggers
    {
        private readonly float _left, _right;

        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            _left = leftTrigger;
            _right = rightTrigger;
        }

        public float Left { get { return _left; } }
        public float Right { get { return _right; } }
    }

    public struct GamePadState
    {
        private readonly GamePadThumbSticks _thumbSticks;
        private readonly GamePadTriggers _triggers;
        private readonly GamePadButtons _buttons;
        private readonly GamePadDPad _dPad;
        private readonly bool _connected;

        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            _thumbSticks = thumbSticks;
            _triggers = triggers;
            _buttons = buttons;
            _dPad = dPad;
            _connected = true;
        }

        public bool IsConnected { get { return _connected; } }
        public GamePadButtons Buttons { get { return _buttons; } }
        public GamePadDPad DPad { get { return _dPad; } }
        public GamePadThumbSticks ThumbSticks { get { return _thumbSticks; } }
        public GamePadTriggers Triggers { get { return _triggers; } }

        public bool IsButtonDown(Buttons button)
        {
            Buttons down = _buttons.Value;
            if (_dPad.Up == ButtonState.Pressed) down |= Input.Buttons.DPadUp;
            if (_dPad.Down == ButtonState.Pressed) down |= Input.Buttons.DPadDown;
            if (_dPad.Left == ButtonState.Pressed) down |= Input.Buttons.DPadLeft;
            if (_dPad.Right == ButtonState.Pressed) down |= Input.Buttons.DPadRight;
            return button != 0 && (down & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !IsButtonDown(button);
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return false;
        }
    }
}
