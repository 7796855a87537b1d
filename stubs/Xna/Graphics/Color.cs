// Stand-in for Microsoft XNA Framework 3.1: Graphics.Color (real; 8-bit RGBA, float inputs clamped to [0,1]).
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Unlike XNA's Color, this struct defines no == or != operators, no Equals override and no
    /// PackedValue, so code that uses them will not build against it.
    /// </summary>
    [Serializable]
    public struct Color
    {
        private byte _r, _g, _b, _a;

        public Color(byte r, byte g, byte b)
        {
            _r = r;
            _g = g;
            _b = b;
            _a = 255;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            _r = r;
            _g = g;
            _b = b;
            _a = a;
        }

        public Color(float r, float g, float b, float a)
        {
            _r = ToByte(r);
            _g = ToByte(g);
            _b = ToByte(b);
            _a = ToByte(a);
        }

        public Color(Vector3 v)
            : this(v.X, v.Y, v.Z, 1f)
        {
        }

        public Color(Vector4 v)
            : this(v.X, v.Y, v.Z, v.W)
        {
        }

        private static byte ToByte(float v)
        {
            if (!(v > 0f))
            {
                return 0;
            }
            return v >= 1f ? (byte)255 : (byte)Math.Round(v * 255f);
        }

        public byte R { get { return _r; } set { _r = value; } }
        public byte G { get { return _g; } set { _g = value; } }
        public byte B { get { return _b; } set { _b = value; } }
        public byte A { get { return _a; } set { _a = value; } }

        public Vector3 ToVector3()
        {
            return new Vector3(_r / 255f, _g / 255f, _b / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(_r / 255f, _g / 255f, _b / 255f, _a / 255f);
        }

        public static Color Aqua { get { return new Color(0, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color BlueViolet { get { return new Color(138, 43, 226); } }
        public static Color Cyan { get { return new Color(0, 255, 255); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Pink { get { return new Color(255, 192, 203); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color SlateGray { get { return new Color(112, 128, 144); } }
        public static Color TransparentWhite { get { return new Color(255, 255, 255, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", _r, _g, _b, _a);
        }
    }
}
