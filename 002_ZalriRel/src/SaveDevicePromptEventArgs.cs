using System;

namespace ZalriRel
{
    /// <summary>
    /// This event type is produced when a save device is required.
    /// </summary>
    public sealed class SaveDevicePromptEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the device selector should be shown.
        /// </summary>
        public bool ShowDeviceSelector { get; internal set; }

        #endregion
    }
}
