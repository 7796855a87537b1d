using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// Manages all <see cref="IGlasshouseModel"/> objects 
    /// </summary>
    /// <remarks>
    /// The ModelManager class serves as a repository for all <see cref="IGlasshouseModel"/> loaded in an application.
    /// This allows Glasshouse Components to request a model when needed
    /// by providing the <see cref="IGlasshouseModel"/>'s name.
    /// </remarks>
    public class ModelManager : GameComponent
    {
        #region Fields

        private static bool _initialized;
        private static Dictionary<string, IGlasshouseModel> _models = new Dictionary<string, IGlasshouseModel>();

        #endregion

        #region Properties

        public static bool Initialized
        {
            get { return _initialized; }
        }

        public static int ModelsLoaded
        {
            get { return _models.Count; }
        }

        #endregion

        #region General Methods

        public ModelManager( Game game )
            : base( game )
        {
        }

        public static bool ModelExists( string modelName )
        {
            return _models.ContainsKey( modelName );
        }

        /// <summary>
        /// Adds a <see cref="IGlasshouseModel"/> object to this manager.
        /// </summary>
        /// <param name="newModel">
        /// The <see cref="IGlasshouseModel"/> to add.
        /// </param>
        /// <param name="modelName">
        /// The unique name of this <see cref="IGlasshouseModel"/>.
        /// </param>
        /// <remarks>
        /// If the <see cref="ModelManager"/> is already initialized, the content of the
        /// new <see cref="IGlasshouseModel"/> is loaded immediately.
        /// </remarks>
        public static void AddModel( IGlasshouseModel newModel, string modelName )
        {
            // Make sure the name isn't null and we don't already have one by that name
            if ( modelName != null && !_models.ContainsKey( modelName ) )
            {
                // Add the new model
                _models.Add( modelName, newModel );

                // If we're already initialized, load the content
                if ( _initialized )
                    newModel.LoadContent();
            }
        }

        public static IGlasshouseModel GetModel( string modelName )
        {
            if ( modelName != null && _models.ContainsKey( modelName ) )
                return _models[ modelName ];

            return null;
        }

        #endregion

        #region XNA Methods

        public override void Initialize()
        {
            base.Initialize();

            foreach ( var iModels in _models.Values )
            {
                if ( !iModels.ReadyToRender )
                    iModels.LoadContent();
            }

            _initialized = true;
        }

        #endregion
    }
}
