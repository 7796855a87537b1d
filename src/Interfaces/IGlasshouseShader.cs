/*
 * Contract for a shader wrapper that exposes its Effect and a ready flag. The three Initialize
 * overloads build it for a device, optionally with compiler options and an effect pool.
 * ShaderManager calls only the device-only overload.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Interfaces
{
    public interface IGlasshouseShader
    {
        #region IGlasshouseShader Members
        
        Effect BaseEffect { get; }

        bool ReadyToRender { get; }

        void Initialize(GraphicsDevice graphicsDevice);
        void Initialize(GraphicsDevice graphicsDevice, CompilerOptions compilerOptions);
        void Initialize(GraphicsDevice graphicsDevice, CompilerOptions compilerOptions, EffectPool effectPool);
        
        #endregion
    }
}
