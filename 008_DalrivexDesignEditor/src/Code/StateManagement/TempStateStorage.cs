/*
 * Keeps user design states in a file cache and keeps an in-memory reference count of which cached
 * files are protected. AddState gathers the cache ids of the image and shape resources a state
 * uses and protects each one. It then serializes the state, protects the state's own cache id, and
 * writes the full id list to a per-user JSON temp-state file. RemoveState and state replacement
 * read that list back to release the same protections. Because the counts live only in memory,
 * GetDelayedTempStates rebuilds them once from the temp-state files on disk, skipping files that
 * AddState writes during that scan. Backup, rollback and backup removal copy serialized state
 * content to and from a temp file without touching protections.
 */
#region Imports

using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Exceptions;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage;

#endregion

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class TempStateStorage : ITempStateStorage, IFileProtectionProvider, IRollbackStateStorage
    {
        /// <summary>
        /// Set by the first GetDelayedTempStates call, so any later call throws.
        /// </summary>
        private bool _called;
        private readonly IFileCache _fileCache;
        private readonly IConfiguration _configuration;
        private readonly FileCacheStateSerializer _fileCacheStateSerializer;
        private readonly IImageLoader _imageLoader;
        private readonly NLog.Logger _logger = LogManager.GetLogger("TempStateStorage");
        /// <summary>
        /// Protection count per file cache id; IsProtected reads a count above zero as protected.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _fileDictionary = new ConcurrentDictionary<string, int>();
        private readonly UserDataTempStatePathResolver _userDataTempStatePathResolver;
        /// <summary>
        /// Temp-state paths written by AddState while GetDelayedTempStates is scanning. It is set
        /// to null when the scan ends, after which LogNewTempStateFile records nothing. Guarded by
        /// _newTempStateFilesLock.
        /// </summary>
        private volatile List<string> _newTempStateFiles = new List<string>();
        private readonly object _newTempStateFilesLock = new object();

        public TempStateStorage(IConfiguration configuration, IFileCache fileCache, FileCacheStateSerializer fileCacheStateSerializer, IImageLoader imageLoader, UserDataTempStatePathResolver userDataTempStatePathResolver)
        {
            this._fileCache = fileCache;
            this._configuration = configuration;
            this._fileCacheStateSerializer = fileCacheStateSerializer;
            this._imageLoader = imageLoader;
            this._userDataTempStatePathResolver = userDataTempStatePathResolver;
        }

        /// <summary>
        /// Re-applies the protections listed in every temp-state file on disk and returns each
        /// file's pair of user folder name and state id. Only one call is allowed per instance.
        /// </summary>
        public KeyValuePair<string, string>[] GetDelayedTempStates()
        {
            if (_called)
            {
                throw new InvalidOperationException("Method should be called once!");
            }

            _called = true;

            _logger.Trace("Begin GetDelayedTempStates");

            var sw = new Stopwatch();
            sw.Start();

            var tempStateIdsList = new List<KeyValuePair<string, string>>();

            // GetTempStateFiles enumerates lazily, so files written while this loop runs can
            // appear here.
            foreach (var tempStatePath in _userDataTempStatePathResolver.GetTempStateFiles())
            {
                // AddState already protected the ids of a file it logged during the scan.
                // Protecting them again would count them twice, so the file is skipped and not
                // returned. Matching ignores case.
                lock (_newTempStateFilesLock)
                {
                    if (_newTempStateFiles.Contains(tempStatePath, StringComparer.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }
                }

                this.SetProtectionOnTempState(tempStatePath, true);
                tempStateIdsList.Add(UserDataTempStatePathResolver.GetTempStateIds(tempStatePath));
            }

            // Past this point AddState stops recording paths, because the scan they would be
            // compared against is over.
            lock (_newTempStateFilesLock)
                _newTempStateFiles = null; // Stop logging


            sw.Stop();
            _logger.Trace(string.Format("GetDelayedTempStates finished in {0} seconds.", sw.Elapsed.TotalSeconds));

            return tempStateIdsList.ToArray();
        }

        /// <summary>
        /// Records a path only while the scan in GetDelayedTempStates is running; otherwise the
        /// list is null and the call does nothing.
        /// </summary>
        private void LogNewTempStateFile(string file)
        {
            lock (_newTempStateFilesLock)
            {
                var newTempStateFiles = _newTempStateFiles;
                if (newTempStateFiles == null) { return; } // No logging at this time
                newTempStateFiles.Add(file);
            }
        }

        /// <summary>
        /// Replaces any existing state with the same ids and returns the cache id of the newly
        /// serialized state.
        /// </summary>
        public string AddState(string userId, string stateId, SpState state)
        {
            _logger.Trace($"AddState(userId={userId}, stateId={stateId})");

            // Validation
            if (string.IsNullOrEmpty(stateId))
            {
                throw new ArgumentException("Parameter stateId cannot be bull or an empty string");
            }

            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Every cache id this state protects: resources first, then the serialized state's own
            // id. The list is written to the temp-state file at the end.
            var ids = new List<string>();

            // Protect images
            _logger.TraceExt($"(userId={userId}, stateId={stateId}) processing items begin...");

            foreach (var item in state.Product.GetAllItems())
            {
                if (item is ImageItem)
                {
                    var imageItem = item as ImageItem;
                    // The string LoadImage returns is the id that is looked up and protected in
                    // the file cache.
                    var imageItemSource = _imageLoader.LoadImage(imageItem.Source);
                    _logger.TraceExt($"(userId={userId}, stateId={stateId}) SetProtectionToResource({imageItemSource}, ids[{ids.Count}]");
                    // If the resource is missing from the cache, SetProtectionToResource releases
                    // what ids already holds and throws, so AddState stops before the old state is
                    // touched.
                    this.SetProtectionToResource(imageItemSource, ids);
                }
                else if (item is PlaceholderItem)
                {
                    (item as PlaceholderItem).UpdateFramesAndContent((contentItem) =>
                    {
                        // The callback receives the placeholder's content items, and only image
                        // ones are protected.
                        var image = contentItem as ImageItem;
                        if (image != null)
                        {
                            string sourceImg = _imageLoader.LoadImage(image.Source);
                            this.SetProtectionToResource(sourceImg, ids);
                        }
                    });
                }
                else if (item is ShapeItem)
                {
                    var query = item as ShapeItem;
                    // SourcePathId is protected directly, without the image loader; a null id is
                    // skipped.
                    this.SetProtectionToResource(query.SourcePathId, ids);
                }
            }
            _logger.TraceExt($"(userId={userId}, stateId={stateId}) processing items end...");

            // Remove old state
            var fileId = FileCacheStateSerializer.GetCacheId(userId, stateId);
            // The previous state's protections are released and its serialized file removed before
            // writing the new one, so its protection is not left behind.
            if (_fileCache.FileExists(fileId))
            {
                // The old temp-state file also lists its resources, so releasing through it undoes
                // every protection the previous AddState added. Without the file, only the state's
                // own cache id is released.
                var oldTempStatePath = _userDataTempStatePathResolver.GetTempStatePath(userId, stateId);
                if (File.Exists(oldTempStatePath))
                {
                    this.SetProtectionOnTempState(oldTempStatePath, false);
                }
                else
                {
                    this.SetProtection(fileId, false);
                }
                _fileCache.RemoveFile(fileId);
            }

            _logger.TraceExt($"(userId={userId}, stateId={stateId}) serialize begin...");
            // Serialize can change stateId through ref and yields the cache id actually written,
            // which replaces the one computed above.
            _fileCacheStateSerializer.Serialize(userId, state, ref stateId, out fileId);
            _logger.TraceExt($"(userId={userId}, stateId={stateId}) serialize end...");

            this.SetProtection(fileId, true);

            ids.Add(fileId);

            // The file is written under the user's read lock, which excludes RemoveState because
            // it takes the write lock for the same user.
            var userLock = UserController.GetFolderLock(userId);
            userLock.EnterReadLock();
            try
            {
                PathUtils.EnsureFolderExists(_userDataTempStatePathResolver.GetTempStateFolderPath(userId));

                var tempStatePath = _userDataTempStatePathResolver.GetTempStatePath(userId, stateId);
                // Logging happens before the write, so a running scan that finds the file will
                // already see it in the list and skip it.
                LogNewTempStateFile(tempStatePath);
                // The file holds a JSON array of cache ids, e.g. ["img1","shape2","state1"] for
                // one image, one shape and the state itself.
                File.WriteAllText(tempStatePath, JsonConvert.SerializeObject(ids));
            }
            finally
            {
                userLock.ExitReadLock();
            }

            return fileId;
        }

        public bool StateExists(string userId, string stateId)
        {
            var tempStatePath = _userDataTempStatePathResolver.GetTempStatePath(userId, stateId);
            var cacheId = FileCacheStateSerializer.GetCacheId(userId, stateId);

            // Both the temp-state file and the serialized state in the cache must exist.
            return File.Exists(tempStatePath) && _fileCache.FileExists(cacheId);
        }

        /// <summary>
        /// Returns a hash of the temp-state id-list file, not of the serialized state, or null when
        /// that file is missing.
        /// </summary>
        public byte[] GetStateHash(string userId, string stateId)
        {
            var tempStatePath = _userDataTempStatePathResolver.GetTempStatePath(userId, stateId);

            return File.Exists(tempStatePath) ? Md5Utils.ComputeFileId(tempStatePath) : null;
        }

        /// <summary>
        /// Creates a backup of a state.
        /// </summary>
        /// <returns>Rollback key, which allows to restore a state with serialized content as it was when BackupState was called.</returns>
        public string BackupState(string userId, string stateId)
        {
            // The returned rollback key is the full path of this temp file.
            var fullStatePath = FsUtils.GetTempFilePath(_configuration, ".backup");
            var cacheId = FileCacheStateSerializer.GetCacheId(userId, stateId);

            using (var fsDest = File.Create(fullStatePath))
            using (var fsSource = _fileCache.GetReadStream(cacheId))
            {
                fsSource.CopyTo(fsDest);
            }

            return fullStatePath;
        }

        /// <summary>
        /// Restores a state with serialized content as it was when BackupState was called and creates a duplicate copy.
        /// </summary>
        public void RollbackState(string userId, string stateId, string rollbackKey)
        {
            // rollbackKey is the path that BackupState returned.
            if (!File.Exists(rollbackKey))
            {
                throw new InvalidOperationException($"Failed to rollback {rollbackKey}");
            }

            var cacheId = FileCacheStateSerializer.GetCacheId(userId, stateId);

            // Overwrites the cached serialized state with the backup content under the same cache
            // id. Protections and the temp-state file are left as they are, and the backup file
            // stays until RemoveStateBackup.
            using (var fsRollbackSource = File.OpenRead(rollbackKey))
            {
                if (_fileCache.FileExists(cacheId))
                {
                    _fileCache.RemoveFile(cacheId);
                }

                _fileCache.AddFileWithId(cacheId, fsRollbackSource);
            }
        }

        /// <summary>
        /// Removes a copy of a state that was created by BackupState.
        /// </summary>
        public void RemoveStateBackup(string rollbackKey)
        {
            if (File.Exists(rollbackKey))
            {
                File.Delete(rollbackKey);
            }
        }

        /// <summary>
        /// Protects one resource id and appends it to ids, ignoring a null id. When the id is not
        /// in the file cache, every id gathered so far is unprotected before the throw, so the
        /// failed AddState leaves none of its own counts behind.
        /// </summary>
        private void SetProtectionToResource(string id, List<string> ids)
        {
            if (id == null) { return; }
            _logger.TraceExt($"id {id}, ids[{ids.Count}]");

            if (!_fileCache.FileExists(id))
            {
                foreach (var fileId in ids)
                {
                    this.SetProtection(fileId, false);
                }

                throw new FileStorageFileNotFound($"Resource with id {id} not found in file storage");
            }

            this.SetProtection(id, true);

            ids.Add(id);
        }

        /// <summary>
        /// Removes a state. Should be called under user synchronization.
        /// </summary>
        public void RemoveState(string userId, string stateId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            if (string.IsNullOrWhiteSpace(stateId))
            {
                throw new ArgumentException("Parameter stateId cannot be null or an empty string.");
            }

            _logger.Trace($"TempStateStorage.RemoveState(userId={userId}, stateId={stateId})");

            // The write lock keeps AddState from writing this user's temp-state files while the
            // state is taken apart.
            var userLock = UserController.GetFolderLock(userId);
            userLock.EnterWriteLock();
            try
            {
                var fileTempState = _userDataTempStatePathResolver.GetTempStatePath(userId, stateId);
                // A state without a temp-state file is left alone, even if its cache file exists.
                if (!File.Exists(fileTempState)) { return; }

                // Protections are released from the ids the file lists before the cache file and
                // the temp-state file are deleted.
                SetProtectionOnTempState(fileTempState, false);
                _fileCache.RemoveFile(FileCacheStateSerializer.GetCacheId(userId, stateId));
                File.Delete(fileTempState);
            }
            finally
            {
                userLock.ExitWriteLock();
            }
        }

        public SpState GetState(string userId, string stateId, bool validate = false)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");
            }

            if (string.IsNullOrWhiteSpace(stateId))
            {
                throw new ArgumentException("Parameter stateId cannot be null or an empty string.");
            }

            // validate is passed straight to the serializer.
            return _fileCacheStateSerializer.Deserialize(userId, stateId, validate);
        }

        private void SetProtectionOnTempState(string tempStatePath, bool value)
        {
            // The content is the JSON array AddState wrote; a file holding JSON null applies or
            // releases nothing.
            var fileIds = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(tempStatePath));
            if (fileIds == null) { return; }

            foreach (var fileId in fileIds)
            {
                this.SetProtection(fileId, value);
            }
        }

        /// <summary>
        /// Maps user and state ids to temp-state paths of the form UserDataFolderPath/cleaned user
        /// folder/tmpstates/stateId.json.
        /// </summary>
        public class UserDataTempStatePathResolver : UserDataPathResolver
        {
            private static readonly string _tempStateFolder = "tmpstates";
            private static readonly string _tempStateExtension = ".json";

            public UserDataTempStatePathResolver(ISpConfiguration spConfiguration) : base(spConfiguration)
            {
            }

            public string GetTempStatePath(string userId, string stateId)
            {
                if (string.IsNullOrWhiteSpace(userId))
                {
                    throw new ArgumentException("Parameter userId cannot be null or an empty string.");
                }

                if (string.IsNullOrWhiteSpace(stateId))
                {
                    throw new ArgumentException("Parameter stateId cannot be null or an empty string.");
                }

                var tempStateFolderPath = GetTempStateFolderPath(userId);
                var tempStatePath = Path.Combine(tempStateFolderPath, stateId + _tempStateExtension);

                // Both paths are made full, stripped of trailing separators and compared ignoring
                // case, so the state file must sit directly in the temp-state folder. For example,
                // stateId "../x" resolves to the user folder and "a/x" to tmpstates/a, and both
                // throw.
                var fullFolderPath = Path.GetFullPath(tempStateFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var fullParentPath = Path.GetDirectoryName(Path.GetFullPath(tempStatePath));
                if (fullParentPath == null || !string.Equals(fullParentPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), fullFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Parameter stateId must not point outside of the temp state folder.");
                }

                return tempStatePath;
            }

            public string GetTempStateFolderPath(string userId)
            {
                if (string.IsNullOrWhiteSpace(userId))
                {
                    throw new ArgumentException("Parameter userId cannot be null or an empty string.");
                }

                return Path.Combine(_spConfiguration.UserDataFolderPath, CleanFolderName(userId), _tempStateFolder);
            }

            public static KeyValuePair<string, string> GetTempStateIds(string filePath)
            {
                // The user id is the name of the folder two levels above the file. That is the
                // name CleanFolderName produced, which is not necessarily the userId originally
                // passed in.
                var userId = new DirectoryInfo(filePath).Parent.Parent.Name;
                var stateId = Path.GetFileNameWithoutExtension(filePath);

                return new KeyValuePair<string, string>(userId, stateId);
            }

            public IEnumerable<string> GetTempStateFiles()
            {
                // Searches the tmpstates folder of each direct subfolder of the user data folder,
                // skips subfolders that lack one, and returns every file there whatever its
                // extension.
                return Directory.GetDirectories(_spConfiguration.UserDataFolderPath).Select(d => Path.Combine(d, _tempStateFolder)).Where(Directory.Exists).SelectMany(Directory.GetFiles);
            }
        }

        public void SetProtection(string fileId, bool value)
        {
            if (fileId == null)
            {
                throw new ArgumentNullException(nameof(fileId));
            }

            // A new id starts at 1 when protected and at 0 when released; an existing count goes
            // up or down by one. For example, two states sharing an image give it a count of 2,
            // and removing one state leaves 1, so the image stays protected.
            _fileDictionary.AddOrUpdate(fileId, value ? 1 : 0, (k, v) => value ? v + 1 : v - 1);
        }

        public bool IsProtected(string fileId)
        {
            if (fileId == null)
            {
                throw new ArgumentNullException(nameof(fileId));
            }

            // An unknown id leaves count at 0, which reads as unprotected.
            _fileDictionary.TryGetValue(fileId, out int count);

            return count > 0;
        }
    }
}
