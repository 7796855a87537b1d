/*
 * Holds graphics, audio and control options in one static instance, which is read from and written
 * to an XML file through SerializationHelper. Each property setter raises a shared static flag
 * when the value changes, and Save writes only while that flag is set. The constructor rebuilds a
 * static table of screen resolutions grouped by aspect ratio. Initialize or Load must run before
 * SavedSettings is used; until then it is null.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using GlasshouseEngine.Helpers;

namespace GlasshouseEngine.Settings
{
    [Serializable]
    public class GameSettings
    {
        /// <summary>
        /// Only the file name is given; where it is stored is left to SerializationHelper.
        /// </summary>
        private const string SettingsFilename = "GameSetting.xml";

        /// <summary>
        /// Keyed by float ratios such as 16f/10f, so lookups need an exactly equal float.
        /// 1280f/800f gives the same float as 16f/10f, because both divisions round the same exact
        /// quotient 1.6.
        /// </summary>
        private static Dictionary<float, Dictionary<string, Vector2>> _resolutions;
        public static Dictionary<float, Dictionary<string, Vector2>> Resolutions
        {
            get { return _resolutions; }
        }

        private int _resolutionWidth;
        public int ResolutionWidth
        {
            get { return _resolutionWidth; }
            // The flag is static, so a change on any instance marks the settings for saving; the
            // flag is raised before the value is stored.
            set { if (_resolutionWidth != value) _needSave = true; _resolutionWidth = value; }
        }
        private int _resolutionHeight;
        public int ResolutionHeight
        {
            get { return _resolutionHeight; }
            set { if (_resolutionHeight != value) _needSave = true; _resolutionHeight = value; }
        }
        private bool _fullscreen;
        public bool Fullscreen
        {
            get { return _fullscreen; }
            set { if (_fullscreen != value) _needSave = true; _fullscreen = value; }
        }

        /// <summary>
        /// These defaults survive whenever a fresh instance replaces a failed load.
        /// </summary>
        private bool _postScreenEffects = true;
        public bool PostScreenEffects
        {
            get { return _postScreenEffects; }
            set { if (_postScreenEffects != value) _needSave = true; _postScreenEffects = value; }
        }

        private bool _reflections = true;
        public bool Reflections
        {
            get { return _reflections; }
            set { if (_reflections != value) _needSave = true; _reflections = value; }
        }
        private bool _refractions = true;
        public bool Refractions
        {
            get { return _refractions; }
            set { if (_refractions != value) _needSave = true; _refractions = value; }
        }
        private bool _shadowMapping = true;
        public bool ShadowMapping
        {
            get { return _shadowMapping; }
            set { if (_shadowMapping != value) _needSave = true; _shadowMapping = value; }
        }

        private bool _bloom = true;
        public bool Bloom
        {
            get { return _bloom; }
            set { if (_bloom != value) _needSave = true; _bloom = value; }
        }

        private bool _highDetail = true;
        public bool HighDetail
        {
            get { return _highDetail; }
            set { if (_highDetail != value) _needSave = true; _highDetail = value; }
        }

        /// <summary>
        /// Volumes and sensitivity are stored as given, with no range check.
        /// </summary>
        private float _soundVolume = 0.8f;
        public float SoundVolume
        {
            get { return _soundVolume; }
            set { if (_soundVolume != value) _needSave = true; _soundVolume = value; }
        }
        private float _musicVolume = 0.6f;
        public float MusicVolume
        {
            get { return _musicVolume; }
            set { if (_musicVolume != value) _needSave = true; _musicVolume = value; }
        }
        private float _controllerSensitivity = 0.3f;
        public float ControllerSensitivity
        {
            get { return _controllerSensitivity; }
            set { if (_controllerSensitivity != value) _needSave = true; _controllerSensitivity = value; }
        }

        private KeyMap _keyMap;
        public KeyMap KeyMap
        {
            get { return _keyMap; }
            set { if (_keyMap != value) _needSave = true; _keyMap = value; }
        }

        /// <summary>
        /// Private, so outside code reaches settings only through SavedSettings.
        /// </summary>
        private GameSettings()
        {
            _keyMap = new KeyMap();

            // Replaces the static table on every construction; a reference taken earlier from
            // Resolutions still points at the old table.
            _resolutions = new Dictionary<float, Dictionary<string, Vector2>>();

            Dictionary<string, Vector2> resolutions1610 = new 
                Dictionary<string, Vector2>() { 
                    { 
                        "720 x 450", 
                        new Vector2(720, 450) 
                    }, 
                    { 
                        "960 x 600", 
                        new Vector2(960, 600) 
                    }, 
                    { 
                        "1280 x 800", 
                        new Vector2(1280, 800) 
                    },
                    { 
                        "1440 x 900", 
                        new Vector2(1440, 900) 
                    },
                    {
                        "1600 x 1000",
                        new Vector2(1600, 1000)
                    },
                    { 
                        "1920 x 1200", 
                        new Vector2(1920, 1200) 
                    }
                };

            _resolutions.Add(16.0f/10.0f, resolutions1610);

            Dictionary<string, Vector2> resolutions169 = new Dictionary<string, Vector2>();

            resolutions169.Add("848 x 480", new Vector2(848, 480));
            resolutions169.Add("1280 x 720", new Vector2(1280, 720));
            resolutions169.Add("1360 x 768", new Vector2(1360, 768));
            resolutions169.Add("1920 x 1080", new Vector2(1920, 1080));

            _resolutions.Add(16.0f / 9.0f, resolutions169);


            Dictionary<string, Vector2> resolutions43 = new Dictionary<string, Vector2>() { 
                { 
                    "640 x 480", 
                    new Vector2(640, 480) 
                }, 
                { 
                    "720 x 576", 
                    new Vector2(720, 576) 
                }, 
                { 
                    "800 x 600", 
                    new Vector2(800, 600) 
                },
                { 
                    "1024 x 768", 
                    new Vector2(1024, 768) 
                },
                { 
                    "1152 x 864", 
                    new Vector2(1152, 864) 
                },
                { 
                    "1280 x 960", 
                    new Vector2(1280, 960) 
                },
                {
                    "1280 x 1024 (LCD)",
                    new Vector2(1280,1024)
                },
                { 
                    "1920 x 1440", 
                    new Vector2(1920, 1440) 
                }
            };
            // 1280 x 1024 (ratio 1.25) can be reached only through the 4:3 key.
            _resolutions.Add(4.0f/3.0f, resolutions43);
        }

        private static GameSettings _savedSettings;
        public static GameSettings SavedSettings
        {
            get { return _savedSettings; }
        }

        /// <summary>
        /// Constructing first guarantees the resolution table exists before Load replaces the
        /// instance.
        /// </summary>
        public static void Initialize()
        {
            _savedSettings = new GameSettings();
            Load();   
        }

        private static bool _needSave = false;

        public static void Load()
        {
            // The flag is cleared before loading, so any setter that runs during the load can
            // still raise it.
            _needSave = false;
            _savedSettings = SerializationHelper.Load(SettingsFilename, typeof(GameSettings)) as GameSettings;
            // The as cast turns both a null result and a result of another type into null, and
            // both fall back to defaults.
            if (_savedSettings == null)
            {
                _savedSettings = new GameSettings();
            }
        }

        public static void Save()
        {
            // Nothing is written when no setter has changed a value since the last Load.
            if (!_needSave) return;

            // The instance is replaced by what the helper returns, and the flag stays set, so
            // every later Save writes again.
            _savedSettings = SerializationHelper.Save(SettingsFilename, typeof(GameSettings), _savedSettings) as GameSettings;
        }
    }
}
