/*
 * A button that cross-fades from its normal texture to its highlight texture. Mouse over tweens
 * the public TransitionAmount field to 1 and mouse out tweens it back to 0, with an exponential
 * ease-out lasting Duration (1000 by default). Draw sets the normal texture's alpha to 1 minus
 * that amount and the highlight's alpha to that amount.
 */
using GlasshouseEngine.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GlasshouseEngine.UI.Controls {
	class UIEaseButton : UIButton {
		int _duration = 1000;
		public int Duration {
			get { return _duration; }
			set { _duration = value; }
		}

		private Tweener _tweener;
		public float TransitionAmount;

		public UIEaseButton(Vector2 position, Texture2D texture, Texture2D highlightTexture, int duration)
			: base(position, texture, highlightTexture) {
			Duration = duration;
		}

		public UIEaseButton(Vector2 position, Texture2D texture, Texture2D highlightTexture)
			: base(position, texture, highlightTexture) {}

		protected override void TriggerMouseOver() {
			TweenTo(1f);
			base.TriggerMouseOver();
		}

		protected override void TriggerMouseOut() {
			TweenTo(0f);
			base.TriggerMouseOut();
		}

		private void TweenTo(float ammount) {
			// Removing the running tween first keeps two tweens from driving TransitionAmount at
			// once, so only the newest target applies.
			if(_tweener != null)
				GlasshouseEngine.TweenManager.Remove(_tweener);

			// The field is named by a string here, so renaming TransitionAmount also requires
			// changing this key.
			TweenPairs tweenPairs = new TweenPairs{{"TransitionAmount", ammount}};
			_tweener = new Tweener(this, tweenPairs, TweenManager.easeOutExpo, Duration, 0);
			GlasshouseEngine.TweenManager.Add(_tweener);
		}

		public override void Draw(GameTime gameTime, SpriteBatch batch) {
			// At 0.25 the normal texture gets alpha 191 and the highlight gets 63, because the
			// byte cast truncates.
			batch.Draw(_texture, Position, new Color(Color.R, Color.G, Color.B, (byte)(255f * (1f-TransitionAmount))));
			batch.Draw(_highlight, Position, new Color(Color.R, Color.G, Color.B, (byte)(255f * TransitionAmount)));
		}
	}
}
