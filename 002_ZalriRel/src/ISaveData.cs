using System.Linq;
using System.IO;


namespace ZalriRel
{
    /// <summary>
    /// Interface to define persistecence. Has a resolve method: LOAD and a disposition method: SAVE
    /// </summary>
    public interface ISaveData
    {
        /// <summary>
        /// Returns the file name to save data.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Save the status of the entity to disk.
        /// </summary>
        /// <param name="stream">Is the stream that is to be read.</param>
        void Save(Stream stream);

        /// <summary>
        /// Load the status of the enity from disk.
        /// </summary>
        /// <param name="stream">Is the stream that gets read from a file.</param>
        void Load(Stream stream);
    }
}
