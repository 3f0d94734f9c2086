using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Save device bound to one player. The selector is shown to that player, and device events
    /// name that player as the one to prompt.
    /// </summary>
    public sealed class PlayerSaveDevice : SaveDevice
    {
        #region Properties

        /// <summary>
        /// Gets the index of the player associated with this save 
        /// game device component.
        /// </summary>
        public PlayerIndex Player { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new save game device component.
        /// </summary>
        public PlayerSaveDevice(
            Engine game,
            string storageContainerName,
            PlayerIndex player)
            : base(game, storageContainerName)
        {
            this.Player = player;
        }

        #endregion

        #region SaveDevice

        /// <summary>
        /// Method to show a storage device selector for the associated player.
        /// </summary>
        protected override void GetStorageDevice(AsyncCallback callback)
        {
            // Only the given player's controller can answer the selector. It throws if the Guide
            // is already visible.
            Guide.BeginShowStorageDeviceSelector(Player, callback, null);
        }

        protected override void PrepareEventArgs(SaveDeviceEventArgs args)
        {
            // The base runs first, so PlayerToPrompt ends up as this device's player whatever the
            // base set.
            base.PrepareEventArgs(args);

            args.PlayerToPrompt = Player;
        }

        #endregion
    }
}
