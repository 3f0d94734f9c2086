using System;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// This event type is produced by the device selector flow.
    /// </summary>
    public sealed class SaveDeviceEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// PlayerSaveDevice.PrepareEventArgs sets this to its own Player.
        /// </summary>
        public PlayerIndex PlayerToPrompt { get; set; }
        public SaveDeviceEventResponse Response { get; set; }
        #endregion
    }
}
