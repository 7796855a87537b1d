/*
 * Holds a static registry of shaders keyed by label. AddShader stores and initializes a shader on
 * the engine's device. GetShader returns it, or null for a null or unknown label. The component's
 * Initialize re-initializes any registered shader not yet ready to render, then registers a
 * BasicEffect and sets the Initialized flag.
 */
#region Using Statements

using System.Collections.Generic;
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Shaders;

#endregion

namespace GlasshouseEngine.Managers
{
    public class ShaderManager : GameComponent
    {
        private static Dictionary<string, IGlasshouseShader> _shaders = new Dictionary<string, IGlasshouseShader>();

        private static bool _initialized;

        // ReSharper disable UnusedMember.Global
        public static bool Initialized { get { return _initialized; } }
        // ReSharper restore UnusedMember.Global

        public ShaderManager(Game game) : base(game)
        {
        }

        public static void AddShader(IGlasshouseShader newShader, string shaderLabel)
        {
            // A null label or one already in use leaves the registry unchanged, and the new shader
            // is not initialized.
            if (shaderLabel != null && !_shaders.ContainsKey(shaderLabel))
            {
                _shaders.Add(shaderLabel, newShader);
                newShader.Initialize(GlasshouseEngine.Device);
            }
        }

        public static IGlasshouseShader GetShader(string shaderLabel)
        {
            return shaderLabel != null
                       ? _shaders.ContainsKey(shaderLabel) ? _shaders[shaderLabel] : null
                       : null;
        }

        public override void Initialize()
        {
            base.Initialize();
            
            // Shaders added earlier whose Initialize left them not ready are tried again here.
            foreach (IGlasshouseShader shader in _shaders.Values)
            {
                if (!shader.ReadyToRender)
                {
                    shader.Initialize(GlasshouseEngine.Device);
                }
            }

            // A repeated Initialize does not duplicate this entry, because AddShader skips
            // existing labels.
            AddShader(new BasicEffect(), "BasicEffect");
            
            _initialized = true;
        }
    }
}
