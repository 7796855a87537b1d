/*
 * Opens the game's own files, its settings and saved games, in the folder beside the exe (XNA's
 * title location). File names are given and listed without their folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace GlasshouseEngine.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// The names of the files in the save folder.
        /// </summary>
        public static string[] GetContentFileNames()
        {
            string[] files = Directory.GetFiles(StorageContainer.TitleLocation);
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.GetFileName(files[i]);
            }
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// Opens a file for reading, or returns null when there is none.
        /// </summary>
        public static FileStream LoadGameContentFile(string fileName)
        {
            string path = Path.Combine(StorageContainer.TitleLocation, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return File.OpenRead(path);
        }

        /// <summary>
        /// Creates a file, or empties it, for writing.
        /// </summary>
        public static FileStream SaveGameContentFile(string fileName)
        {
            return File.Create(Path.Combine(StorageContainer.TitleLocation, fileName));
        }
    }
}
