/*
 * Tracks a storage device with a small state machine that Updater drives. PromptForDevice, a lost
 * connection or a cancelled selector sets _state, and on a later update the component either opens
 * the selector, once the Guide is not visible, or asks a Yes/No question. The selector's callback
 * stores the device and raises DeviceSelected on success. On failure, NextState asks
 * PrepareEventArgs which follow-up state to enter. Save, Load and FileExists all work on the
 * container named StorageContainerName on the selected device.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace ZalriRel
{
    /// <summary>
    /// Component that asks for a storage device and reads and writes ISaveData files in one
    /// container of it. When the selector is cancelled or the device is disconnected, the response
    /// set by PrepareEventArgs decides whether the user is asked, the selector is forced, or
    /// nothing happens.
    /// </summary>
    public abstract class SaveDevice : EngineComponent
    {
        /// <summary>
        /// Null until a selector callback returns; it keeps the last result, even a disconnected
        /// device.
        /// </summary>
        private StorageDevice _device;
        private SaveDevicePromptState _state = SaveDevicePromptState.None;
        /// <summary>
        /// Connection state seen at the previous update; only a change from true to false counts as
        /// a disconnection.
        /// </summary>
        private bool _wasconnected;

        public string StorageContainerName { get; private set; }

        public StorageDevice Device { get { return _device; } }

        /// <summary>
        /// Both checks are needed because a device that was selected earlier stays in _device after
        /// it is unplugged.
        /// </summary>
        public bool HasValidStorageDevice { get { return _device != null && _device.IsConnected; } }

        public event EventHandler DeviceSelected;

        protected SaveDevice(Engine game, string storageContainerName)
            : base(game)
        {
            StorageContainerName = storageContainerName;
        }

        /// <summary>
        /// Shows the selector on a later update.
        /// </summary>
        public void PromptForDevice()
        {
            // Requests are accepted only from None, so a pending prompt or reselection is not
            // overwritten, and repeated calls before the next update make a single request.
            if (_state == SaveDevicePromptState.None)
                _state = SaveDevicePromptState.ShowSelector;
        }

        /// <summary>
        /// The result passed to the callback is read with Guide.EndShowStorageDeviceSelector, so an
        /// implementation must get it from the Guide's storage device selector.
        /// </summary>
        protected abstract void GetStorageDevice(AsyncCallback callback);

        /// <summary>
        /// With this default, a cancel or a disconnection asks player one; an override can set
        /// Force to reopen the selector at once, and any other response does nothing.
        /// </summary>
        protected virtual void PrepareEventArgs(SaveDeviceEventArgs args)
        {
            args.Response = SaveDeviceEventResponse.Prompt;
            args.PlayerToPrompt = PlayerIndex.One;
        }

        public bool FileExists(string fileName)
        {
            // Returns false without a usable device, whereas Save and Load throw.
            if (!HasValidStorageDevice)
                return false;
            using (StorageContainer container = _device.OpenContainer(StorageContainerName))
                return File.Exists(Path.Combine(container.Path, fileName));
        }

        /// <summary>
        /// Every item goes to its own file, named by its FileName, in the same container;
        /// File.Create overwrites an existing file, and an exception stops the remaining items
        /// while the files already written stay.
        /// </summary>
        public void Save(params ISaveData[] items)
        {
            using (StorageContainer container = OpenContainer())
                foreach (ISaveData item in items)
                    using (Stream stream = File.Create(Path.Combine(container.Path, item.FileName)))
                        item.Save(stream);
        }

        /// <summary>
        /// File.OpenRead throws for a file that does not exist, so FileExists can be checked first.
        /// </summary>
        public void Load(params ISaveData[] items)
        {
            using (StorageContainer container = OpenContainer())
                foreach (ISaveData item in items)
                    using (Stream stream = File.OpenRead(Path.Combine(container.Path, item.FileName)))
                        item.Load(stream);
        }

        private StorageContainer OpenContainer()
        {
            if (!HasValidStorageDevice)
                throw new InvalidOperationException("No storage device has been selected.");
            return _device.OpenContainer(StorageContainerName);
        }

        protected override void Updater(GameTime gameTime)
        {
            bool connected = HasValidStorageDevice;
            // The loss is handled once, on the first update that sees it, and not on every update
            // while the device stays disconnected.
            if (_wasconnected && !connected)
                _state = NextState(SaveDevicePromptState.PromptForDisconnected, SaveDevicePromptState.ForceDisconnectedReselection);
            _wasconnected = connected;

            switch (_state)
            {
                case SaveDevicePromptState.ShowSelector:
                case SaveDevicePromptState.ForceCanceledReselection:
                case SaveDevicePromptState.ForceDisconnectedReselection:
                    // While the Guide is visible the state is kept, and the selector is tried
                    // again on the next update; _state is reset before the call so that a callback
                    // running synchronously can set a follow-up state without it being
                    // overwritten.
                    if (!Guide.IsVisible)
                    {
                        _state = SaveDevicePromptState.None;
                        GetStorageDevice(StorageDeviceSelectorCallback);
                    }
                    break;
                case SaveDevicePromptState.PromptForCanceled:
                case SaveDevicePromptState.PromptForDisconnected:
                    int? answer = GuideHelper.ShowMessageBox("Storage device",
                        _state == SaveDevicePromptState.PromptForCanceled ? "No storage device was selected. Select one now?" : "The storage device was disconnected. Select another now?",
                        new string[] { "Yes", "No" }, 0, MessageBoxIcon.None);
                    // A null answer leaves the state unchanged, so this case runs again next
                    // update; button 0 (Yes) opens the selector, and any other answer returns to
                    // None.
                    if (answer.HasValue)
                        _state = answer.Value == 0 ? SaveDevicePromptState.ShowSelector : SaveDevicePromptState.None;
                    break;
            }
        }

        private void StorageDeviceSelectorCallback(IAsyncResult result)
        {
            _device = Guide.EndShowStorageDeviceSelector(result);
            if (HasValidStorageDevice)
            {
                // Marking the device connected here means a disconnection that happens before the
                // next update is still caught as a loss.
                _wasconnected = true;
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
            else
                _state = NextState(SaveDevicePromptState.PromptForCanceled, SaveDevicePromptState.ForceCanceledReselection);
        }

        /// <summary>
        /// Builds fresh arguments on each call: with the default Prompt response, a cancel leads to
        /// PromptForCanceled and a disconnection to PromptForDisconnected.
        /// </summary>
        private SaveDevicePromptState NextState(SaveDevicePromptState prompt, SaveDevicePromptState force)
        {
            SaveDeviceEventArgs args = new SaveDeviceEventArgs();
            PrepareEventArgs(args);
            switch (args.Response)
            {
                case SaveDeviceEventResponse.Prompt: return prompt;
                case SaveDeviceEventResponse.Force: return force;
                default: return SaveDevicePromptState.None;
            }
        }
    }
}
