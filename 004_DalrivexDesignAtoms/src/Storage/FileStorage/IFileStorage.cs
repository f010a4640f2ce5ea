namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Store of files addressed by id.
    /// </summary>
    public interface IFileStorage : IDisposable
    {
        /// <summary>
        /// Adds the specified file to the storage.
        /// </summary>
        /// <param name="filePath">A file path.</param>
        string AddFile(string filePath);

        /// <summary>
        /// Adds file to the storage with the specified <paramref name="extension"/>.
        /// </summary>
        /// <param name="extension">A file extension.</param>
        /// <param name="fileData">File data.</param>
        string AddFile(string extension, Stream fileData);

        /// <summary>
        /// Adds the specified file to the storage using the specified <paramref name="fileId"/>.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        /// <param name="filePath">A file path.</param>
        void AddFileWithId(string fileId, string filePath);

        /// <summary>
        /// Adds file to the storage using the specified <paramref name="fileId"/>.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        /// <param name="fileData">File data.</param>
        void AddFileWithId(string fileId, Stream fileData);

        /// <summary>
        /// Gets a readable <see cref="Stream" /> for the specified file.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        Stream GetReadStream(string fileId);

        /// <summary>
        /// Gives the action a writable stream for the file.
        /// </summary>
        void WriteToStream(string fileId, Action<Stream> action);

        /// <summary>
        /// False if the file was not found.
        /// </summary>
        bool RemoveFile(string fileId);

        /// <summary>
        /// Returns the ids of the removed files.
        /// </summary>
        IEnumerable<string> RemoveFilesByPrefix(string prefix);

        /// <summary>
        /// Checks if the specified file exists in the storage.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        bool FileExists(string fileId);

        /// <summary>
        /// Updates last access time of the specified file to keep it alive (if the storage supports defining last access time).
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        void UpdateLastAccessTime(string fileId);

        /// <summary>
        /// Returns the specified file info.
        /// </summary>
        /// <param name="fileId">A unique file id.</param>
        StorageFileInfo GetInfo(string fileId);
    }
}
