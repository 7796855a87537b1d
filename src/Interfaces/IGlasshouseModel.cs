/*
 * Contract for a model holder: a file name, the loaded Model, a ready-to-render flag and a load
 * call.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Interfaces
{
    public interface IGlasshouseModel
    {
        #region Variables

        string FileName { get; set; }

        Model BaseModel { get; }

        bool ReadyToRender { get; }

        #endregion

        void LoadContent();
    }
}
