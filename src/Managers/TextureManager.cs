using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GlasshouseEngine.Interfaces;
using GlasshouseEngine.Textures;

namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class TextureManager : GameComponent
    {
        private static Dictionary<string, IGlasshouseTexture> _textures = new Dictionary<string, IGlasshouseTexture>();
        // static bool to help us know that the TextureManager has already been initialized
        // and as such we need to call LoadContent() when a texture is added via AddTexture().
        static bool _initialized = false;

        public static bool Initialized
        {
            get { return _initialized; }
        }

        public static int TexturesLoaded
        {
            get { return _textures.Count; }
        }

        public TextureManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Adds a texture to the texture manager. The texture is then available to all SceneObjects.
        /// </summary>
        /// <param name="newTexture">The texture to add.</param>
        public static void AddTexture(IGlasshouseTexture newTexture)
        {
            if (newTexture != null && !((TextureManager.TextureExists(newTexture.FileName))))
            {
                // Add it to list
                _textures.Add(newTexture.FileName, newTexture);

                // Load content if applicable
                if (_initialized)
                    newTexture.LoadContent();
            }
        }

        public static void AddTexture(string textureFilename, bool keepAlive)
        {
            if (textureFilename != null && !((TextureManager.TextureExists(textureFilename))))
            {
                GlasshouseTexture newTexture = new GlasshouseTexture(textureFilename);
                AddTexture(newTexture);
                newTexture.KeepAlive = keepAlive;
            }
        }

        /// <summary>
        /// Checks if a texture exists in the manager
        /// </summary>
        /// <param name="textureName">The filename of the texture to check</param>
        /// <returns></returns>
        public static bool TextureExists(string textureName)
        {
            return _textures.ContainsKey(textureName);
        }

        /// <summary>
        /// Returns the texture managed by the texture manager based on filename.
        /// </summary>
        /// <param name="textureName">The texture filename</param>
        /// <returns></returns>
        public static IGlasshouseTexture GetTexture(string textureName)
        {
            // Add it if it doesn't exist
            if (textureName != null && !_textures.ContainsKey(textureName))
            {
                GlasshouseTexture newTexture = new GlasshouseTexture(textureName);
                AddTexture(newTexture);
                return newTexture;
            }
            else if (textureName != null)
            {
                return _textures[textureName];
            }
            else
                return null;
        }

        public static Texture2D GetTexture2D(string filename)
        {
            if (filename != null && TextureManager.TextureExists(filename))
            {
                return TextureManager._textures[filename].BaseTexture as Texture2D;
            }
            else if (filename != null)
            {
                return TextureManager.GetTexture(filename).BaseTexture as Texture2D;
            }
            return null;
        }

        public static void FlushTextureManager()
        {
            List<string> toRemove = new List<string>();
            foreach (KeyValuePair<string, IGlasshouseTexture> texture in TextureManager._textures)
            {
                GlasshouseTexture t = texture.Value as GlasshouseTexture;
                if (t != null && !t.KeepAlive)
                {
                    toRemove.Add(texture.Key);
                    t.UnloadContent();
                }
            }
            foreach (string filename in toRemove)
            {
                _textures.Remove(filename);
            }
        }

        #region Initialization
        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Loop through all textures added thus far and call LoadContent() where needed
            foreach (IGlasshouseTexture texture in TextureManager._textures.Values)
            {
                if (!texture.ReadyToRender)
                    texture.LoadContent();
            }

            _initialized = true;
        }
        #endregion
    }
}
