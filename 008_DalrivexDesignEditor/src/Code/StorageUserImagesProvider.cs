/*
 * Resolves "public:" and "user:" image sources for one tenant against an asset storage service,
 * serving image bytes, existence checks and metadata to the design editor. A source is first
 * looked up by name. Once IsExists or GetMetadata has found its asset id, a pair of concurrent
 * dictionaries remembers that id, so later calls fetch the image by id. GetMetadata also saves a
 * copy of the bytes in file storage under a hashed storage id, reads the pixel size, and caches
 * the result by asset id. Change notifications for the same tenant clear both the id mappings and
 * the cached info for each affected id, forcing the next call to resolve by name again.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using Dalrivex.DesignAtoms.VDP;
using IUserImagesProvider = Dalrivex.DesignAtoms.Services.IUserImagesProvider;
using Dalrivex.GraphicsMill.Codecs;
using NLog;
using ImageUtils = Dalrivex.DesignAtoms.Common.ImageUtils;
using Md5Utils = Dalrivex.DesignAtoms.Convert.Md5Utils;

namespace Dalrivex.DesignEditor.Code
{
    /// <summary>
    /// Keeps per-instance state: the source-to-id mappings live only in this object, while cached
    /// image info lives in a cache named after the tenant.
    /// </summary>
    public class StorageUserImagesProvider : IUserImagesProvider
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A source must start with one of these two prefixes. The prefix picks the public or the
        /// private storage API, and it is stripped before a lookup by name.
        /// </summary>
        private const string PublicImageKeyword = "public:";
        private const string UserImageKeyword = "user:";

        private readonly int _tenantId;
        private readonly DesignAtoms.Storage.FileStorage.IFileStorage _imageFileStorage;
        private readonly ICache<UserImageInfo> _imageInfoCache;
        private readonly IAssetStorageService _assetStorageService;
        /// <summary>
        /// Maps the mapping key built by GetImageSourceForMapping (source plus user id) to the
        /// asset id found for it.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _imagesIdsBySourceDict;
        /// <summary>
        /// Reverse of the map above: asset id to mapping key. ResetImageIdForSource uses it to find
        /// which key to drop when a notice names only an id.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _imagesSourcesByIdDict;

        public StorageUserImagesProvider(IAssetStorageService assetStorageService,
                                        IMemoryCachingService memoryCachingService,
                                        DesignAtoms.Storage.FileStorage.IFileStorage fileStorage,
                                        DesignAtoms.StorageServices.Notification.INotificationService notificationService,
                                        int tenantId)
        {
            _imageFileStorage = fileStorage;
            _assetStorageService = assetStorageService;
            _tenantId = tenantId;

            // The cache name embeds the tenant, so tenant 7 uses "StorageUserImagesProvider.7" and
            // does not share entries with other tenants.
            _imageInfoCache = memoryCachingService.GetCache<UserImageInfo>($"{nameof(StorageUserImagesProvider)}.{tenantId}");
            _imagesIdsBySourceDict = new ConcurrentDictionary<string, string>();
            _imagesSourcesByIdDict = new ConcurrentDictionary<string, string>();

            // Both handlers are attached for the lifetime of this provider; they are what
            // invalidates the mappings and cache filled by GetMetadata and IsExists.
            notificationService.PublicImageChanged += NotificationService_PublicImageChanged;
            notificationService.PrivateImageChanged += NotificationService_PrivateImageChanged;
        }

        /// <summary>
        /// Drops the id mappings and cached info for every id in the notice, so the next request
        /// for those images goes back to storage by name.
        /// </summary>
        private void NotificationService_PublicImageChanged(object sender, PublicImageChangedEventArgs e)
        {
            try
            {
                // TenantId arrives as a string and is compared with the numeric tenant rendered as
                // text. Notices for other tenants, or with no ids, are ignored.
                if (e.TenantId != _tenantId.ToString() || e.ItemIds == null)
                    return;

                _logger.TraceExt($"PublicImageChanged Notice received: type '{e.NotificationType}' tenant '{e.TenantId}'");

                foreach (var imageId in e.ItemIds)
                {
                    _logger.TraceExt($"PublicImageChanged: id '{imageId}'");
                    // Mappings are cleared before the cache entry. If ResetImageIdForSource
                    // throws, the catch below logs the error and the remaining ids in this notice
                    // are not processed.
                    ResetImageIdForSource(imageId);
                    RemoveImageInfoFromCache(imageId);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so a failed notice does not propagate back
                // into the notification service.
                _logger.ErrorExt(ex, $"PublicImageChanged Exception while processing notice: type '{e.NotificationType}' tenant '{e.TenantId}'");
            }
        }

        /// <summary>
        /// Same invalidation as the public handler. The user id in the notice is only logged; ids
        /// are cleared regardless of which user they belong to.
        /// </summary>
        private void NotificationService_PrivateImageChanged(object sender, PrivateImageChangedEventArgs e)
        {
            try
            {
                if (e.TenantId != _tenantId.ToString() || e.ItemIds == null)
                    return;

                _logger.TraceExt("PrivateImageChanged Notice received: " +
                                 $"type '{e.NotificationType}' tenant '{e.TenantId}' userId '{e.UserId}'");

                foreach (var imageId in e.ItemIds)
                {
                    _logger.TraceExt($"PrivateImageChanged: id '{imageId}'");
                    ResetImageIdForSource(imageId);
                    RemoveImageInfoFromCache(imageId);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "PrivateImageChanged Exception while processing notice: " +
                                     $"type '{e.NotificationType}' tenant '{e.TenantId}' userId '{e.UserId}'");
            }
        }

        /// <summary>
        /// Returns the image bytes as a MemoryStream positioned at 0, which the caller owns and
        /// must dispose. It downloads by asset id when a mapping exists, otherwise by name.
        /// </summary>
        public async Task<Stream> GetStream(string source, string userId)
        {
            _logger.TraceExt($"GetStream Start: source '{source}' user '{userId}'");
            
            try
            {
                if (userId == null)
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");

                if (source == null)
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");

                // Only the prefixed forms are accepted; anything else would have no storage API to
                // route to.
                if (!source.StartsWith(PublicImageKeyword) && !source.StartsWith(UserImageKeyword))
                    throw new ArgumentException($"Image source is not valid: '{source}'", nameof(source));

                // The downloaded stream is disposed when this block ends, so its bytes are copied
                // into a memory buffer first; the copy is also seekable, which GetMetadata needs.
                using (var stream = await DownloadImage(source, userId).ConfigureAwait(false))
                {
                    if (stream == null)
                        throw new FileNotFoundException($"{nameof(GetStream)} Not found: source '{source}' userId '{userId}'");

                    var ms = new MemoryStream();
                    await stream.CopyToAsync(ms).ConfigureAwait(false);
                    // Rewinds the buffer after copying, because CopyToAsync leaves the position at
                    // the end.
                    ms.Position = 0;
                    _logger.TraceExt($"GetStream Download: source '{source}' userId '{userId}' size '{ms.Length}'");

                    return ms;
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"{nameof(GetStream)} Not found: source '{source}' userId '{userId}'");
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{nameof(GetStream)} Fail: source '{source}' user '{userId}'");
                throw;
            }
        }

        /// <summary>
        /// Returns cached metadata when the source is mapped to an id and that id is still cached.
        /// Otherwise it downloads the bytes and the DTO, saves a copy to file storage, measures the
        /// image and caches the result.
        /// </summary>
        public async Task<ImageMetaData> GetMetadata(string source, string userId)
        {
            _logger.TraceExt($"{nameof(GetMetadata)} Start: source '{source}' user '{userId}'");

            try
            {
                if (userId == null)
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");

                if (source == null)
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");

                var imageId = GetImageIdBySource(source, userId);
                // A hit needs both steps to succeed: a mapping can exist without a cache entry,
                // for example after IsExists, which maps but does not cache.
                if (imageId != null)
                {
                    var imageInfo = GetImageInfoFromCache(imageId);
                    if (imageInfo != null)
                    {
                        _logger.TraceExt(
                            $"{nameof(GetMetadata)} Found in cache:" +
                            $"id '{imageId}' source '{source}' userId '{userId}'");
                        return imageInfo.Metadata;
                    }
                }

                // GetStream validates the prefix and returns a rewound memory copy, which is
                // written to file storage and then read again for dimensions.
                using (var stream = await GetStream(source, userId).ConfigureAwait(false))
                {
                    // The DTO supplies the id, size, last-modified time and format used to build
                    // the storage id, so it is fetched separately from the bytes.
                    var imageDto = await DownloadImageDto(source, userId).ConfigureAwait(false);

                    if (imageDto == null)
                        throw new FileNotFoundException($"{nameof(GetMetadata)} Not found: source '{source}' userId '{userId}'");

                    // Must run before GetImageInfoFromStream: it writes the stream and then
                    // rewinds it, so the image reader starts at byte 0.
                    var storageId = AddImageToFileStorage(source, userId, stream, imageDto);

                    var userImageInfo = GetImageInfoFromStream(source, userId, stream, imageDto,
                        storageId);

                    // The cache entry is keyed by the asset id from the DTO, the same id the
                    // mapping stores, so a later notice for that id removes both.
                    AddImageInfoToCache(userImageInfo, imageDto.Id);
                    SetImageIdForSource(source, imageDto.Id, userId);

                    return userImageInfo.Metadata;
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"{nameof(GetMetadata)} Not found: source '{source}' userId '{userId}'");
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{nameof(GetMetadata)} Fail: source '{source}' user '{userId}'");
                throw;
            }
        }

        /// <summary>
        /// Reports true on a cache hit or when storage returns a DTO. In the second case it records
        /// the source-to-id mapping, but it does not fill the info cache.
        /// </summary>
        public async Task<bool> IsExists(string source, string userId)
        {
            _logger.TraceExt($"{nameof(IsExists)} Start: source '{source}' user '{userId}'");

            try
            {
                if (userId == null)
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");

                if (source == null)
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");

                var imageId = GetImageIdBySource(source, userId);
                if (imageId != null)
                {
                    var imageInfo = GetImageInfoFromCache(imageId);
                    if (imageInfo != null)
                    {
                        _logger.TraceExt($"{nameof(IsExists)} Found: " +
                                   $"id '{imageId}' source '{source}' user '{userId}' " +
                                   $"date '{imageInfo.LastModified:dd/MM/yyyy hh:mm:ss}'");
                        return true;
                    }
                }

                // DownloadImageDto uses the mapped id when one exists; if the mapping has been
                // reset, it searches by name.
                var dto = await DownloadImageDto(source, userId).ConfigureAwait(false);
                if (dto != null)
                {
                    _logger.TraceExt($"{nameof(IsExists)} Found: " +
                                     $"id '{dto.Id}' source '{source}' user '{userId}' " +
                                     $"date '{dto.LastModified:dd/MM/yyyy hh:mm:ss}'");
                    SetImageIdForSource(source, dto.Id, userId);
                    return true;
                }

                _logger.TraceExt($"{nameof(IsExists)} Not found: source '{source}' user '{userId}'");
                return false;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{nameof(IsExists)} Fail: source '{source}' user '{userId}'");
                throw;
            }
        }

        /// <summary>
        /// Stores the stream under a deterministic storage id and returns that id. The same source,
        /// user, size and timestamp always produce the same file name.
        /// </summary>
        private string AddImageToFileStorage(string source, string userId, Stream stream, ImageDto imageDto)
        {
            var lastModified = imageDto.LastModified.UtcDateTime;
            var size = imageDto.Size;
            // Maps the DTO's format string to a FileFormat and then to a file extension. An
            // unrecognised format yields FileFormat.Unknown.
            var extension = ImageUtils.GetImageExtension(ParseFileFormat(imageDto.Metadata.Format));
            var storageId = CalculateStorageId(source, userId, size, lastModified, extension);
            _imageFileStorage.AddFileWithId(storageId, stream);
            // Rewinding is required because the next reader of this stream, the ImageReader in
            // GetImageInfoFromStream, expects to start at the beginning.
            stream.Position = 0;
            _logger.TraceExt($"{nameof(AddImageToFileStorage)}: " +
                             $"storageId '{storageId}' source '{source}' user '{userId}' size '{size}' " +
                             $"date '{lastModified:dd/MM/yyyy hh:mm:ss}'");
            return storageId;
        }

        /// <summary>
        /// Hashes tenant, source, user, rounded size and last-modified time with MD5, then appends
        /// the extension if one is given. For example, a hash string "abc" with extension "png"
        /// gives "abc.png", and a null or empty extension gives "abc".
        /// </summary>
        private string CalculateStorageId(string source, string userId, 
                                          float size, DateTime lastModified, string extension = null) {
            // Convert.ToInt64 rounds the float size to the nearest integer, so 1024.6 and 1025.0
            // produce the same hash input.
            var dataHash = Md5Utils.ComputeObjectsHash(_tenantId.ToString(), source,
                userId, global::System.Convert.ToInt64(size), lastModified);

            var imageId = Md5Utils.ComputeFileIdString(dataHash);
            if (string.IsNullOrEmpty(extension))
                return imageId;
            
            return $"{imageId}.{extension}";
        }

        /// <summary>
        /// Returns the cached info or null. It is used only after a source has already been mapped
        /// to an id.
        /// </summary>
        private UserImageInfo GetImageInfoFromCache(string id)
        {
            var imageInfo = _imageInfoCache.Get(id);

            if (imageInfo == null)
            {
                _logger.TraceExt($"{nameof(GetImageInfoFromCache)} Not found: id '{id}'");
                return null;
            }

            _logger.TraceExt($"{nameof(GetImageInfoFromCache)} Found: id '{id}' " +
                             $"date '{imageInfo.LastModified:dd/MM/yyyy hh:mm:ss}'");
            return imageInfo;
        }
        
        private void AddImageInfoToCache(UserImageInfo imageInfo, string imageId)
        {
            // An entry without a storage id is rejected, so every cached entry points to a file in
            // storage. An empty string fails the same way as null.
            if (string.IsNullOrEmpty(imageInfo.Metadata?.StorageId))
                throw new ArgumentNullException("StorageId", "Storage ID cannot be null");

            if (string.IsNullOrEmpty(imageId))
                throw new ArgumentNullException("imageId", "Image ID cannot be null");

            _imageInfoCache.Add(imageId, imageInfo);
            _logger.TraceExt($"{nameof(AddImageInfoToCache)}: id '{imageId}' source '{imageInfo.Source}' " +
                             $"storageId '{imageInfo.Metadata.StorageId}' " +
                             $"date '{imageInfo.LastModified:dd/MM/yyyy hh:mm:ss}'");
        }
        
        private void RemoveImageInfoFromCache(string id)
        {
            _logger.TraceExt($"{nameof(RemoveImageInfoFromCache)}: id '{id}'");
            _imageInfoCache.Remove(id);
        }

        /// <summary>
        /// Returns null when the source has not been mapped for this user; callers treat null as
        /// "resolve by name".
        /// </summary>
        private string GetImageIdBySource(string source, string userId) {
            var imageSourceForMapping = GetImageSourceForMapping(source, userId);
            _imagesIdsBySourceDict.TryGetValue( imageSourceForMapping, out string imageId);
            _logger.TraceExt(
                string.IsNullOrEmpty(imageId)
                    ? $"{nameof(GetImageIdBySource)} Not found: source '{imageSourceForMapping}"
                    : $"{nameof(GetImageIdBySource)} Found: id '{imageId}' source '{imageSourceForMapping}'");

            return imageId;
        }

        private string GetImageSourceById(string id) {
            _imagesSourcesByIdDict.TryGetValue( id, out string imageSource);
            _logger.TraceExt(
                string.IsNullOrEmpty(imageSource)
                    ? $"{nameof(GetImageSourceById)} Not found: id '{id}'"
                    : $"{nameof(GetImageSourceById)} Found: source '{imageSource}' id {id}'");

            return imageSource;
        }

        /// <summary>
        /// Records the mapping in both directions. The third argument to AddOrUpdate replaces any
        /// existing value, so the latest id for a key, or the latest key for an id, wins.
        /// </summary>
        private void SetImageIdForSource(string source, string id, string userId) {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentNullException(nameof(source), "Image name cannot be null");

            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id), "Image ID cannot be null");

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId), "User ID cannot be null");

            var imageSourceForMapping = GetImageSourceForMapping(source, userId);
            
            _logger.TraceExt($"{nameof(SetImageIdForSource)}: source '{imageSourceForMapping}' id '{id}'");
            // If two mapping keys resolve to the same id, the reverse map keeps only the last key,
            // which is why the single-argument reset also scans the forward map.
            _imagesIdsBySourceDict.AddOrUpdate(imageSourceForMapping, id, (key, value) => id);
            _imagesSourcesByIdDict.AddOrUpdate(id, imageSourceForMapping, (key, value) => imageSourceForMapping);
        }

        /// <summary>
        /// Clears every mapping that points to this id: first the pair found through the reverse
        /// map, then any other forward entries that still hold the id.
        /// </summary>
        private void ResetImageIdForSource(string id) {
            var imageSource = GetImageSourceById(id);
            
            if (imageSource != null) {
                ResetImageIdForSource(imageSource, id);
            }

            // ToArray takes a snapshot before any removal, so the dictionary is not changed while
            // the query is still enumerating it.
            foreach (var entry in _imagesIdsBySourceDict.Where(x => x.Value == id).ToArray()) {
                _imagesIdsBySourceDict.TryRemove(entry.Key, out _);
                _logger.TraceExt($"{nameof(ResetImageIdForSource)}: source '{entry.Key}' removedId '{id}'");
            }
        }
        
        /// <summary>
        /// Removes one forward entry and one reverse entry. It throws if either is missing, because
        /// both were written together by SetImageIdForSource.
        /// </summary>
        private void ResetImageIdForSource(string source, string id) {
            if (_imagesIdsBySourceDict.TryRemove(source, out var removedId)) {
                _logger.TraceExt($"{nameof(ResetImageIdForSource)}: source '{source}' removedId '{removedId}'");
            }
            else {
                var message = $"{nameof(ResetImageIdForSource)} Mapping not found: source (key) '{source}' id '{id}'";
                _logger.ErrorExt(message);
                throw new Exception(message);
            }

            if (_imagesSourcesByIdDict.TryRemove(id, out var removedSource)) {
                _logger.TraceExt($"{nameof(ResetImageIdForSource)}: id '{id}' removedSource '{removedSource}'");
            }
            else {
                var message = $"{nameof(ResetImageIdForSource)} Mapping not found: id (key) '{id}' source '{source}'";
                _logger.ErrorExt(message);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Builds the per-user dictionary key: "user:logo.png" for user "42" becomes
        /// "user:logo.png-42". An empty user id leaves the source unchanged, so such keys are
        /// shared.
        /// </summary>
        private static string GetImageSourceForMapping(string source, string userId) {
            if (string.IsNullOrEmpty(userId))
                return source;

            return $"{source}-{userId}";
        }
        
        /// <summary>
        /// Fetches the image DTO by mapped id if one exists, or by name otherwise, and returns null
        /// when storage finds nothing by name.
        /// </summary>
        private async Task<ImageDto> DownloadImageDto(string source, string userId) {
            _logger.TraceExt($"{nameof(DownloadImageDto)} Start: source '{source}' user '{userId}'");

            try {
                if (userId == null)
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");

                if (source == null)
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");

                var imageId = GetImageIdBySource(source, userId);
                if (imageId != null)
                {
                    // Any source that does not start with "public:" is routed to the private API
                    // with the user id; the prefix was already checked when the mapping was made.
                    var imageInfo = source.StartsWith(PublicImageKeyword)
                                       ? await _assetStorageService.GetImage(imageId).ConfigureAwait(false)
                                       : await _assetStorageService.GetPrivateImage(userId, imageId).ConfigureAwait(false);
                    return imageInfo;
                }

                if (!source.StartsWith(PublicImageKeyword) && !source.StartsWith(UserImageKeyword))
                    throw new ArgumentException($"Image source is not valid: '{source}'", nameof(source));
                
                // The prefix is removed before the name lookup, so "public:bg.jpg" is looked up in
                // public storage as "bg.jpg".
                var dto = source.StartsWith(PublicImageKeyword)
                              ? await _assetStorageService.GetImageByName(source.Replace(PublicImageKeyword, "")).ConfigureAwait(false)
                              : await _assetStorageService.GetPrivateImageByName(userId, source.Replace(UserImageKeyword, "")).ConfigureAwait(false);

                if (dto == null) {
                    _logger.TraceExt($"{nameof(DownloadImageDto)}. Not found: source '{source}' user '{userId}'");
                    return null;
                }
                
                _logger.TraceExt($"{nameof(DownloadImageDto)} Downloaded: " +
                                 $"id '{dto.Id}' source '{source}' user '{userId}' " +
                                 $"date '{dto.LastModified:dd/MM/yyyy hh:mm:ss}'");
                        
                return dto;
            }
            catch (Exception ex) {
                _logger.ErrorExt(ex, $"{nameof(DownloadImageDto)} Fail: source '{source}' user '{userId}'");
                throw;
            }
        }

        /// <summary>
        /// Same routing as DownloadImageDto but returns the raw byte stream. The prefix check is
        /// done by the caller, GetStream.
        /// </summary>
        private async Task<Stream> DownloadImage(string source, string userId) {
            var imageId = GetImageIdBySource(source, userId);
            if (imageId != null)
            {
                var stream = source.StartsWith(PublicImageKeyword)
                                 ? await _assetStorageService.DownloadImage(imageId)
                                                            .ConfigureAwait(false)
                                 : await _assetStorageService.DownloadPrivateImage(userId, imageId)
                                                            .ConfigureAwait(false);
                return stream;
            }

            return source.StartsWith(PublicImageKeyword)
                      ? await _assetStorageService.DownloadImageByName(source.Replace(PublicImageKeyword, ""))
                                                 .ConfigureAwait(false)
                      : await _assetStorageService.DownloadPrivateImageByName(userId, source.Replace(UserImageKeyword, ""))
                                                 .ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the cached info from the DTO's name, size and time and from the pixel size read
        /// by ImageReader. Only the PDF and CDR formats are flagged as vector.
        /// </summary>
        private static UserImageInfo GetImageInfoFromStream(string source, string userId, Stream stream, ImageDto imageDto, string storageId) {
            using (var imageReader = ImageReader.Create(stream)) {

                var lastModified = imageDto.LastModified.UtcDateTime;
                var size = imageDto.Size;
                var name = imageDto.Name;
                var metadata = new ImageMetaData
                {
                    StorageId = storageId,
                    Name = name,
                    Size = new ImageMetaData.ImageSize(new Size(imageReader.Width, imageReader.Height)),
                    IsVector = imageReader.FileFormat == FileFormat.Pdf || imageReader.FileFormat == FileFormat.Cdr
                };

                return new UserImageInfo(source, metadata, size, lastModified, userId);
            }
        }

        /// <summary>
        /// Matches the format string against FileFormat member names, ignoring case, so "PDF"
        /// returns FileFormat.Pdf. Unmatched or null strings fall through to Unknown.
        /// </summary>
        private static FileFormat ParseFileFormat(string format)
        {
            foreach (var item in Enum.GetValues(typeof(FileFormat)).Cast<FileFormat>().ToDictionary(x => (int)x, x => x.ToString()))
            {
                if (string.Equals(item.Value, format, StringComparison.InvariantCultureIgnoreCase))
                    return (FileFormat)item.Key;
            }

            return FileFormat.Unknown;
        }
    }
}
