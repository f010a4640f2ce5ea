/*
 * Extends serializable storage with caching operations. Files are added from a path or a stream
 * and get back an id, and each can be marked as a source. It also writes through a stream action
 * with optional pinning, removes files by id or prefix, and refreshes access times.
 */
namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    using System;
    using System.IO;

    using Dalrivex.DesignAtoms.Storage.FileStorage;

    public interface IFileCache : ISerializableStorage
    {
        string AddFile(string filePath, bool isSource = false);

        string AddFile(string extension, Stream fileData, bool isSource = false);

        void WriteToStream(string fileId, Action<Stream> action, bool isPinned = false);

        bool RemoveFile(string fileId);

        void RemoveFilesWithPrefix(string prefix);

        StorageFileInfo GetInfo(string fileId);

        void UpdateLastAccessTime(string fileId);
    }
}
