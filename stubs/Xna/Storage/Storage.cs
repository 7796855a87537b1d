// Stand-in for Microsoft XNA Framework 3.1: storage (TitleLocation is the exe's folder) and Guide's storage selector (dead code in the game).
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        private readonly string _path;

        internal StorageContainer(string path)
        {
            _path = path;
        }

        public static string TitleLocation
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar); }
        }

        public string Path
        {
            get { return _path; }
        }

        public void Dispose()
        {
        }
    }

    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(StorageContainer.TitleLocation, titleName));
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Unlike XNA, which ends the selector call it is given and returns the device the player
        /// picked, this stub ignores result and always returns a new device.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }
    }
}
