/*
 * Wraps the XNA built-in BasicEffect behind the engine's shader interface. Every Initialize
 * overload ends in the three-argument one, which creates the effect on the given device,
 * optionally sharing parameters through an effect pool, and then sets ReadyToRender. The protected
 * parameter handles are available to subclasses.
 */
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework.Graphics;


namespace GlasshouseEngine.Shaders {
	public class BasicEffect : IGlasshouseShader {
		private Microsoft.Xna.Framework.Graphics.BasicEffect _baseEffect;
		public Effect BaseEffect {
			get { return _baseEffect; }
		}

		#region Effect Parameters
		protected EffectParameter worldViewProj;
		protected EffectParameter viewProj;
		protected EffectParameter world;
		protected EffectParameter viewInverse;
		protected EffectParameter projection;
		protected EffectParameter lightDir;
		protected EffectParameter ambientColor;
		protected EffectParameter diffuseColor;
		protected EffectParameter specularColor;
		protected EffectParameter specularPower;
		protected EffectParameter alphaFactor;
		protected EffectParameter scale;



		protected EffectParameter diffuseTexture;
		protected EffectParameter normalTexture;
		protected EffectParameter heightTexture;
		protected EffectParameter reflectionCubeTexture;
		protected EffectParameter detailTexture;

		protected EffectParameter parallaxAmount;
		#endregion


		/// <summary>
		/// Stays false until an Initialize overload runs, and BaseEffect is null before then.
		/// </summary>
		private bool _readyToRender;
		public bool ReadyToRender {
			get { return _readyToRender; }
		}


		public void Initialize(GraphicsDevice graphicsDevice) {
			// Forwards with no compiler options and no effect pool, so the effect's parameters are
			// not shared with other effects.
			Initialize(graphicsDevice, CompilerOptions.None, null);
		}

		public void Initialize(GraphicsDevice graphicsDevice, CompilerOptions compilerOptions) {
			Initialize(graphicsDevice, compilerOptions, null);
		}

		public void Initialize(GraphicsDevice graphicsDevice, CompilerOptions compilerOptions, EffectPool effectPool) {
			_baseEffect = new Microsoft.Xna.Framework.Graphics.BasicEffect(graphicsDevice, effectPool);
			_readyToRender = true;
		}
	}
}
