using System;

using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Device for loading and saving game data in cases where the game
    /// wants to share a single storage container between all players 
    /// (it does not care which player selected the storage device).
    /// </summary>
    public sealed class SharedSaveDevice : SaveDevice
    {
        #region Initialization

        /// <summary>
        /// Constructs a new save game device component.
        /// </summary>
        public SharedSaveDevice(
            Engine game,
            string storageContainerName)
            : base(game, storageContainerName)
        {
        }

        #endregion

        #region SaveDevice

        /// <summary>
        /// Method to show a storage device selector shared by all players.
        /// </summary>
        protected override void GetStorageDevice(AsyncCallback callback)
        {
            // This overload takes no player, so any player may choose the device. The result
            // arrives through the callback with no state object. It throws if the Guide is already
            // visible.
            Guide.BeginShowStorageDeviceSelector(callback, null);
        }

        #endregion
    }
}
