/*
 * Holds a model's content path and loads the XNA Model through the shared content manager when
 * LoadContent is called. ReadyToRender becomes true only after a load with a non-empty name;
 * changing FileName afterwards does not load again by itself.
 */
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.Models
{
    public class GlasshouseModel : IGlasshouseModel
    {
        #region "Members"
        private string _fileName;
        private Model _baseModel;

        private bool _readyToRender;
        #endregion

        #region "Constructors"
        public GlasshouseModel()
        {

        }

        public GlasshouseModel(string fileName)
        {
            _fileName = fileName;
        }
        #endregion


        #region "Properties"
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        public Model BaseModel
        {
            get
            {
                return _baseModel;
            }
        }

        public bool ReadyToRender
        {
            get
            {
                return _readyToRender;
            }
        }
        #endregion

        #region "Methods"
        public void LoadContent()
        {
            // A null or empty name leaves BaseModel null and ReadyToRender false.
            if (!string.IsNullOrEmpty(_fileName))
            {
                _baseModel = GlasshouseEngine.ContentManager.Load<Model>(_fileName);
                _readyToRender = true;
            }
        }
        #endregion


    }
}
