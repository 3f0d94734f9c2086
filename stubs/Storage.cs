// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage (the console's storage devices), which MonoGame
// lacks. The machine has one device: a folder per container under the user's data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal static readonly StorageDevice Local = new StorageDevice();

        StorageDevice() { }

        public bool IsConnected { get { return true; } }

        /// <summary>Opens (creating it if needed) the folder of that container.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(root, titleName)).FullName);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
