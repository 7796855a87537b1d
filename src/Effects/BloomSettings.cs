namespace GlasshouseEngine.Effects
{
    /// <summary>
    /// Settings class describes all tweakable options for the bloom postprocess.
    /// </summary>
    public class BloomSettings
    {
        #region Fields
        /// <summary>
        /// Name of this preset.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Controls how bright a pixel needs to be before it will bloom.
        /// Zero makes everything bloom equally, while higher values select
        /// only brighter colors. Somewhere between 0.25 and 0.5 is good.
        /// </summary>
        public float _bloomThreshold;

        /// <summary>
        /// Controls how much blurring is applied to the bloom image.
        /// The typical range is from 1 up to 10 or so.
        /// </summary>
        public float _blurAmount;

        /// <summary>
        /// Controls the amount of the bloom and base images that
        /// will be mixed into the final scene. Range 0 to 1.
        /// </summary>
        public float _bloomIntensity;
        public float _baseIntensity;

        /// <summary>
        /// Independently controls the color saturation for the bloom and
        /// base images. Zero is totally desaturated, 1.0 leaves saturation
        /// unchanged, while higher values increase the saturation level.
        /// </summary>
        public float _bloomSaturation;
        public float _baseSaturation;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new bloom settings descriptor.
        /// </summary>
        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            this.Name = name;
            this.BloomThreshold = bloomThreshold;
            this.BlurAmount = blurAmount;
            this.BloomIntensity = bloomIntensity;
            this.BaseIntensity = baseIntensity;
            this.BloomSaturation = bloomSaturation;
            this.BaseSaturation = baseSaturation;
        }
        #endregion

        #region Presets

        /// <summary>
        /// Preset values.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            //                                          Blur   Bloom  Base   Bloom    Base
            //              Name           Thresh       Amount  Intns  Intns   Sat      Sat
            new BloomSettings("None",       0,          0,      0,      0,      0,      0),
            new BloomSettings("Default",    0.25f,      4,      1.25f,  1,      1,      0.5f),
            new BloomSettings("Soft",       1,          3,      1,      1,      1,      1),
            new BloomSettings("Desaturated",0,          8,      2,      1,      0,      1),
            new BloomSettings("Saturated",  0.25f,      4,      2,      1,      2,      0),
            new BloomSettings("Blurry",     0,          20,     1.25f,  1,      0.5f,   0.5f),
            new BloomSettings("Subtle",     0.5f,       2,      1,      1,      1,      1),
            new BloomSettings("Blinded",    0,          2,      20,     10,     0,      0),
            new BloomSettings("Harsh",      0,          0,      10,     0,      0,      0),
            new BloomSettings("Death",      0,          50,      10,     0,      0,      1)
        };


        /// <summary>
        /// Indexes into the preset settings.
        /// </summary>
        public enum BloomPreset
        {
            None=0,
            Default=1,
            Soft=2,
            Desaturated = 3,
            Saturated = 4,
            Blurry = 5,
            Subtle = 6,
            Blinded = 7,
            Harsh= 8,
            Death = 9
        };

        /// <summary>
        /// Retrieves a predefined group of bloom settings.
        /// </summary>
        public static BloomSettings GetBloomPreset(BloomPreset preset)
        {
            return PresetSettings[(int)preset].Clone();
        }


        #endregion

        public BloomSettings Clone()
        {
            return new BloomSettings(Name, BloomThreshold, BlurAmount, BloomIntensity, BaseIntensity, BloomSaturation, BaseSaturation);
        }

        public float BloomThreshold
        {
            get { return _bloomThreshold; }
            set { this._bloomThreshold = value; }
        }


        public float BlurAmount
        {
            get { return _blurAmount; }
            set { this._blurAmount = value; }
        }


        public float BloomIntensity
        {
            get { return _bloomIntensity; }
            set { this._bloomIntensity = value; }
        }


        public float BaseIntensity
        {
            get { return _baseIntensity; }
            set { this._baseIntensity = value; }
        }


        public float BloomSaturation
        {
            get { return _bloomSaturation; }
            set { this._bloomSaturation = value; }
        }


        public float BaseSaturation
        {
            get { return _baseSaturation; }
            set { this._baseSaturation = value; }
        }
    }
}
