namespace GlasshouseEngine.Interfaces
{
    /// <summary>
    /// Interface that implementing classes must adhere to in order to become loadable/unloadable by the game engine.
    /// </summary>
    public interface IGlasshouseLoadable
    {
        #region Methods

        /// <summary>
        /// Called by game engine when loadable item is added to the game.
        /// </summary>
        void LoadContent();

        /// <summary>
        /// Called by game engine when loadable item is removed from map.
        /// </summary>
        void UnloadContent();

        #endregion
    }
}
