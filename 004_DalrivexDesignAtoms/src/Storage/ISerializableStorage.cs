using System.IO;

namespace Dalrivex.DesignAtoms.Storage
{
    /// <summary>
    /// Storage keyed by caller-chosen ids that outlive the session. A repeated id refers to the
    /// same stored file.
    /// </summary>
    public interface ISerializableStorage
    {
        /// <summary>
        /// Adds the specified file to the storage using the specified <paramref name="fileId"/> between sessions.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        /// <param name="filePath">A file path.</param>
        /// <param name="isSource">Pass true if marking the file as source is supported and required.</param>
        void AddFileWithId(string fileId, string filePath, bool isSource = false);

        /// <summary>
        /// Adds the specified file to the storage using the specified <paramref name="fileId"/> between sessions.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        /// <param name="fileData">File data.</param>
        /// /// <param name="isSource">Pass true if marking the file as source is supported and required.</param>
        void AddFileWithId(string fileId, Stream fileData, bool isSource = false);

        /// <summary>
        /// Gets a readable <see cref="Stream" /> for the specified file.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        /// <returns>Stream</returns>
        Stream GetReadStream(string fileId, bool isSource = false);

        /// <summary>
        /// Checks if the specified file exists in the storage.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        bool FileExists(string fileId);

        /// <summary>
        /// Updates last access time of the specified file to keep it alive (if the storage supports defining last access time).
        /// </summary>
        /// <param name="storageId">Storage id of a file.</param>
        void UpdateLastAccessTime(string storageId);
    }
}
