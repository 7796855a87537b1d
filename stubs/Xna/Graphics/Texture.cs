// Stand-in for Microsoft XNA Framework 3.1: GraphicsResource, textures (real pixels in a Bitmap) and render targets.
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        private GraphicsDevice _device;

        internal GraphicsResource(GraphicsDevice graphicsDevice)
        {
            _device = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return _device; }
        }

        public bool IsDisposed { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                Dispose(true);
                IsDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        internal abstract SD.Bitmap Image { get; }

        // Writes the texture's pixels as an image file.
        public void Save(string filename, ImageFileFormat format)
        {
            ImageFormat imageFormat = format == ImageFileFormat.Bmp ? ImageFormat.Bmp : format == ImageFileFormat.Jpg ? ImageFormat.Jpeg : ImageFormat.Png;
            Image.Save(filename, imageFormat);
        }
    }

    public class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        private readonly SurfaceFormat _format;
        private SD.Bitmap _bitmap;

        // True while no pixel has been set: the texture is known to be fully transparent.
        internal bool Blank = true;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : base(graphicsDevice)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height");
            }
            _width = width;
            _height = height;
            _format = format;
        }

        // A texture holding a copy of an image (for ContentManager).
        internal Texture2D(GraphicsDevice graphicsDevice, SD.Image image)
            : this(graphicsDevice, image.Width, image.Height, 1, TextureUsage.None, SurfaceFormat.Color)
        {
            using (SD.Graphics g = SD.Graphics.FromImage(Bitmap))
            {
                g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
                g.DrawImage(image, new SD.Rectangle(0, 0, _width, _height), 0, 0, image.Width, image.Height, SD.GraphicsUnit.Pixel);
            }
            Blank = false;
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public SurfaceFormat Format
        {
            get { return _format; }
        }

        internal SD.Bitmap Bitmap
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                if (_bitmap == null)
                {
                    _bitmap = new SD.Bitmap(_width, _height, PixelFormat.Format32bppPArgb);
                }
                return _bitmap;
            }
        }

        internal override SD.Bitmap Image
        {
            get { return Bitmap; }
        }

        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            SD.Rectangle area = Area(rect);
            int[] pixels = new int[area.Width * area.Height];
            int count = Math.Min(Math.Min(elementCount, pixels.Length), data.Length - startIndex);
            for (int i = 0; i < count; i++)
            {
                pixels[i] = Premultiply(ToArgb(data[startIndex + i]));
            }
            BitmapData locked = Bitmap.LockBits(area, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            try
            {
                for (int row = 0; row < area.Height; row++)
                {
                    Marshal.Copy(pixels, row * area.Width, new IntPtr(locked.Scan0.ToInt64() + (long)row * locked.Stride), area.Width);
                }
            }
            finally
            {
                Bitmap.UnlockBits(locked);
            }
            Blank = false;
        }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            SD.Rectangle area = Area(rect);
            int[] pixels = new int[area.Width * area.Height];
            BitmapData locked = Bitmap.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            try
            {
                for (int row = 0; row < area.Height; row++)
                {
                    Marshal.Copy(new IntPtr(locked.Scan0.ToInt64() + (long)row * locked.Stride), pixels, row * area.Width, area.Width);
                }
            }
            finally
            {
                Bitmap.UnlockBits(locked);
            }
            int count = Math.Min(Math.Min(elementCount, pixels.Length), data.Length - startIndex);
            for (int i = 0; i < count; i++)
            {
                data[startIndex + i] = FromArgb<T>(Unpremultiply(pixels[i]));
            }
        }

        private SD.Rectangle Area(Rectangle? rect)
        {
            SD.Rectangle area = rect.HasValue ? new SD.Rectangle(rect.Value.X, rect.Value.Y, rect.Value.Width, rect.Value.Height) : new SD.Rectangle(0, 0, _width, _height);
            if (area.Width <= 0 || area.Height <= 0 || !new SD.Rectangle(0, 0, _width, _height).Contains(area))
            {
                throw new ArgumentException("The rectangle is empty or outside the texture.", "rect");
            }
            return area;
        }

        // Colour values are 0xAARRGGBB, as XNA's packed Color.
        private static int ToArgb<T>(T value)
        {
            object boxed = value;
            if (boxed is Color)
            {
                Color c = (Color)boxed;
                return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
            }
            if (boxed is uint)
            {
                return unchecked((int)(uint)boxed);
            }
            if (boxed is int)
            {
                return (int)boxed;
            }
            throw new NotSupportedException("Texture data of type " + typeof(T).Name + " is not supported.");
        }

        private static T FromArgb<T>(int argb)
        {
            object result;
            if (typeof(T) == typeof(Color))
            {
                result = new Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
            }
            else if (typeof(T) == typeof(uint))
            {
                result = unchecked((uint)argb);
            }
            else if (typeof(T) == typeof(int))
            {
                result = argb;
            }
            else
            {
                throw new NotSupportedException("Texture data of type " + typeof(T).Name + " is not supported.");
            }
            return (T)result;
        }

        private static int Premultiply(int argb)
        {
            int a = (argb >> 24) & 255;
            if (a == 255)
            {
                return argb;
            }
            int r = ((argb >> 16) & 255) * a / 255;
            int g = ((argb >> 8) & 255) * a / 255;
            int b = (argb & 255) * a / 255;
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        private static int Unpremultiply(int argb)
        {
            int a = (argb >> 24) & 255;
            if (a == 255 || a == 0)
            {
                return argb;
            }
            int r = Math.Min(255, ((argb >> 16) & 255) * 255 / a);
            int g = Math.Min(255, ((argb >> 8) & 255) * 255 / a);
            int b = Math.Min(255, (argb & 255) * 255 / a);
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _bitmap != null)
            {
                _bitmap.Dispose();
                _bitmap = null;
            }
            base.Dispose(disposing);
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        private readonly int _width;
        private readonly int _height;
        private readonly SurfaceFormat _format;

        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height, SurfaceFormat format)
            : base(graphicsDevice)
        {
            _width = width;
            _height = height;
            _format = format;
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public SurfaceFormat Format
        {
            get { return _format; }
        }
    }

    // Nothing is rendered into it: its texture stays transparent.
    public class RenderTarget2D : RenderTarget
    {
        private Texture2D _texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, format)
        {
        }

        public Texture2D GetTexture()
        {
            if (_texture == null)
            {
                _texture = new Texture2D(GraphicsDevice, Width, Height, 1, TextureUsage.None, Format);
            }
            return _texture;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _texture != null)
            {
                _texture.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
