using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using NLog;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    /// <summary>
    /// Files kept in one folder (the configuration's RootPath), each under its id. When cleanup is
    /// enabled and MaxSize is positive, a timer removes the least recently accessed files once the
    /// folder grows beyond MaxUtilizationThreshold percent of MaxSize, down to UtilizationTarget
    /// percent.
    /// </summary>
    public class FileStorage : ICleanableFileStorage
    {
        private const string TempFilePrefix = ".writing-";

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IFileCacheConfiguration _configuration;
        private readonly NamedLock _namedLock = new NamedLock();
        private readonly object _cleanupLock = new object();
        private readonly FileAccessLogger _accessLogger;
        private readonly Timer _cleanupTimer;

        public FileStorage(IFileCacheConfiguration configuration, IApplicationEnvironment applicationEnvironment, bool enableCleanup)
        {
            _configuration = configuration ?? new FileCacheConfiguration(applicationEnvironment ?? new DefaultApplicationEnvironment());
            RootPath = _configuration.RootPath;
            Directory.CreateDirectory(RootPath);

            if (_configuration.LogFileCacheAccess)
            {
                _accessLogger = new FileAccessLogger(_logger);
            }

            if (enableCleanup && _configuration.MaxSize > 0 && _configuration.CleanUpInterval > 0)
            {
                _cleanupTimer = new Timer(_configuration.CleanUpInterval * 1000d);
                _cleanupTimer.Elapsed += (sender, args) => TryCleanUp();
                _cleanupTimer.Start();
            }
        }

        public string RootPath { get; }

        /// <summary>
        /// Gives the last access time used to order files for removal; when null or when it returns
        /// null, the file's own last access time is used.
        /// </summary>
        public Func<string, DateTime?> GetLastAccessTimeMethod { get; set; }

        public string AddFile(string filePath)
        {
            var fileId = CreateFileId(Path.GetExtension(filePath));
            AddFileWithId(fileId, filePath);
            return fileId;
        }

        public string AddFile(string extension, Stream fileData)
        {
            var fileId = CreateFileId(extension);
            AddFileWithId(fileId, fileData);
            return fileId;
        }

        public void AddFileWithId(string fileId, string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                AddFileWithId(fileId, stream);
            }
        }

        public void AddFileWithId(string fileId, Stream fileData)
        {
            WriteToStream(fileId, fileData.CopyTo);
        }

        public Stream GetReadStream(string fileId)
        {
            var path = GetFilePath(fileId);
            Log(path, "read");
            try
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// The action writes a temporary file that replaces the stored one only when the action
        /// completes, so readers never see a half-written file.
        /// </summary>
        public void WriteToStream(string fileId, Action<Stream> action)
        {
            var path = GetFilePath(fileId);
            var tempPath = Path.Combine(RootPath, TempFilePrefix + Guid.NewGuid().ToString("N"));
            Log(path, "write");
            try
            {
                using (var stream = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write))
                {
                    action(stream);
                }

                lock (_namedLock.GetOrAddLock(fileId))
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    File.Move(tempPath, path);
                }
            }
            catch (Exception ex)
            {
                TryDeleteFile(tempPath);
                throw new FileStorageException($"Unable to write file '{fileId}' to the storage.", ex);
            }
        }

        public virtual bool RemoveFile(string fileId)
        {
            var path = GetFilePath(fileId);
            Log(path, "remove");
            lock (_namedLock.GetOrAddLock(fileId))
            {
                return TryDeleteFile(path);
            }
        }

        public IEnumerable<string> RemoveFilesByPrefix(string prefix)
        {
            var removed = new List<string>();
            foreach (var fileId in GetFileIds().Where(id => id.StartsWith(prefix, StringComparison.Ordinal)))
            {
                if (RemoveFile(fileId))
                {
                    removed.Add(fileId);
                }
            }

            return removed;
        }

        public bool FileExists(string fileId)
        {
            return !string.IsNullOrEmpty(fileId) && File.Exists(GetFilePath(fileId));
        }

        public void UpdateLastAccessTime(string fileId)
        {
            var path = GetFilePath(fileId);
            try
            {
                File.SetLastAccessTimeUtc(path, DateTime.UtcNow);
            }
            catch (IOException)
            {
            }
        }

        public StorageFileInfo GetInfo(string fileId)
        {
            var fileInfo = new FileInfo(GetFilePath(fileId));
            return fileInfo.Exists ? new StorageFileInfo(fileInfo.Length, fileInfo.LastWriteTime) : null;
        }

        public virtual void Dispose()
        {
            _cleanupTimer?.Dispose();
            _accessLogger?.Dispose();
        }

        /// <summary>
        /// Removes least recently accessed files while the storage is above its utilization target.
        /// Returns the number of removed files.
        /// </summary>
        public int CleanUp()
        {
            lock (_cleanupLock)
            {
                var files = GetFileIds()
                    .Select(id => new { Id = id, Info = new FileInfo(GetFilePath(id)) })
                    .Where(f => f.Info.Exists)
                    .ToList();

                long totalSize = files.Sum(f => f.Info.Length);
                if (totalSize * 100 <= _configuration.MaxSize * _configuration.MaxUtilizationThreshold)
                    return 0;

                var target = _configuration.MaxSize * _configuration.UtilizationTarget / 100;
                var removed = 0;
                foreach (var file in files.OrderBy(f => GetLastAccessTime(f.Id, f.Info)))
                {
                    if (totalSize <= target)
                        break;

                    if (!CanRemoveOnCleanUp(file.Id))
                        continue;

                    if (RemoveFile(file.Id))
                    {
                        totalSize -= file.Info.Length;
                        removed++;
                    }
                }

                return removed;
            }
        }

        /// <summary>
        /// Lets subclasses keep files from being removed by the cleanup.
        /// </summary>
        protected virtual bool CanRemoveOnCleanUp(string fileId)
        {
            return true;
        }

        protected string GetFilePath(string fileId)
        {
            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException(nameof(fileId));

            return Path.Combine(RootPath, fileId);
        }

        private IEnumerable<string> GetFileIds()
        {
            if (!Directory.Exists(RootPath))
                return Enumerable.Empty<string>();

            return Directory.EnumerateFiles(RootPath)
                .Select(Path.GetFileName)
                .Where(name => !name.StartsWith(TempFilePrefix, StringComparison.Ordinal))
                .ToList();
        }

        private DateTime GetLastAccessTime(string fileId, FileInfo fileInfo)
        {
            var time = GetLastAccessTimeMethod?.Invoke(fileId);
            return time ?? (fileInfo.LastAccessTimeUtc > fileInfo.LastWriteTimeUtc ? fileInfo.LastAccessTimeUtc : fileInfo.LastWriteTimeUtc);
        }

        private void TryCleanUp()
        {
            try
            {
                CleanUp();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "File storage cleanup failed in '{0}'.", RootPath);
            }
        }

        private void Log(string path, string operation)
        {
            _accessLogger?.Log(path, operation);
        }

        protected static bool TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return false;
        }

        private static string CreateFileId(string extension)
        {
            extension = string.IsNullOrEmpty(extension) ? "tmp" : extension.TrimStart('.');
            return Guid.NewGuid().ToString("N") + "." + extension;
        }
    }
}
