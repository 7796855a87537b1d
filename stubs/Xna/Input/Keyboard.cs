// Stand-in for Microsoft XNA Framework 3.1: Keys (XNA names and values), KeyboardState, Keyboard and the window's input tracking.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Pause = 19, CapsLock = 20, Kana = 21, Kanji = 25,
        Escape = 27, ImeConvert = 28, ImeNoConvert = 29, Space = 32, PageUp = 33, PageDown = 34,
        End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40, Select = 41, Print = 42,
        Execute = 43, PrintScreen = 44, Insert = 45, Delete = 46, Help = 47,
        D0 = 48, D1 = 49, D2 = 50, D3 = 51, D4 = 52, D5 = 53, D6 = 54, D7 = 55, D8 = 56, D9 = 57,
        A = 65, B = 66, C = 67, D = 68, E = 69, F = 70, G = 71, H = 72, I = 73, J = 74, K = 75, L = 76,
        M = 77, N = 78, O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86, W = 87, X = 88,
        Y = 89, Z = 90, LeftWindows = 91, RightWindows = 92, Apps = 93, Sleep = 95,
        NumPad0 = 96, NumPad1 = 97, NumPad2 = 98, NumPad3 = 99, NumPad4 = 100, NumPad5 = 101,
        NumPad6 = 102, NumPad7 = 103, NumPad8 = 104, NumPad9 = 105, Multiply = 106, Add = 107,
        Separator = 108, Subtract = 109, Decimal = 110, Divide = 111,
        F1 = 112, F2 = 113, F3 = 114, F4 = 115, F5 = 116, F6 = 117, F7 = 118, F8 = 119, F9 = 120,
        F10 = 121, F11 = 122, F12 = 123, F13 = 124, F14 = 125, F15 = 126, F16 = 127, F17 = 128,
        F18 = 129, F19 = 130, F20 = 131, F21 = 132, F22 = 133, F23 = 134, F24 = 135,
        NumLock = 144, Scroll = 145, LeftShift = 160, RightShift = 161, LeftControl = 162,
        RightControl = 163, LeftAlt = 164, RightAlt = 165, BrowserBack = 166, BrowserForward = 167,
        BrowserRefresh = 168, BrowserStop = 169, BrowserSearch = 170, BrowserFavorites = 171,
        BrowserHome = 172, VolumeMute = 173, VolumeDown = 174, VolumeUp = 175, MediaNextTrack = 176,
        MediaPreviousTrack = 177, MediaStop = 178, MediaPlayPause = 179, LaunchMail = 180,
        SelectMedia = 181, LaunchApplication1 = 182, LaunchApplication2 = 183, OemSemicolon = 186,
        OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191,
        OemTilde = 192, ChatPadGreen = 202, ChatPadOrange = 203, OemOpenBrackets = 219, OemPipe = 220,
        OemCloseBrackets = 221, OemQuotes = 222, Oem8 = 223, OemBackslash = 226, ProcessKey = 229,
        OemCopy = 242, OemAuto = 243, OemEnlW = 244, Attn = 246, Crsel = 247, Exsel = 248,
        EraseEof = 249, Play = 250, Zoom = 251, Pa1 = 253, OemClear = 254
    }

    public struct KeyboardState
    {
        private ulong _k0, _k1, _k2, _k3;

        public KeyboardState(params Keys[] keys)
        {
            _k0 = _k1 = _k2 = _k3 = 0;
            if (keys != null)
            {
                foreach (Keys key in keys)
                {
                    Set((int)key);
                }
            }
        }

        internal KeyboardState(bool[] down)
        {
            _k0 = _k1 = _k2 = _k3 = 0;
            for (int i = 1; i < down.Length; i++)
            {
                if (down[i])
                {
                    Set(i);
                }
            }
        }

        private void Set(int code)
        {
            if (code <= 0 || code > 255)
            {
                return;
            }
            ulong bit = 1UL << (code & 63);
            switch (code >> 6)
            {
                case 0: _k0 |= bit; break;
                case 1: _k1 |= bit; break;
                case 2: _k2 |= bit; break;
                default: _k3 |= bit; break;
            }
        }

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key;
            if (code <= 0 || code > 255)
            {
                return false;
            }
            ulong word = (code >> 6) == 0 ? _k0 : (code >> 6) == 1 ? _k1 : (code >> 6) == 2 ? _k2 : _k3;
            return (word & (1UL << (code & 63))) != 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            List<Keys> keys = new List<Keys>();
            for (int code = 1; code < 256; code++)
            {
                if (IsKeyDown((Keys)code))
                {
                    keys.Add((Keys)code);
                }
            }
            return keys.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is KeyboardState))
            {
                return false;
            }
            KeyboardState other = (KeyboardState)obj;
            return _k0 == other._k0 && _k1 == other._k1 && _k2 == other._k2 && _k3 == other._k3;
        }

        public override int GetHashCode()
        {
            return (_k0 ^ _k1 ^ _k2 ^ _k3).GetHashCode();
        }

        public static bool operator ==(KeyboardState a, KeyboardState b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(KeyboardState a, KeyboardState b)
        {
            return !a.Equals(b);
        }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return InputTracker.Keyboard();
        }
    }

    // Fed by the game window's events. A key or button pressed and released between two updates
    // still reads as down until the end of the next update, so that short taps are not lost.
    internal static class InputTracker
    {
        private static readonly bool[] KeysDown = new bool[256];
        private static readonly bool[] KeysTapped = new bool[256];
        private static MouseButtons _buttonsDown;
        private static MouseButtons _buttonsTapped;
        internal static Form Window;
        internal static int Wheel;

        internal static void KeyDown(int code)
        {
            code = Map(code);
            if (code > 0)
            {
                KeysDown[code] = true;
                KeysTapped[code] = true;
            }
        }

        internal static void KeyUp(int code)
        {
            code = Map(code);
            if (code > 0)
            {
                // Windows sends PrintScreen's key-up only.
                if (!KeysDown[code] && code == (int)Keys.PrintScreen)
                {
                    KeysTapped[code] = true;
                }
                KeysDown[code] = false;
            }
        }

        // Windows Forms gives Shift, Control and Alt without a side: they are XNA's left-hand keys.
        private static int Map(int code)
        {
            switch (code)
            {
                case 16: return (int)Keys.LeftShift;
                case 17: return (int)Keys.LeftControl;
                case 18: return (int)Keys.LeftAlt;
            }
            return code > 0 && code < 256 ? code : 0;
        }

        internal static void MouseButton(MouseButtons button, bool down)
        {
            if (down)
            {
                _buttonsDown |= button;
                _buttonsTapped |= button;
            }
            else
            {
                _buttonsDown &= ~button;
            }
        }

        internal static void Clear()
        {
            Array.Clear(KeysDown, 0, KeysDown.Length);
            Array.Clear(KeysTapped, 0, KeysTapped.Length);
            _buttonsDown = MouseButtons.None;
            _buttonsTapped = MouseButtons.None;
        }

        internal static void EndFrame()
        {
            Array.Clear(KeysTapped, 0, KeysTapped.Length);
            _buttonsTapped = MouseButtons.None;
        }

        internal static KeyboardState Keyboard()
        {
            bool[] down = new bool[256];
            for (int i = 0; i < down.Length; i++)
            {
                down[i] = KeysDown[i] || KeysTapped[i];
            }
            return new KeyboardState(down);
        }

        internal static ButtonState Button(MouseButtons button)
        {
            return ((_buttonsDown | _buttonsTapped) & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
