using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Interfaces
{
    public interface IGlasshouseTransformable
    {
        /// <summary>
        /// The matrix that places the object in the world.
        /// </summary>
        Matrix ViewMatrix { get; }
    }
}
