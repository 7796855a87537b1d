/*
 * A texture known by its file name, with its loaded texture and readiness.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Interfaces
{
    public interface IGlasshouseTexture
    {
        #region Variables

        string FileName { get; }

        Texture BaseTexture { get; }

        bool ReadyToRender { get; }

        #endregion

        void LoadContent();
    }
}
