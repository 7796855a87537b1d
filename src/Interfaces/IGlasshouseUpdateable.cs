/*
 * Lets an object be advanced by an Update call given game time.
 */
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Interfaces
{
    public interface IGlasshouseUpdateable
    {
        void Update(GameTime gameTime);
    }
}
