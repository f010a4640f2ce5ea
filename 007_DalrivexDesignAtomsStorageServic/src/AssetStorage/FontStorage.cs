/*
 * Serves one tenant's fonts from an asset storage service, keeping font listings in a per-tenant
 * memory cache and font bytes in a file cache. GetFontFilesAsync lists fonts under a root path and
 * records each one in two lookup dictionaries, by full name and by id. GetFontStreamByPath then
 * resolves a name through those dictionaries and either downloads the font or reuses the cached
 * file. State is invalidated in two ways: a FontWatcher poll that reports a change clears the
 * listing cache and both dictionaries, and notification events add, remove or replace single fonts
 * by id. In both cases FontCollectionChanged is raised afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    public class FontStorage : IFontStorage, IDisposable
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised after a watcher change has cleared all state, and after a notification for this
        /// tenant with at least one id has been applied without throwing.
        /// </summary>
        public event EventHandler<EventArgs> FontCollectionChanged;

        #region Init

        /// <summary>
        /// Uses an empty fonts root, so Path.Combine passes relative paths given to
        /// GetFontFilesAsync on unchanged.
        /// </summary>
        public FontStorage(
            IAssetStorageService assetStorageService,
            IFileCache fileCache,
            INotificationService notificationService,
            IMemoryCachingService memoryCachingService,
            int tenantId)
            : this(
                assetStorageService,
                fileCache,
                notificationService,
                memoryCachingService,
                tenantId,
                "")
        {

            _logger.TraceExt("FontStorage created");
        }

        public FontStorage(
            IAssetStorageService assetStorageService,
            IFileCache fileCache,
            INotificationService notificationService,
            IMemoryCachingService memoryCachingService,
            int tenantId,
            string fontsRoot)
        {
            _assetStorageService = assetStorageService;
            _fileCache = fileCache;
            // The cache is requested under a name built from the tenant id; for example, tenant 5
            // gives "FontStorage.5".
            _cache = memoryCachingService.GetCache<PagedOfFontDto>($"{nameof(FontStorage)}.{tenantId}");
            _notificationService = notificationService;
            _rootPath = fontsRoot;
            _tenantId = tenantId;

            // The watcher polls the same root this storage lists and starts with monitoring
            // enabled; its Changed event drives OnFontFilesChanged.
            _designManagerFontWatcher = new FontWatcher(assetStorageService, notificationService , _rootPath)
            {
                EnableMonitoring = true,
            };

            _designManagerFontWatcher.Changed += OnFontFilesChanged;

            // The notification service may be null, and then only the watcher invalidates state.
            if (_notificationService != null)
            {
                _notificationService.FontChanged += NotificationServiceOnFontChanged;
            }
        }

        private readonly IAssetStorageService _assetStorageService;
        private readonly IFileCache _fileCache;
        private readonly ICache<PagedOfFontDto> _cache;
        private readonly INotificationService _notificationService;
        private readonly FontWatcher _designManagerFontWatcher;
        private readonly string _rootPath;
        private readonly int _tenantId;


        /// <summary>
        /// Keyed by the full name from GetFontFullName; it holds the only names GetFontStreamByPath
        /// can resolve, so it stays empty until a listing or a created notification fills it.
        /// </summary>
        private readonly ConcurrentDictionary<string, FontDto> _fontsByNameDictionary = new ConcurrentDictionary<string, FontDto>();
        /// <summary>
        /// Keyed by font id; GetEntityFileCacheId needs an entry here to build a file-cache key,
        /// and removal uses the entry to find the matching name key.
        /// </summary>
        private readonly ConcurrentDictionary<string, FontDto> _fontsByIdDictionary = new ConcurrentDictionary<string, FontDto>();
        #endregion

        #region Public methods

        public async Task<Stream> GetFontStreamByPath(string fileName)
        {
            _logger.TraceExt(
                $"GetFontStreamByPath. Start: fileName '{fileName}' tenant '{_tenantId}'");
            try
            {
                // A name never recorded by a listing or notification, or one cleared by a watcher
                // change, throws here; the catch below logs the failure and rethrows it.
                if (!_fontsByNameDictionary.TryGetValue(fileName, out var font))
                {
                    throw new Exception($"Font with fileName [{fileName}] not found.");
                }

                var resultStream = await DownloadFont(font.Id).ConfigureAwait(false);

                _logger.TraceExt($"GetFontStreamByPath. Downloaded: " +
                    $"fileName '{fileName}' id '{font.Id}' size '{resultStream?.Length}' tenant '{_tenantId}'");

                return resultStream;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetFontStreamByPath. Fail: fileName '{fileName}' tenant '{_tenantId}'. " +
                                             $"Exception: {ex.Message}");
                throw;
            }
        }

        public async Task<IEnumerable<string>> GetFontFilesAsync(
            string path,
            bool includeSubfolders)
        {
            _logger.TraceExt($"GetFontFiles. Start: path '{path}' includeSubfolders '{includeSubfolders}' tenant '{_tenantId}'");
            try
            {
                // A null or empty path lists the root itself; any other path is joined under the
                // root with Path.Combine.
                var fullPath = string.IsNullOrEmpty(path)
                    ? _rootPath
                    : Path.Combine(_rootPath, path);

                var serviceFontsPaged = await GetFontFilesCachedAsync(fullPath, includeSubfolders).ConfigureAwait(false);

                // ToList runs the Select at once, so every listed font is recorded in both
                // dictionaries before the names are counted, logged and returned; a lazy sequence
                // would defer that until the caller enumerated it.
                var fontNames = serviceFontsPaged.Items.Select(UpdateFontsDictionary).ToList();

                _logger.TraceExt($"GetFontFiles. Loaded {fontNames.Count} fonts: " +
                    $"path '{path}' includeSubfolders '{includeSubfolders}' tenant '{_tenantId}' " +
                    $"names '{string.Join(", ", fontNames)}'");

                return fontNames;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetFontFiles. Fail: path '{path}' includeSubfolders '{includeSubfolders}' tenant '{_tenantId}'. " +
                    $"{ex.Message}");
                throw;
            }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _cache?.Dispose();
            _designManagerFontWatcher?.Dispose();

            if (_notificationService != null)
            {
                // The handler is detached so the notification service no longer calls into this
                // instance after disposal.
                _notificationService.FontChanged -= NotificationServiceOnFontChanged;
            }
        }

        #endregion

        #region Global cache processing

        private void OnFontFilesChanged(object sender, EventArgs e)
        {
            _logger.TraceExt("OnFontFilesChanged");
            // Everything is dropped rather than diffed because the watcher only reports that the
            // hash changed, not which fonts changed. Until the next GetFontFilesAsync,
            // GetFontStreamByPath finds no names. Files already in the file cache are kept.
            _cache.ClearAll();

            _fontsByIdDictionary.Clear();
            _fontsByNameDictionary.Clear();

            InvokeFontCollectionChanged();
        }

        private void InvokeFontCollectionChanged()
        {
            FontCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Other stuff

        private async Task<Stream> DownloadFont(string id)
        {
            // Throws KeyNotFoundException, before any download is attempted, when the id was never
            // recorded in the id dictionary.
            var fileCacheId = GetEntityFileCacheId(id);

            if (!_fileCache.FileExists(fileCacheId))
            {
                // On a miss the font is fetched from the service and stored under the versioned
                // key; in both branches the returned stream is read back from the file cache.
                var response = await _assetStorageService.DownloadFont(id).ConfigureAwait(false);
                _fileCache.AddFileWithId(fileCacheId, response, false);

                _logger.InfoExt("DownloadFont. Downloaded and cached: " +
                    $"id '{id}' cacheKey '{fileCacheId}' tenant '{_tenantId}'");
            }
            else
            {
                _logger.TraceExt(
                    $"DownloadFont. Found in cache: id '{id}' key '{fileCacheId}' tenant '{_tenantId}'");
            }

            return _fileCache.GetReadStream(fileCacheId, false);
        }

        private void ClearFontFilesCache()
        {
            // Removes only the listing cached for an empty path with subfolders, which is the
            // entry FindFontsByIdsAsync reads, so its next lookup fetches a fresh list.
            var cacheId = GetFontFilesCacheId("", true);
            _cache.Remove(cacheId);
        }

        private async Task<PagedOfFontDto> GetFontFilesCachedAsync(
            string fullPath,
            bool includeSubfolders)
        {
            try
            {
                // For example, tenant 5, path "fonts" and subfolders included give the key
                // "getfonts.5.fonts.True".
                var cacheId = GetFontFilesCacheId(fullPath, includeSubfolders);

                var fontList = _cache.Get(cacheId);

                if (fontList != null)
                {
                    _logger.TraceExt($"GetFontFilesCached. Found in cache: fullPath '{fullPath}' " +
                        $"includeSubfolders '{includeSubfolders}' cacheId '{cacheId}' tenant '{_tenantId}'");
                    return fontList;
                }

                var serviceFonts = await _assetStorageService.GetFonts(fullPath, includeSubfolders).ConfigureAwait(false);

                // A fresh list of the whole root with subfolders also updates the watcher's
                // baseline hash and restarts its timer. This means such a list fetched here does
                // not trigger a change event on the next poll.
                if (includeSubfolders && fullPath == _rootPath)
                {
                    _designManagerFontWatcher.UpdateFonts(serviceFonts);
                }

                // The listing is cached only after a successful fetch; a failure is logged and
                // rethrown with nothing stored.
                _cache.Set(cacheId, serviceFonts);

                return serviceFonts;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetFontFilesCached. Fail: " +
                    $"fullPath '{fullPath}' includeSubfolders '{includeSubfolders}' tenant '{_tenantId}'");
                throw;
            }
        }

        private string GetFontFilesCacheId(string path, bool includeSubfolders)
        {
            return $"getfonts.{_tenantId}.{path}.{includeSubfolders}";
        }

        private string UpdateFontsDictionary(FontDto font)
        {
            var fullName = GetFontFullName(font);

            // A later font with the same full name or id replaces the earlier entry; the returned
            // full name is what GetFontFilesAsync hands to callers.
            _fontsByNameDictionary.AddOrUpdate(fullName, font, (fontKey, fontValue) =>
            {
                return font;
            });

            _fontsByIdDictionary.AddOrUpdate(font.Id, font, (fontKey, fontValue) =>
            {
                return font;
            });

            return fullName;
        }

        private string GetFontFullName(FontDto font)
        {
            // A font outside any folder is keyed by its bare name; otherwise the folder id is
            // prefixed, so FolderId "f1" and Name "Arial.ttf" give "/f1/Arial.ttf".
            if (string.IsNullOrEmpty(font.FolderId))
            {
                return font.Name;
            }

            return $"/{font.FolderId}/{font.Name}";
        }

        private string GetEntityFileCacheId(string id)
        {
            if (!_fontsByIdDictionary.TryGetValue(id, out FontDto font))
            {
                throw new KeyNotFoundException($"GetEntityFileCacheId Font with id {id} not found in dictionary");
            }

            // The version part comes from LastModified alone, so a font whose LastModified changes
            // maps to a new file-cache key, while an unchanged font keeps reusing its file.
            var versionStr = Md5Utils.ComputeObjectsCacheName(new object[] { font.LastModified}, ".assetstorage.font");
            return $"{id}.{versionStr}";
        }

        #endregion

        #region Workaround with DM notifications

        /// <summary>
        /// async void matches the event signature; the try/catch keeps every exception inside
        /// because none can reach the code that raised the event.
        /// </summary>
        private async void NotificationServiceOnFontChanged(object sender, FontChangedEventArgs e)
        {
            var logMsg = $"Font change notification tenant: {e.TenantId} ids: {string.Join(",", e.ItemIds ?? new string[0])} notificationType: {e.NotificationType}";

            try
            {
                // Tenant ids arrive as strings: an unparsable one is logged and the event is
                // dropped, and events for other tenants are ignored without logging.
                if (!int.TryParse(e.TenantId, out var tenantId))
                {
                    _logger.ErrorExt($"{logMsg}. Error: unable to parse tenantId");
                    return;
                }

                if (_tenantId != tenantId)
                {
                    return;
                }

                _logger.InfoExt($"{logMsg}");

                await ProcessFontChangeAsync(e.ItemIds, e.NotificationType).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg}. Exception {ex.Message}");
            }
        }

        private async Task ProcessFontChangeAsync(string[] ids, NotificationType notificationType)
        {
            // A null or empty id list does nothing and does not raise FontCollectionChanged.
            if (ids == null || ids.Length == 0)
            {
                return;
            }

            try
            {
                // The watcher is paused while the change is applied, and ResetTimer runs in the
                // finally block whether or not a handler throws.
                _designManagerFontWatcher.Pause();

                switch (notificationType)
                {
                    case NotificationType.Created:
                        await OnFontsCreatedAsync(ids).ConfigureAwait(false);
                        break;

                    case NotificationType.Deleted:
                        await OnFontsDeletedAsync(ids).ConfigureAwait(false);
                        break;

                    case NotificationType.Updated:
                        await OnFontsUpdatedAsync(ids).ConfigureAwait(false);

                        break;
                    default:
                        _logger.WarnExt($"ProcessFontChange unknown notificationType: {notificationType} ids: {string.Join(",", ids)}");
                        break;
                }

                // Raised for every notification type, including unknown ones, but skipped if a
                // handler throws.
                InvokeFontCollectionChanged();
            }
            finally
            {
                _designManagerFontWatcher.ResetTimer();
            }
        }

        private async Task OnFontsUpdatedAsync(string[] ids)
        {
            // An update is applied as a delete followed by a create, so the old file-cache entry
            // and dictionary keys are dropped before the fresh entry is read back; if the delete
            // step throws, the create step does not run.
            await OnFontsDeletedAsync(ids).ConfigureAwait(false);
            await OnFontsCreatedAsync(ids).ConfigureAwait(false);
        }

        private Task OnFontsDeletedAsync(string[] ids)
        {
            // Failures are collected per id, so one unknown id does not stop the others from being
            // removed; the listing cache is cleared before the failures are thrown together.
            var exceptions = new List<Exception>();

            foreach (var id in ids)
            {
                try
                {
                    RemoveFontFromDictionaries(id);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            ClearFontFilesCache();

            if (exceptions.Any())
            {
                throw new AggregateException("OnFontDeleted", exceptions);
            }

            return Task.CompletedTask;
        }

        private void RemoveFontFromDictionaries(string id)
        {
            // The key is computed from the dictionary entry that is still present, so this must
            // run before the entry is removed below; an id missing from the dictionary throws
            // here.
            var fileCacheId = GetEntityFileCacheId(id);

            if (_fileCache.FileExists(fileCacheId))
            {
                _fileCache.RemoveFile(fileCacheId);
            }

            if (_fontsByIdDictionary.TryRemove(id, out var font))
            {
                var fullName = GetFontFullName(font);
                // The name key is rebuilt from the removed font, so it matches the key
                // UpdateFontsDictionary used.
                _fontsByNameDictionary.TryRemove(fullName, out font);
            }
        }

        private async Task OnFontsCreatedAsync(string[] ids)
        {
            var fonts = await FindFontsByIdsAsync(ids).ConfigureAwait(false);

            foreach (var font in fonts)
            {
                UpdateFontsDictionary(font);
            }
        }

        private async Task<IEnumerable<FontDto>> FindFontsByIdsAsync(string[] ids)
        {
            var result = new List<FontDto>();

            // The cache is cleared first, so the lookup below goes to the service and sees the
            // newly created fonts.
            ClearFontFilesCache();

            var pagedFonts = await GetFontFilesCachedAsync("", true).ConfigureAwait(false);
            
            var serviceFonts = pagedFonts.Items.Where(x => ids.Contains(x.Id)).ToList();

            // Ids the service does not return (for example, 3 requested and 2 found) are only
            // logged; the fonts that were found are still returned.
            if (serviceFonts.Count != ids.Length)
            {
                _logger.Warn($"FindFontsByIds (ids: {string.Join(",", ids)}) requested ids count ({ids.Length}) does not match found ids count ({serviceFonts.Count})");
            }

            result.AddRange(serviceFonts);

            return result;
        }
        #endregion
    }
}
