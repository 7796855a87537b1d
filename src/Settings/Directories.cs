/*
 * Builds paths under the game's install folder. The base is XNA's title location, read once when
 * the class is first used, and each property joins a fixed subfolder under Content onto it,
 * recomputed on every access.
 */
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace GlasshouseEngine.Settings {
	class Directories {
		public static readonly string GameBaseDirectory =
			StorageContainer.TitleLocation;

		public static string ContentDirectory {
			get { return Path.Combine(GameBaseDirectory, "Content"); }
		}

		public static string ShaderDirectory {
			get { return Path.Combine(ContentDirectory, "Shaders"); }
		}

		/// <summary>
		/// The models folder under Content, in the relative form of model names ("Content/Models/...").
		/// </summary>
		public const string ModelDir = "Models/";

		public static string ModelDirectory {
			get { return Path.Combine(ContentDirectory, "Models"); }
		}

		public static string ScreenshotsDirectory {
			get { return Path.Combine(ContentDirectory, "Screenshots"); }
		}

		public static string FontDirectory {
			get { return Path.Combine(ContentDirectory, "Fonts"); }
		}

		public static string Levels {
			get { return Path.Combine(ContentDirectory, "Levels"); }
		}

		public static string TextureDirectory {
			get {return Path.Combine(ContentDirectory, "Textures"); }
		}

		/// <summary>
		/// Each Get method joins a name onto its folder with Path.Combine, and a rooted name is
		/// returned as is rather than placed under the folder.
		/// </summary>
		public static string GetLevelPath(string levelName) {
			return Path.Combine(Levels, levelName);
		}

		public static string GetTexturePath(string textureName) {
			return Path.Combine(TextureDirectory, textureName);
		}

		public static string GetFontPath(string fontName) {
			return Path.Combine(FontDirectory, fontName);
		}

		public static string GetShaderPath(string shaderName) {
			return Path.Combine(ShaderDirectory, shaderName);
		}

		public static string GetModelPath(string modelName) {
			return Path.Combine(ModelDirectory, modelName);
		}

		/// <summary>
		/// For names in no typed subfolder. Subfolders inside fileName are kept, so
		/// GetContentPath("Textures/x") equals GetTexturePath("x").
		/// </summary>
		public static string GetContentPath(string fileName) {
			return Path.Combine(ContentDirectory, fileName);
		}
	}
}
