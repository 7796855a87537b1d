/*
 * Holds a texture file name and the texture loaded from it. LoadContent loads through the engine's
 * shared content manager and sets ReadyToRender, and UnloadContent lets go of the texture, which
 * the shared content manager still owns and hands out to other loads of the file, and clears the flag.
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
			_baseTexture = null;
			_readyToRender = false;
		}
	}
}
