/*
 * Keeps a capped static list of scene lights, the view-projection matrix used for the shadow
 * light, and color effects applied to the lights. Update advances every light and then re-aims the
 * shadow view so it follows the active camera from above. RandomizeLightColors moves to the next
 * palette and hands out its colors to the lights. DanceMode starts or stops a chain of tweens that
 * keeps moving every light toward random colors. The tweens are registered with the engine's tween
 * manager, so that component must be updating for the effect to run.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Design;
using GlasshouseEngine.Lights;
#endregion
namespace GlasshouseEngine.Managers
{
    public class LightManager : GameComponent
    {
        static Matrix _lightProjection;
        static List<Light> _lights;
        static Matrix _lightView;
        static Vector3 _shadowLightTarget;
        static Random _rnd;
        private static List<Tweener> _danceTweens = new List<Tweener>();
        /// <summary>
        /// Palettes of colors for RandomizeLightColors; the single palette repeats some entries so
        /// that those colors come up more often.
        /// </summary>
        private static List<List<Color>> _colorPallet = new List<List<Color>>() 
        {
            new List<Color>() // Blues
            {
                new Color(48, 152, 206),
                new Color(200, 200, 200),
                new Color(90, 196, 227),
                new Color(48, 152, 206),
                new Color(200, 200, 200),
                new Color(90, 196, 227),
                new Color(90, 196, 227),
                new Color(48, 152, 206),
                new Color(200, 200, 200),
                new Color(48, 152, 206),
                new Color(90, 196, 227),
                new Color(159, 232, 253),
                new Color(205, 240, 241)
            }
        };
        /// <summary>
        /// AddLight silently ignores lights beyond this count.
        /// </summary>
        private const int MAX_LIGHTS = 8;
        public static int MaxLights
        {
            get { return MAX_LIGHTS; }
        }

        private static int _currentPalletIndex = 0;

        public LightManager(Game game)
            : base(game)
        {
			// The list is static but is replaced here, so building a second LightManager discards
			// all lights added before it.
			_lights = new List<Light>();

			_shadowLightTarget = new Vector3(20, -50, 20);
            _lightView = Matrix.CreateLookAt(new Vector3(0, 20, 0), _shadowLightTarget, Vector3.Up);
			// Orthographic 40x40 unit shadow volume with near and far planes at 5 and 1000.
			_lightProjection = Matrix.CreateOrthographic(40, 40, 5, 1000);
            _rnd = new Random();
            // Next(Count - 1) excludes the last palette; with only one palette this is Next(0),
            // which returns 0.
            _currentPalletIndex = _rnd.Next(_colorPallet.Count - 1);
        }

		public static List<Light> Lights { get { return _lights; } }

		public static int NumLights { get { return _lights.Count; } }

        public static bool FuckinDanceMode { get; private set; }

        public static int CurrentPalletIndex
        {
            get { return _currentPalletIndex; }
        }
		
        public static void AddLight(Light light)
        {
            if (_lights.Count < MaxLights)
                _lights.Add(light);
        }

        public static Light GetLight(int i)
        {
            // No bounds check; i must be below NumLights.
            return _lights[i];
        }

        public static void RandomizeLightColors()
        {
            // Steps to the next palette and wraps to 0 at the end; with one palette the index
            // stays 0 and only the start color changes.
            _currentPalletIndex++;

            if (CurrentPalletIndex >= _colorPallet.Count) _currentPalletIndex = 0;

            // A random starting color; later lights take the following entries and wrap around,
            // e.g. with 13 colors and a start of 11, three lights get entries 11, 12 and 0.
            int colorIndex = _rnd.Next(_colorPallet[CurrentPalletIndex].Count);
            foreach (Light light in _lights)
            {
                // Need this to not be all or one one color channel
                if ( ! ColorAllInOneChannel(light.Color))
                {
                    light.Color = _colorPallet[CurrentPalletIndex][colorIndex];
                    colorIndex++;
                    if (colorIndex >= _colorPallet[CurrentPalletIndex].Count) colorIndex = 0;
                }
            }
        }

        /// <summary>
        /// Counts the nonzero channels: black gives 0 and pure red (255,0,0) gives 1, both true,
        /// while (48,152,206) gives 3 and returns false.
        /// </summary>
        private static bool ColorAllInOneChannel(Color c)
        {
            int nonZeroChannels = 0;
            if (c.R > 0) nonZeroChannels++;
            if (c.G > 0) nonZeroChannels++;
            if (c.B > 0) nonZeroChannels++;
            return nonZeroChannels == 0 || nonZeroChannels == 1;
        }

        public static void DanceMode(bool enabled)
        {

            FuckinDanceMode = enabled;
        
            // Old dance tweens are always removed first, so enabling twice does not stack two
            // color cycles.
            ClearDanceTweens();
            if (enabled) StartDancing();
        }

        private static void StartDancing()
        {
            // Only the current cycle's tweens are tracked; tweens from earlier cycles have already
            // finished and been removed by the tween manager.
            _danceTweens = new List<Tweener>();

            Random rnd = new Random();

            Tweener tween = null;
            TweenPairs tPairs;
            for (int i = 0; i < _lights.Count; i++)
            {
                // Moves the VectorColor property's X, Y and Z toward random values in [0,1) over
                // 1500 ms with linear easing.
                tPairs = new TweenPairs { { "VectorColor", new Vector3((float)rnd.NextDouble(), (float)rnd.NextDouble(), (float)rnd.NextDouble()) } };
                tween = new Tweener(_lights[i], tPairs, TweenManager.linear, 1500, 0);
                GlasshouseEngine.TweenManager.Add(tween);
                _danceTweens.Add(tween);
            }
            // Only the last light's tween restarts the cycle when it finishes; with no lights no
            // tween is made and no cycle begins.
            if (tween != null)
            {
                tween.OnComplete += (w) => StartDancing();
            }
        }

        /// <summary>
        /// TweenManager.Remove clears each tween's callbacks, which also cuts the OnComplete hook
        /// that would call StartDancing again.
        /// </summary>
        private static void ClearDanceTweens()
        {
            foreach (Tweener t in _danceTweens)
            {
                GlasshouseEngine.TweenManager.Remove(t);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            for (int i = 0; i < _lights.Count; i++)
            {
                _lights[i].Update();
            }
            // Places the shadow eye 20 units back on X and Z and 100 units above the camera,
            // looking at the camera, e.g. camera (10,0,5) gives eye (-10,100,-15).
            _lightView = Matrix.CreateLookAt(new Vector3(CameraManager.ActiveCamera.Position.X - 20, CameraManager.ActiveCamera.Position.Y + 100, CameraManager.ActiveCamera.Position.Z - 20), new Vector3(CameraManager.ActiveCamera.Position.X, CameraManager.ActiveCamera.Position.Y, CameraManager.ActiveCamera.Position.Z), Vector3.Up);
        }

        public static void Clear()
        {
            _lights.Clear();
        }

        public static Matrix CreateLightViewProjectionMatrix()
        {
            // View is multiplied before projection, matching XNA's row-vector order in which a
            // point is transformed by the view first.
            return _lightView * _lightProjection;
        }
    }
}
