/*
 * Smooths a stream of input values in two stages, with one DataSmoother per axis. Each Update
 * first replaces the value with a weighted average of the recent inputs, where each older input
 * counts sensitivity times as much as the next newer one. It then averages that result with the
 * previous call's result. Vector2Smoother and Vector3Smoother feed each component to its own
 * smoother, so each axis keeps a separate history and one instance should be fed one input stream.
 */
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Helpers
{
    public class DataSmoother
    {
        /// <summary>
        /// The Default size of the mouse smoothing cache.
        /// </summary>
        protected const int MOUSE_SMOOTHING_CACHE_SIZE = 10;
        /// <summary>
        /// The Default sensitivity when smoothing.
        /// </summary>
        protected const float DEFAULT_SMOOTHING_SENSITIVITY = .5f;

        // For two stage mouse smoothing
        protected float[] movement;
        
        /// <summary>
        /// Used to smooth mouse movement.
        /// </summary>
        protected float[] smoothingCache;
        /// <summary>
        /// Scratch result shared by the two stages. The filter writes the weighted average here,
        /// and the second stage reads it and overwrites it with the final output.
        /// </summary>
        protected float smoothedMovement;
        protected float smoothingSensitivity;

        /// <summary>
        /// Selects which of the two movement slots receives the next filtered value. It flips
        /// between 0 and 1 on every call.
        /// </summary>
        protected int index;

        /// <summary>
        /// Constructor that uses default values for cache size and sensitivity.
        /// </summary>
        public DataSmoother() : this(MOUSE_SMOOTHING_CACHE_SIZE, DEFAULT_SMOOTHING_SENSITIVITY) { }
        /// <summary>
        /// Constructor that uses default value for sensitivity, but specifies the cacheSize.
        /// </summary>
        /// <param name="cacheSize">The cache size that should be used.</param>
        public DataSmoother(int cacheSize) : this(cacheSize, DEFAULT_SMOOTHING_SENSITIVITY) { }
        /// <summary>
        /// Constructor that specifies both the cache size and the sensitivity.
        /// </summary>
        /// <param name="cacheSize">The cache size that should be used.</param>
        /// <param name="sensitivity">The sensitivity that should be used.</param>
        public DataSmoother(int cacheSize, float sensitivity)
        {
            // cacheSize must be at least 1, because with an empty cache the filter computes 0
            // divided by 0, which is NaN. The cache starts as zeros, so early outputs are pulled
            // toward 0.
            smoothingCache = new float[cacheSize];
            // Weight ratio between neighbouring samples: 0 keeps only the newest input, and 1
            // gives a plain mean over the whole cache.
            smoothingSensitivity = sensitivity;
            index = 0;
            // The two slots hold the newest and the previous filtered values for the second stage.
            movement = new float[2];
            movement[0] = 0.0f;
            movement[1] = 0.0f;
        }

        /// <summary>
        /// Call this update method when you want to have that data be updated.
        /// </summary>
        /// <param name="number">The data that should be smoothed.</param>
        /// <returns>A value that has been filtered and smoothed.</returns>
        public float Update(float number)
        {
            // The filtered value lands in smoothedMovement and is passed on as the second stage's
            // input, which then replaces it.
            PerformMouseFiltering(number);
            PerformMouseSmoothing(smoothedMovement);
            return smoothedMovement;
        }

        /// <summary>
        /// An Update() that accepts an int as a parameter.
        /// </summary>
        /// <param name="number">The int that should be updated.</param>
        /// <returns></returns>
        public float Update(int number)
        {
            // The int is widened to float first, so int and float inputs go into the same cache.
            return Update((float)number);
        }

        private void PerformMouseFiltering(float x)
        {
            // Shifting from the back keeps every value, while going front to back would copy
            // cache[0] into every slot. The oldest value falls off the end.
            for (int i = smoothingCache.Length - 1; i > 0; --i) // Start from the end and work towards the front of the list!
                smoothingCache[i] = smoothingCache[i - 1];
            smoothingCache[0] = x;

            // The weights run 1, s, s squared and so on, so with the defaults (10 slots, s = 0.5)
            // the factors sum to about 1.998.
            float sum = 0; // store sum here
            float sum_of_factors = 0;
            float scale = 1.0f;
            for (int i = 0; i < smoothingCache.Length; ++i)
            {
                sum += smoothingCache[i] * scale;
                sum_of_factors += 1.0f * scale; // 1.0f * scale holds the sensitivity factor
                scale *= smoothingSensitivity;
            }
            // Dividing by the weight sum keeps a constant input unchanged, so ten 10s give 10. A
            // first input of 10 after zeros gives 10 / 1.998, about 5.005.
            smoothedMovement = sum / sum_of_factors;
        }
        private void PerformMouseSmoothing(float x)
        {
            // Each output is the mean of this call's filtered value and the previous call's. On
            // the first call the other slot is still 0, so 5.005 becomes about 2.502.
            movement[index] = x;
            smoothedMovement = movement[0] + movement[1];
            smoothedMovement = smoothedMovement * .5f;
            // Toggling makes the two slots take turns holding the newest and the previous value.
            index ^= 1;
            movement[index] = 0.0f;
        }
    }

    /// <summary>
    /// This class smoothes out input in Vector2 form.
    /// </summary>
    public class Vector2Smoother
    {
        /// <summary>
        /// Manages smoothing data for the x-axis.
        /// </summary>
        protected DataSmoother _smootherX = new DataSmoother();
        /// <summary>
        /// Manages smoothing data for the y-axis.
        /// </summary>
        protected DataSmoother _smootherY = new DataSmoother();

        /// <summary>
        /// Default constructor that constructs two DataSmoothers with default settings.
        /// </summary>
        public Vector2Smoother()
        {
            // Create a smoother for each axis representing the cache size and the sensitivity
            _smootherX = new DataSmoother(); // defaults
            _smootherY = new DataSmoother(); // defaults
        }
        /// <summary>
        /// Constructor that creates two DataSmoothers with a custom cache size, but default sensitivity.
        /// </summary>
        /// <param name="cacheSize">The cache size for the two DataSmoothers.</param>
        public Vector2Smoother(int cacheSize)
        {
            // Create a smoother for each axis representing the cache size and the sensitivity
            _smootherX = new DataSmoother(cacheSize);
            _smootherY = new DataSmoother(cacheSize);
        }
        /// <summary>
        /// Constructor that creates two DataSmoothers with a custom cache size and custom sensitivity.
        /// </summary>
        /// <param name="cacheSize">The cache size for the two DataSmoothers.</param>
        /// <param name="sensitivity">The senstivity that should be used for the two DataSmoothers.</param>
        public Vector2Smoother(int cacheSize, float sensitivity)
        {
            // Create a smoother for each axis representing the cache size and the sensitivity
            _smootherX = new DataSmoother(cacheSize, sensitivity);
            _smootherY = new DataSmoother(cacheSize, sensitivity);
        }

        /// <summary>
        /// Call this to update a Vector2 that needs to be smoothed.
        /// </summary>
        /// <param name="vector">The Vector2 that should be updated after smoothing.</param>
        /// <returns>The smoothed Vector2</returns>
        public Vector2 Update(Vector2 vector)
        {
            // X and Y go to separate smoothers, so neither axis's history affects the other.
            return new Vector2(_smootherX.Update(vector.X), _smootherY.Update(vector.Y));
        }
    }

    /// <summary>
    /// This class smoothes out input in Vector3 form.
    /// </summary>
    public class Vector3Smoother : Vector2Smoother
    {
        /// <summary>
        /// Manages smoothing data for the z-axis.
        /// </summary>
        protected DataSmoother _smootherZ = new DataSmoother();

        /// <summary>
        /// Default constructor that constructs three DataSmoothers with default settings.
        /// </summary>
        public Vector3Smoother() : base()
        {
            _smootherZ = new DataSmoother();
        }
        /// <summary>
        /// Constructor that creates three DataSmoothers with a custom cache size, but default sensitivity.
        /// </summary>
        /// <param name="cacheSize">The cache size for the three DataSmoothers.</param>
        public Vector3Smoother(int cacheSize) : base(cacheSize)
        {
            // Create a smoother for each axis representing the cache size and the sensitivity
            _smootherZ = new DataSmoother(cacheSize);
        }
        /// <summary>
        /// Constructor that creates three DataSmoothers with a custom cache size and custom sensitivity.
        /// </summary>
        /// <param name="cacheSize">The cache size for the three DataSmoothers.</param>
        /// <param name="sensitivity">The senstivity that should be used for the three DataSmoothers.</param>
        public Vector3Smoother(int cacheSize, float sensitivity)
            : base(cacheSize, sensitivity)
        {
            // Create a smoother for each axis representing the cache size and the sensitivity
            _smootherZ = new DataSmoother(cacheSize, sensitivity);
        }

        /// <summary>
        /// Call this to update a Vector3 that needs to be smoothed.
        /// </summary>
        /// <param name="vector">The Vector3 that should be updated after smoothing.</param>
        /// <returns>The smoothed Vector3</returns>
        public Vector3 Update(Vector3 vector)
        {
            // This overloads Update(Vector2) rather than overriding it. Calling that overload on
            // the same object advances X and Y without Z, so the axes fall out of step.
            return new Vector3(_smootherX.Update(vector.X), _smootherY.Update(vector.Y), _smootherZ.Update(vector.Z));
        }
    }
}
