/*
 * Holds a texture file name and the texture loaded from it. LoadContent loads through the engine's
 * shared content manager and sets ReadyToRender, and UnloadContent disposes the texture and clears
 * the flag, so the two must be called in that order.
 */
using GlasshouseEngine.Interfaces;
using Microsoft.Xna.Framework.Graphics;


namespace GlasshouseEngine.Textures {
	public class GlasshouseTexture : IGlasshouseTexture {
		private string _fileName;
		public string FileName {
			get { return _fileName; }
			set { _fileName = value; }
		}


		private Texture _baseTexture;
		public Texture BaseTexture {
			get { return _baseTexture; }
			set { _baseTexture = value; }
			
		}


		private bool _readyToRender;
		public bool ReadyToRender {
			get { return _readyToRender; }
		}

		private bool keepAlive = true;
		public bool KeepAlive {
			get { return keepAlive; }
			set { keepAlive = value; }
		}


		public GlasshouseTexture() { }


		public GlasshouseTexture(string fileName) {
			_fileName = fileName;
		}


		public void LoadContent() {
			// A null or empty name skips loading and leaves ReadyToRender false.
			if (!string.IsNullOrEmpty(_fileName)) {
				_baseTexture = GlasshouseEngine.ContentManager.Load<Texture>(_fileName);
				_readyToRender = true;
			}
			
		}

		public void UnloadContent() {
			_baseTexture.Dispose();
			_readyToRender = false;
		}
	}
}
