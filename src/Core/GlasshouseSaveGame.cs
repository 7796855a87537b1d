using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Serialization;

using GlasshouseEngine.Helpers;

namespace GlasshouseEngine.Core
{
    /// <summary>
    /// Represents a Glasshouse save game.
    /// </summary>
    [Serializable]
    public class GlasshouseSaveGame
    {
        /// <summary>
        /// All save games are prepended with this.
        /// </summary>
        public static string SaveGamePrepend = "Slot";
        /// <summary>
        /// The filename of the save game.
        /// </summary>
        public static string SaveGameFilename = "_SaveGame.xml";
        /// <summary>
        /// Indicates we need to save the Glasshouse save game.
        /// </summary>
        private static bool _needSave;

        /// <summary>
        /// The currently loaded instance of GlasshouseSaveGame.
        /// </summary>
        private static GlasshouseSaveGame _loadedInstance;
        /// <summary>
        /// Is developer commentary turned on for new game?
        /// </summary>
        private bool _isDeveloperCommentary;
        /// <summary>
        /// The current level we're loading. Will go by level number in this.
        /// </summary>
        private string _currentLevel;
        /// <summary>
        /// The time at which this save game was made.
        /// </summary>
        private DateTime _currentTime;
        /// <summary>
        /// The name of this spec'ed save game.
        /// </summary>
        private string _saveName;
        /// <summary>
        /// The name of the level this save game represents.
        /// </summary>
        private string _levelName;

        /// <summary>
        /// Gets the default instance of the currently loaded profile.
        /// </summary>
        public static GlasshouseSaveGame Default
        {
            get { return _loadedInstance; }
        }

        /// <summary>
        /// Gets or sets the flag to turn commentaries on or off.
        /// </summary>
        public bool DeveloperCommentary
        {
            get { return _isDeveloperCommentary; }
            set { if ( _isDeveloperCommentary != value ) { _needSave = true; } _isDeveloperCommentary = value; }
        }

        /// <summary>
        /// Gets or sets the current level we're at.
        /// </summary>
        public string CurrentLevel
        {
            get { return _currentLevel; }
            set { if ( _currentLevel != value ) { _needSave = true; } _currentLevel = value; }
        }

        /// <summary>
        /// Gets or sets the time at which this save game was made.
        /// </summary>
        public DateTime CurrentTime
        {
            get { return _currentTime; }
            set { if ( _currentTime != value ) { _needSave = true; } _currentTime = value; }
        }

        /// <summary>
        /// Gets or sets the save game name.
        /// </summary>
        public string SaveName
        {
            get { return _saveName; }
            set { if ( _saveName != value ) { _needSave = true; } _saveName = value; }
        }

        /// <summary>
        /// Gets or sets the level name of this save game.
        /// </summary>
        public string LevelName
        {
            get { return _levelName; }
            set { if ( _levelName != value ) { _needSave = true; } _levelName = value; }
        }

        #region Logic

        /// <summary>
        /// Initializes the save game object.
        /// </summary>
        public static void Initialize()
        {
            _loadedInstance = new GlasshouseSaveGame();
        }

        /// <summary>
        /// Gets all the save games stored on this machine.
        /// </summary>
        /// <returns>The file names of the save games.</returns>
        public static List<string> GetSaveGameFileNames()
        {
            String[] files = FileHelper.GetContentFileNames();
            List<string> saveNames = new List<string>();

            foreach ( string s in files )
            {
                if ( s.IndexOf( SaveGameFilename ) != -1 )
                    saveNames.Add( s );
            }

            return saveNames;
        }
        /// <summary>
        /// Gets the "friendly" save game name.
        /// </summary>
        /// <param name="saveGame">A Glasshouse save game.</param>
        /// <returns>The friendly save game name.</returns>
        public static string GetFriendlySaveName( GlasshouseSaveGame saveGame )
        {
            return saveGame.LevelName + " - " + saveGame.CurrentTime.ToShortTimeString() + " " + saveGame.CurrentTime.ToLongDateString();
        }

        /// <summary>
        /// Load the save game in the current slot. 
        /// </summary>
        /// <param name="i">The current slot.</param>
        /// <returns>The current save game.</returns>
        public static GlasshouseSaveGame LoadSavedSlot( int i )
        {
            string fileName = SaveGamePrepend + i + GetDefaultSaveName() + ".xml";
            return Load( fileName );
        }

        /// <summary>
        /// Loads the save game passed in as the filename.
        /// </summary>
        /// <param name="customFileName">The filename of the save game to load.</param>
        /// <returns>The loaded save game.</returns>
        public static GlasshouseSaveGame Load( string customFileName )
        {
            _loadedInstance = LoadInstance( customFileName );
            return _loadedInstance;
        }

        /// <summary>
        /// Loads the save game passed in as the filename.
        /// </summary>
        /// <param name="customFileName">The filename of the save game to load.</param>
        /// <returns>The loaded save game.</returns>
        public static GlasshouseSaveGame LoadInstance( string customFileName )
        {
            if ( customFileName.Length == 0 )
                return Load();

            return SerializationHelper.Load( customFileName, typeof( GlasshouseSaveGame ) ) as GlasshouseSaveGame;
        }

        /// <summary>
        /// Load the current Glasshouse game.
        /// </summary>
        /// <returns>The loaded save game.</returns>
        public static GlasshouseSaveGame Load()
        {
            return Load( SaveGameFilename );
        }

        /// <summary>
        /// Saves this Glasshouse game state.
        /// </summary>
        /// <param name="customFileName">The filename to serialize this game state as.</param>
        public static void Save( string customFileName )
        {
            // If we don't need to save, don't
            if ( !_needSave )
                return;

            _loadedInstance = SerializationHelper.Save( customFileName + SaveGameFilename, typeof( GlasshouseSaveGame ), _loadedInstance ) as GlasshouseSaveGame;
            _needSave = false;
        }

        /// <summary>
        /// Save the glasshouse game state.
        /// </summary>
        public static void Save()
        {
            // If we don't need to save, don't
            if ( !_needSave )
                return;

            _loadedInstance = SerializationHelper.Save( SaveGameFilename, typeof( GlasshouseSaveGame ), _loadedInstance ) as GlasshouseSaveGame;
            _needSave = false;
        }

        public static string GetDefaultSaveName()
        {
            return SaveGameFilename.Substring( 0, SaveGameFilename.LastIndexOf( "." ) );
        }
        #endregion
    }
}
