// Stand-in for Microsoft XNA Framework 3.1: Mouse and MouseState (the cursor in the game window's client coordinates).
using System.Windows.Forms;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }

    public struct MouseState
    {
        private readonly int _x;
        private readonly int _y;
        private readonly int _wheel;
        private readonly ButtonState _left;
        private readonly ButtonState _middle;
        private readonly ButtonState _right;
        private readonly ButtonState _x1;
        private readonly ButtonState _x2;

        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
        {
            _x = x;
            _y = y;
            _wheel = scrollWheel;
            _left = leftButton;
            _middle = middleButton;
            _right = rightButton;
            _x1 = xButton1;
            _x2 = xButton2;
        }

        public int X { get { return _x; } }
        public int Y { get { return _y; } }
        public int ScrollWheelValue { get { return _wheel; } }
        public ButtonState LeftButton { get { return _left; } }
        public ButtonState MiddleButton { get { return _middle; } }
        public ButtonState RightButton { get { return _right; } }
        public ButtonState XButton1 { get { return _x1; } }
        public ButtonState XButton2 { get { return _x2; } }

        public override bool Equals(object obj)
        {
            if (!(obj is MouseState))
            {
                return false;
            }
            MouseState o = (MouseState)obj;
            return _x == o._x && _y == o._y && _wheel == o._wheel && _left == o._left && _middle == o._middle && _right == o._right && _x1 == o._x1 && _x2 == o._x2;
        }

        public override int GetHashCode()
        {
            return _x ^ (_y << 16) ^ _wheel ^ ((int)_left << 1) ^ ((int)_middle << 2) ^ ((int)_right << 3) ^ ((int)_x1 << 4) ^ ((int)_x2 << 5);
        }

        public static bool operator ==(MouseState a, MouseState b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MouseState a, MouseState b)
        {
            return !a.Equals(b);
        }
    }

    public static class Mouse
    {
        public static MouseState GetState()
        {
            Form window = InputTracker.Window;
            if (window == null || window.IsDisposed)
            {
                return new MouseState();
            }
            SD.Point p = window.PointToClient(Cursor.Position);
            return new MouseState(p.X, p.Y, InputTracker.Wheel,
                InputTracker.Button(MouseButtons.Left), InputTracker.Button(MouseButtons.Middle), InputTracker.Button(MouseButtons.Right),
                InputTracker.Button(MouseButtons.XButton1), InputTracker.Button(MouseButtons.XButton2));
        }

        // Really moves the cursor, to a point given in the window's client coordinates.
        public static void SetPosition(int x, int y)
        {
            Form window = InputTracker.Window;
            if (window == null || window.IsDisposed)
            {
                return;
            }
            Cursor.Position = window.PointToScreen(new SD.Point(x, y));
        }
    }
}
