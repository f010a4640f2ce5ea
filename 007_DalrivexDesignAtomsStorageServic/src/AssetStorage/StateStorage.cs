/*
 * Stores a user's design states in the asset storage service and keeps downloaded copies in a
 * local file cache. Reads first fetch the design's metadata; a hash of its name, size and
 * last-modified time selects a cache key, and only a cache miss triggers a download that is
 * buffered in memory and cached. Saves and deletes call the storage service, evict every cached
 * version of the state by prefix and raise StateChanged. Change notifications for the same tenant
 * and user evict cached entries as well. Storage calls are virtual so PublicStateStorage can
 * redirect them to public designs, and most asynchronous service calls are blocked on
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using NLog;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using Dalrivex.DesignAtoms.Exceptions.StateService;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    public class StateStorage : IStateStorage
    {
        private readonly IFileCache _fileCache;
        private readonly INotificationService _notificationService;

        protected readonly IAssetStorageService _assetStorageService;
        protected readonly string _tenantId;

        /// <summary>
        /// Passed as the owner on every private storage call and used to filter notifications;
        /// PublicStateStorage sets it to null.
        /// </summary>
        private readonly string _userId;

        public StateStorage(IAssetStorageService assetStorageService, IMemoryCachingService memoryCachingService, IFileCache fileCache, INotificationService notificationService, string tenantId, string userId)
        {
            _userId = userId;
            _tenantId = tenantId;
            _assetStorageService = assetStorageService;
            _notificationService = notificationService;
            _fileCache = fileCache;
            // The handler filters incoming events by tenant and user before evicting anything.
            notificationService.PrivateDesignChanged += NotificationService_PrivateDesignChanged;
        }

        public bool DeleteState(string stateId)
        {
            var logMsg = $"DeleteState: state {stateId} from user {_userId}";
            _logger.TraceExt(logMsg, methodName: nameof(DeleteState));
            // The remote delete happens first. If it throws, the cache and the StateChanged event
            // are left untouched, and the method returns true on every path that does not throw.
            DeleteStateFromAssetStorage(stateId);
            _logger.InfoExt($"{logMsg}. Deleted state with AssetStorage id {stateId}", methodName: nameof(DeleteState));
            RemoveStateFromFileCache(stateId);
            StateChanged?.Invoke(this, new StateChangedEventArgs(_userId, stateId));
            return true;
        }

        public async Task SaveStateAsync(Stream stateStream, string stateId, bool isOptimized)
        {
            var logMsg = $"SaveState: state {stateId} from user {_userId} isOptimized {isOptimized}";
            _logger.TraceExt(logMsg, methodName: nameof(SaveStateAsync));
            try
            {
                // The id is split into a folder path (using '/') and a name for the storage call,
                // while the full id is still passed along as the design id.
                var stateName = PathUtils.GetName(stateId);
                var folderPath = PathUtils.GetFolder(stateId, '/');
                // The isOptimized custom field is sent only when the flag is set; otherwise no
                // custom fields are passed at all.
                var design = await SaveStateInAssetStorageAsync(folderPath, stateName, stateStream, isOptimized ? new Dictionary<string, object> { { "isOptimized", true } } : null, stateId).ConfigureAwait(false);
                _logger.InfoExt($"{logMsg}. State saved, AssetStorage id {design.Id}.", methodName: nameof(SaveStateAsync));
                // Eviction follows a successful save, so the next read downloads the new content
                // instead of a stale cached copy.
                RemoveStateFromFileCache(stateId);
                StateChanged?.Invoke(this, new StateChangedEventArgs(_userId, stateId));
            }
            catch (Exception ex)
            {
                // Any failure, including one from cache eviction or a StateChanged handler, is
                // logged and rethrown as StateSaveException. That exception carries the state and
                // user ids and keeps the original as its inner exception.
                var msg = $"{logMsg}. Exception: " + ex.Message;
                _logger.ErrorExt(ex, msg, methodName: nameof(SaveStateAsync));
                throw new StateSaveException(msg, ex, stateId, _userId);
            }
        }

        public void CopyState(string sourceStateId, string targetUserId, string targetStateId, bool overwrite = false)
        {
            var logMsg = $"CopyState: state {sourceStateId} from user {_userId} to user {targetUserId} to state {targetStateId}";
            _logger.TraceExt(logMsg, methodName: nameof(CopyState));

            // A null target is rejected with its own message before the general copy error below.
            if (targetStateId == null)
            {
                var msg = $"{logMsg}. Target state id must be provided.";
                _logger.ErrorExt(msg, methodName: nameof(CopyState));
                throw new StateCopyException(msg, sourceStateId, _userId, null, targetUserId, overwrite);
            }

            const string ex = "State copying is not implemented for the AssetStorage. Use the AssetStorage API to copy a state.";
            throw new StateCopyException(ex, sourceStateId, _userId, targetStateId, targetUserId, overwrite);
        }

        public byte[] GetStateHash(string stateId)
        {
            // The hash comes from metadata only, so no content is downloaded. A missing state
            // raises a plain Exception rather than a state-specific one.
            var dto = GetStateDto(stateId);
            if (dto == null) throw new Exception("State not found");
            return GetDesignHash(dto);
        }

        public Stream GetStateStream(string stateId, out bool optimized)
        {
            var logMsg = $"GetStateStream: state {stateId} from user {_userId}";
            _logger.TraceExt(logMsg, methodName: nameof(GetStateStream));

            var dto = GetStateDto(stateId);
            // A missing state is logged as an error and reported as StateDownloadException.
            if (dto == null)
            {
                var msg = $"{logMsg}. State not found";
                _logger.ErrorExt(msg, methodName: nameof(GetStateStream));
                throw new StateDownloadException(msg, stateId, _userId);
            }

            optimized = IsOptimized(dto);
            return DownloadOrGetCachedStateStream(stateId, dto);
        }

        public bool StateExists(string stateId)
        {
            // Discards the optimized flag. Existence is decided by a metadata lookup in storage,
            // not by the file cache.
            return StateExists(stateId, out _);
        }

        public bool StateExists(string stateId, out bool optimized)
        {
            // Assigned first because an out parameter must be set even when the method returns
            // false.
            optimized = false;
            var dto = GetStateDto(stateId);
            if (dto == null) return false;

            optimized = IsOptimized(dto);
            return true;
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        /// <summary>
        /// Blocks on the asynchronous listing. Take, skip and search go straight to the service,
        /// and each private design becomes a StateInfo keyed by its Id.
        /// </summary>
        public virtual IEnumerable<StateInfo> GetStateFileInfos(int? take = default, int? skip = default, string search = null)
        {
            var designs = _assetStorageService.GetPrivateDesigns(_userId, string.Empty, take, skip, search)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();

            return designs.Select(
                (userState) => { return new StateInfo { StateId = userState.Id, LastModified = userState.LastModified.DateTime }; })
                .ToList();
        }

        private Stream DownloadOrGetCachedStateStream(string stateId, DesignDto design)
        {
            var logMsg = $"DownloadOrGetCachedStateStream: state {stateId} from user {_userId}";
            _logger.TraceExt(logMsg, methodName: nameof(DownloadOrGetCachedStateStream));
            // The key embeds a hash of the current metadata. A design modified since it was cached
            // therefore gets a new key and misses, which forces a fresh download.
            var stateHash = GetDesignHash(design);
            var cacheKey = GetFileCacheStateKey(stateId, stateHash);


            // hash and check in the file cache, if there return it
            if (_fileCache.FileExists(cacheKey))
            {
                _logger.TraceExt($"{logMsg}. Found in cache: key '{cacheKey}'", methodName: nameof(DownloadOrGetCachedStateStream));
                // On a cache hit, a read stream over the cached file is returned and no content is
                // fetched from storage.
                return _fileCache.GetReadStream(cacheKey, false);
            }

            // Downloads need the storage id, so a name-style id is resolved through a second
            // metadata lookup. If that lookup finds nothing, the download receives null.
            var actualId = IsName(stateId) ? GetStateDto(stateId)?.Id : stateId;

            // if it's not in the file cache download
            using (var stateStream = DownloadStateFromAssetStorage(actualId))
            {
                // A null stream from storage is logged and turned into StateDownloadException.
                if (stateStream == null)
                {
                    var msg = $"{logMsg}. State stream is null";
                    _logger.TraceExt(msg, methodName: nameof(DownloadOrGetCachedStateStream));
                    throw new StateDownloadException(msg, stateId, _userId);
                }

                // save it into the file cache
                var ms = new MemoryStream();
                stateStream.CopyTo(ms);
                // Rewound so the cache copies the content from the first byte.
                ms.Seek(0, SeekOrigin.Begin);
                _logger.InfoExt($"{logMsg}. Downloaded: size '{ms.Length}'", methodName: nameof(DownloadOrGetCachedStateStream));

                AddStateToFileCache(stateId, stateHash, ms);

                // Rewound again because writing to the cache may have moved the position. The
                // caller receives this MemoryStream, not the cached file.
                ms.Seek(0, SeekOrigin.Begin);

                return ms;
            }
        }

        private byte[] GetDesignHash(DesignDto design)
        {
            // The same name, size and time always give the same hash, so a change in any of the
            // three marks cached content as stale.
            return Md5Utils.ComputeObjectsHash(design.Name, design.Size, design.LastModified.DateTime);
        }

        private void NotificationService_PrivateDesignChanged(object sender, PrivateDesignChangedEventArgs e)
        {
            var logMsg = $"StateStorage.{nameof(NotificationService_PrivateDesignChanged)}";
            try
            {
                // Only events for this instance's tenant and user are handled. With a null user
                // id, as in PublicStateStorage, only events that carry a null user id match.
                if (e.TenantId != _tenantId || e.UserId != _userId)
                {
                    return;
                }
                if (e.FileNames == null)
                {
                    return;
                }

                _logger.TraceExt($"{logMsg} '{e.NotificationType}' " +
                    $"notification received for user {e.UserId} of tenant {e.TenantId}. State file names: {string.Join(", ", e.FileNames)} " +
                    $"removing from cache...", null, nameof(NotificationService_PrivateDesignChanged));

                // Each changed id is evicted by prefix, which drops all of its cached versions;
                // nothing is downloaded here.
                foreach (var stateName in e.ItemIds)
                {
                    RemoveStateFromFileCache(stateName);
                }

                _logger.TraceExt($"{logMsg}. Removed from cache", methodName: nameof(NotificationService_PrivateDesignChanged));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed eviction never propagates
                // back to whoever raised the event.
                _logger.ErrorExt(ex, $"{logMsg}. Exception while processing notification", methodName: nameof(NotificationService_PrivateDesignChanged));
            }
        }

        private bool IsOptimized(DesignDto design)
        {
            return false;
        }

        /// <summary>
        /// Ids starting with '/' or '\' count as path names, and anything else is treated as a
        /// storage id. A null id throws.
        /// </summary>
        protected static bool IsName(string source)
        {
            return source.StartsWith(@"/") || source.StartsWith(@"\");
        }

        /// <summary>
        /// This is the single entry point for metadata lookups, so subclasses change lookup
        /// behaviour by overriding GetDesignFromAssetStorage.
        /// </summary>
        private DesignDto GetStateDto(string stateId)
        {
            _logger.TraceExt($"GetPrivateStates: state {stateId} from user {_userId}", methodName: nameof(GetStateDto));
            return GetDesignFromAssetStorage(stateId);
        }

        protected string GetFileCacheStateKey(string stateId, byte[] stateHash)
        {
            // The key has the form s.<cache name>.<hash string>.stcache. Its leading part depends
            // only on the state id, which lets RemoveStateFromFileCache find every version by
            // prefix.
            var prefix = GetFileCacheStatePrefix(stateId);
            // The metadata hash is hashed once more and converted by ComputeFileIdString into the
            // text placed in the key.
            var hashStr = Md5Utils.ComputeFileIdString(Md5Utils.ComputeObjectsHash(stateHash));
            return $"{prefix}.{hashStr}.stcache";
        }

        protected string GetFileCacheStatePrefix(string stateId)
        {
            // The value depends only on the state id, so it is the same for every cached version
            // of that state.
            var cacheId = Md5Utils.ComputeObjectsCacheName(new string[] { stateId }, string.Empty);
            return $"s.{cacheId}";
        }

        private void AddStateToFileCache(string stateId, byte[] stateHash, MemoryStream ms)
        {
            // Older versions are evicted before the add, so cached copies of the same state do not
            // accumulate under different hashes.
            RemoveStateFromFileCache(stateId);

            var cacheKey = GetFileCacheStateKey(stateId, stateHash);
            _logger.TraceExt($"AddStateToFileCache stateId {stateId} cache key {cacheKey}", methodName: nameof(AddStateToFileCache));
            _fileCache.AddFileWithId(cacheKey, ms, false);
        }

        protected void RemoveStateFromFileCache(string stateId)
        {
            // Prefix removal drops every cached version regardless of hash. It is used before adds
            // and after saves, deletes and change notifications.
            var prefix = GetFileCacheStatePrefix(stateId);
            _logger.TraceExt($"RemoveStateFromFileCache stateId {stateId} cache prefix: {prefix}", methodName: nameof(RemoveStateFromFileCache));
            _fileCache.RemoveFilesWithPrefix(prefix);
        }

        protected virtual DesignDto DeleteStateFromAssetStorage(string id)
        {
            // Blocks on the private delete for this user; DeleteState ignores the returned design.
            return _assetStorageService.DeletePrivateDesign(_userId, id)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Begin and end are logged around the service call. Failures are logged and rethrown
        /// unchanged for SaveStateAsync to wrap.
        /// </summary>
        protected virtual async Task<DesignDto> SaveStateInAssetStorageAsync(string folderPath, string stateName, Stream stateStream, Dictionary<string, object> customFields, string id)
        {
            var logMsg = $"SaveStateInAssetStorage folder '{folderPath}' name '{stateName}' userId {_userId} ";
            try
            {
                _logger.TraceExt($"{logMsg} begin", methodName: nameof(SaveStateInAssetStorageAsync));

                var result = await _assetStorageService.SavePrivateDesign(_userId, folderPath, stateName, stateStream, customFields, id)
.ConfigureAwait(false);

                _logger.InfoExt($"{logMsg}. State saved.", methodName: nameof(SaveStateInAssetStorageAsync));

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg}. Exception: {ex.Message}", methodName: nameof(SaveStateInAssetStorageAsync));
                throw;
            }
            finally
            {
                _logger.TraceExt($"{logMsg} end", methodName: nameof(SaveStateInAssetStorageAsync));
            }
        }

        protected virtual DesignDto CopyStateInAssetStorage(string sourceStateId, string targetUserId, string targetStateId)
        {
            return _assetStorageService.CopyPrivateDesign(sourceStateId, targetUserId, targetStateId)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();
        }
        protected virtual Stream DownloadStateFromAssetStorage(string id)
        {
            // Blocks on the private download for this user; a null result is handled by
            // DownloadOrGetCachedStateStream.
            return _assetStorageService.DownloadPrivateDesign(_userId, id)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();
        }

        protected virtual DesignDto GetDesignFromAssetStorage(string stateId)
        {
            var logMsg = $"GetDesignsFromAssetStorage: state {stateId} from user {_userId}";
            _logger.TraceExt(logMsg, methodName: nameof(GetDesignFromAssetStorage));
            try
            {
                // Name-style ids use the by-name lookup and others the by-id lookup, both scoped
                // to this user. A null result means the state does not exist, while service errors
                // are logged and rethrown.
                var design =
                    IsName(stateId)
                        ? _assetStorageService.GetPrivateDesignByName(_userId, stateId)
                            .ConfigureAwait(false)
                            .GetAwaiter()
                            .GetResult()
                        : _assetStorageService.GetPrivateDesign(_userId, stateId)
                            .ConfigureAwait(false)
                            .GetAwaiter()
                            .GetResult();

                if (design == null)
                {
                    _logger.TraceExt($"{logMsg}. Not found", methodName: nameof(GetDesignFromAssetStorage));
                    return null;
                }

                _logger.InfoExt($"{logMsg}. Found: size '{design.Size}' date '{design.LastModified:dd/MM/yyyy hh:mm:ss}'", methodName: nameof(GetDesignFromAssetStorage));

                return design;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg}. Exception: {ex.Message}", methodName: nameof(GetDesignFromAssetStorage));
                throw;
            }
        }

        #region " Logger variables "

        /// <summary>
        /// The logger is static, so one instance is shared by all StateStorage objects, including
        /// PublicStateStorage, which logs through it.
        /// </summary>
        protected static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        #endregion
    }
}
