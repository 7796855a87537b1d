// Stand-in for Microsoft XNA Framework 3.1: ContentManager, loading plain files (png, spritefont, obj, fx, xml) in place of .xnb.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Load turns a name into a full path, reads the asset on first use, and keeps it in a cache
    /// keyed by that path. ReadAsset picks the file extension and the reader from T, and wraps any
    /// read failure in a ContentLoadException. Unload disposes the cached assets and empties the
    /// cache. A texture, font, model or effect needs GraphicsDevice.Current to be set first.
    /// </summary>
    public class ContentLoadException : Exception
    {
        public ContentLoadException()
        {
        }

        public ContentLoadException(string message)
            : base(message)
        {
        }

        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ContentManager : IDisposable
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly Dictionary<string, object> _loaded = new Dictionary<string, object>(StringComparer.Ordinal);
        private string _rootDirectory = "";

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, "")
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _serviceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        public string RootDirectory
        {
            get { return _rootDirectory; }
            set { _rootDirectory = value ?? ""; }
        }

        // The same instance is returned for the same name, whatever T asks for it.
        public virtual T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentNullException("assetName");
            }
            string path = AssetPath(assetName);
            object asset;
            if (!_loaded.TryGetValue(path, out asset))
            {
                asset = ReadAsset<T>(assetName, path);
                _loaded[path] = asset;
            }
            if (!(asset is T))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". It was loaded as " + asset.GetType().Name + ", not " + typeof(T).Name + ".");
            }
            return (T)asset;
        }

        public virtual void Unload()
        {
            foreach (object asset in _loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _loaded.Clear();
        }

        public void Dispose()
        {
            Unload();
        }

        // Rooted names are used as they are; others hang off RootDirectory under the title location.
        private string AssetPath(string assetName)
        {
            string name = assetName.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(name))
            {
                name = Path.Combine(Path.Combine(StorageContainer.TitleLocation, _rootDirectory.Replace('\\', Path.DirectorySeparatorChar)), name);
            }
            return Path.GetFullPath(name);
        }

        private object ReadAsset<T>(string assetName, string path)
        {
            Type type = typeof(T);
            string extension = type == typeof(Texture) || type == typeof(Texture2D) ? ".png"
                : type == typeof(SpriteFont) ? ".spritefont"
                : type == typeof(Model) ? ".obj"
                : type == typeof(Effect) ? ".fx"
                : ".xml";
            string file = path + extension;
            if (!File.Exists(file))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + file);
            }
            try
            {
                switch (extension)
                {
                    case ".png":
                        using (SD.Image image = SD.Image.FromFile(file))
                        {
                            return new Texture2D(Device, image);
                        }
                    case ".spritefont":
                        return ReadFont(file);
                    case ".obj":
                        return ReadModel(file, Path.GetFileName(path));
                    case ".fx":
                        // Only the file's existence is checked here. Its contents are never read
                        // or compiled, unlike XNA, which builds the effect from them.
                        return new Effect(Device);
                    default:
                        using (FileStream stream = File.OpenRead(file))
                        {
                            return new XmlSerializer(type).Deserialize(stream);
                        }
                }
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\" from " + file + ": " + e.Message, e);
            }
        }

        private GraphicsDevice Device
        {
            get { return GraphicsDevice.Current; }
        }

        // XNA's font description XML: FontName, Size and Style.
        private static SpriteFont ReadFont(string file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            string name = Text(document, "FontName", "");
            float size = float.Parse(Text(document, "Size", "12"), CultureInfo.InvariantCulture);
            SD.FontStyle style = SD.FontStyle.Regular;
            foreach (string part in Text(document, "Style", "Regular").Split(','))
            {
                string word = part.Trim();
                if (word.Equals("Bold", StringComparison.OrdinalIgnoreCase))
                {
                    style |= SD.FontStyle.Bold;
                }
                else if (word.Equals("Italic", StringComparison.OrdinalIgnoreCase))
                {
                    style |= SD.FontStyle.Italic;
                }
            }
            return new SpriteFont(name, size, style);
        }

        private static string Text(XmlDocument document, string element, string fallback)
        {
            XmlNodeList nodes = document.GetElementsByTagName(element);
            return nodes.Count > 0 ? nodes[0].InnerText.Trim() : fallback;
        }

        // Wavefront: only the "v x y z" lines matter.
        private Model ReadModel(string file, string name)
        {
            List<Vector3> vertices = new List<Vector3>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string[] parts = raw.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 4 && parts[0] == "v")
                {
                    vertices.Add(new Vector3(
                        float.Parse(parts[1], CultureInfo.InvariantCulture),
                        float.Parse(parts[2], CultureInfo.InvariantCulture),
                        float.Parse(parts[3], CultureInfo.InvariantCulture)));
                }
            }
            Vector3 min = Vector3.Zero;
            Vector3 max = Vector3.Zero;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector3 v = vertices[i];
                min = i == 0 ? v : new Vector3(Math.Min(min.X, v.X), Math.Min(min.Y, v.Y), Math.Min(min.Z, v.Z));
                max = i == 0 ? v : new Vector3(Math.Max(max.X, v.X), Math.Max(max.Y, v.Y), Math.Max(max.Z, v.Z));
            }
            // The model keeps only these bounds, with no meshes. Vertices (0,0,0) and (2,0,0) give
            // centre (1,0,0) and radius 1. A file with no v lines gives an all-zero box and
            // sphere.
            Vector3 centre = new Vector3((min.X + max.X) / 2f, (min.Y + max.Y) / 2f, (min.Z + max.Z) / 2f);
            float radius = 0f;
            foreach (Vector3 v in vertices)
            {
                float dx = v.X - centre.X, dy = v.Y - centre.Y, dz = v.Z - centre.Z;
                radius = Math.Max(radius, (float)Math.Sqrt(dx * dx + dy * dy + dz * dz));
            }
            return new Model(Device, name, new BoundingBox(min, max), new BoundingSphere(centre, radius));
        }
    }
}
