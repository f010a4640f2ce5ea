using System;
using System.IO;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileStorage;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    /// <summary>
    /// The file cache, configured by <see cref="IFileCacheConfiguration"/>: files live in a
    /// protectable file storage under the configured root; source files (isSource) are protected
    /// from the size-driven cleanup.
    /// </summary>
    public class FileCache : IFileCache, IDisposable
    {
        private readonly ProtectableFileStorage _storage;

        public FileCache(IFileCacheConfiguration configuration)
        {
            _storage = new ProtectableFileStorage(configuration, null, true);
        }

        public string AddFile(string filePath, bool isSource = false)
        {
            return Protect(_storage.AddFile(filePath), isSource);
        }

        public string AddFile(string extension, Stream fileData, bool isSource = false)
        {
            return Protect(_storage.AddFile(extension, fileData), isSource);
        }

        public void AddFileWithId(string fileId, string filePath, bool isSource = false)
        {
            _storage.AddFileWithId(fileId, filePath);
            Protect(fileId, isSource);
        }

        public void AddFileWithId(string fileId, Stream fileData, bool isSource = false)
        {
            _storage.AddFileWithId(fileId, fileData);
            Protect(fileId, isSource);
        }

        public void WriteToStream(string fileId, Action<Stream> action, bool isPinned = false)
        {
            _storage.WriteToStream(fileId, action);
            Protect(fileId, isPinned);
        }

        public Stream GetReadStream(string fileId, bool isSource = false)
        {
            return _storage.GetReadStream(fileId);
        }

        public bool FileExists(string fileId)
        {
            return _storage.FileExists(fileId);
        }

        public bool RemoveFile(string fileId)
        {
            return _storage.RemoveFile(fileId);
        }

        public void RemoveFilesWithPrefix(string prefix)
        {
            _storage.RemoveFilesByPrefix(prefix);
        }

        public StorageFileInfo GetInfo(string fileId)
        {
            return _storage.GetInfo(fileId);
        }

        public void UpdateLastAccessTime(string fileId)
        {
            _storage.UpdateLastAccessTime(fileId);
        }

        public void Dispose()
        {
            _storage.Dispose();
        }

        private string Protect(string fileId, bool isSource)
        {
            if (isSource)
            {
                _storage.SetProtection(fileId, true);
            }

            return fileId;
        }
    }
}
