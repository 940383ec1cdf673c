// Replacement for XNA 4's Microsoft.Xna.Framework.Storage, which MonoGame lacks: one storage
// device, always connected, whose containers are folders under the user's data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Opens the named container, creating its folder if needed.
        /// </summary>
        public StorageContainer OpenContainer(string displayName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", displayName);
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }
    }
}
