using System;
using Microsoft.Xna.Framework.Storage;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Chooses the storage device and opens the game's container on it.
    /// </summary>
    public class StorageManager
    {
        /// <summary>
        /// Null until a device has been chosen.
        /// </summary>
        public StorageDevice Device { get; private set; }

        /// <summary>
        /// Chooses a device, then calls back.
        /// </summary>
        public void SelectDeviceThenCall(Action callback)
        {
            Device = new StorageDevice();
            callback();
        }

        /// <summary>
        /// The caller disposes the container.
        /// </summary>
        public StorageContainer GetStorageContainer()
        {
            return Device.OpenContainer(CONTAINER_NAME);
        }

        private const string CONTAINER_NAME = "Demolition";
    }
}
