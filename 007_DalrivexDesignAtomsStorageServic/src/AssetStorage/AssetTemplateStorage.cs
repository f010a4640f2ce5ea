using System;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using NLog;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    /// <summary>
    /// Template storage over the public images of a tenant in the asset storage. A name is the
    /// image path, for example "designs/cat.psd"; a name without an extension matches the first
    /// image with an allowed extension of the type, in the order of TemplateStorageHelper. Found
    /// images are remembered in a memory cache until a public image notice of the tenant arrives;
    /// files are kept in the file cache under their id and last-modified time.
    /// </summary>
    public class AssetTemplateStorage : ITemplateStorage, IDisposable
    {
        private const string StorageName = "AssetStorage";
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IFileCache _fileCache;
        private readonly IAssetStorageService _assetStorageService;
        private readonly INotificationService _notificationService;
        private readonly ICache<ImageDto> _cache;
        private readonly string _tenantId;

        public AssetTemplateStorage(IFileCache fileCache, IMemoryCachingService memoryCachingService, IAssetStorageService assetStorageService,
            INotificationService notificationService, string tenantId)
        {
            _fileCache = fileCache;
            _assetStorageService = assetStorageService;
            _notificationService = notificationService;
            _tenantId = tenantId;
            _cache = memoryCachingService.GetCache<ImageDto>($"{nameof(AssetTemplateStorage)}.{tenantId}");

            if (_notificationService != null)
            {
                _notificationService.PublicImageChanged += NotificationServiceOnPublicImageChanged;
            }
        }

        public Stream GetStream(TemplateImageType type, string name)
        {
            var image = GetImage(type, name);
            var fileCacheId = $"{image.Id}.{image.LastModified.UtcTicks}.template";

            if (!_fileCache.FileExists(fileCacheId))
            {
                using (var stream = _assetStorageService.DownloadImage(image.Id).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    _fileCache.AddFileWithId(fileCacheId, stream, false);
                }
                _logger.TraceExt($"GetStream. Downloaded: type '{type}' name '{name}' id '{image.Id}' tenant '{_tenantId}'");
            }

            return _fileCache.GetReadStream(fileCacheId, false);
        }

        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            var image = GetImage(type, name);
            return new TemplateImageMetadata(name, image.Size, image.LastModified.DateTime);
        }

        public bool IsExists(TemplateImageType type, string name)
        {
            return FindImage(type, name) != null;
        }

        public void Dispose()
        {
            if (_notificationService != null)
            {
                _notificationService.PublicImageChanged -= NotificationServiceOnPublicImageChanged;
            }
            _cache.Dispose();
        }

        private ImageDto GetImage(TemplateImageType type, string name)
        {
            return FindImage(type, name) ?? throw new TemplateImageNotFoundException(StorageName, type, name);
        }

        private ImageDto FindImage(TemplateImageType type, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var cacheKey = $"{type}:{name}";
            var image = _cache.Get(cacheKey);
            if (image != null)
            {
                return image;
            }

            var folder = "/" + (Path.GetDirectoryName(name) ?? "").Replace('\\', '/').Trim('/');
            var fileName = Path.GetFileName(name);
            var candidates = TemplateStorageHelper.GetAllowedExtensionFromName(type, name) != null
                ? new[] { fileName }
                : (TemplateStorageHelper.GetAllowedExtensions(type) ?? new[] { "" }).Select(ext => fileName + ext).ToArray();

            var found = _assetStorageService.GetImages(folder, null, null, fileName).ConfigureAwait(false).GetAwaiter().GetResult();
            image = candidates
                .Select(candidate => found?.Items?.FirstOrDefault(x => string.Equals(x.Name, candidate, StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(x => x != null);

            _logger.TraceExt(image == null
                ? $"FindImage. Not found: type '{type}' name '{name}' tenant '{_tenantId}'"
                : $"FindImage. Found: type '{type}' name '{name}' id '{image.Id}' tenant '{_tenantId}'");

            if (image != null)
            {
                _cache.Set(cacheKey, image);
            }
            return image;
        }

        private void NotificationServiceOnPublicImageChanged(object sender, PublicImageChangedEventArgs e)
        {
            if (e.TenantId != _tenantId)
            {
                return;
            }

            _logger.TraceExt($"PublicImageChanged '{e.NotificationType}' tenant '{e.TenantId}': template lookups cleared");
            _cache.ClearAll();
        }
    }
}
