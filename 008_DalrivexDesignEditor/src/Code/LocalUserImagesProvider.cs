/*
 * Serves images named by "public:" or "user:" sources from the public gallery folder or from a
 * per-user folder. GetImagePath maps a source to a file path and refuses paths that resolve
 * outside the base folder. GetStream reads the whole file into memory. GetMetadata first checks an
 * in-memory cache keyed by source and user, and an entry is used only while the file's last write
 * time still matches. On a cache miss it copies the bytes into file storage under an id hashed
 * from source, user, size and timestamp, reads the image dimensions, and caches the result.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.DesignAtoms.VDP;
using IUserImagesProvider = Dalrivex.DesignAtoms.Services.IUserImagesProvider;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;
using NLog;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.Common.Caching;

namespace Dalrivex.DesignEditor.Code
{
    public class LocalUserImagesProvider : IUserImagesProvider
    {
        /// <summary>
        /// Prefix that selects the public gallery folder; every occurrence of it is stripped to
        /// form the relative path.
        /// </summary>
        private const string PublicImageKeyword = "public:";
        /// <summary>
        /// Prefix that selects the folder resolved for the given user id.
        /// </summary>
        private const string UserImageKeyword = "user:";
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly Dalrivex.DesignAtoms.Storage.FileStorage.IFileStorage _fileStorage;
        /// <summary>
        /// One named cache shared across calls; entries are UserImageInfo, keyed by
        /// GetKeyForImageInfoCache.
        /// </summary>
        private readonly ICache<UserImageInfo> _imageInfoCache;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IUserDataPathResolver _userDataPathResolver;

        public LocalUserImagesProvider(
            Dalrivex.DesignAtoms.Storage.FileStorage.IFileStorage fileStorage,
            ISpConfiguration spConfiguration,
            IUserDataPathResolver userDataPathResolver,
            IMemoryCachingService memoryCachingService)
        {
            _fileStorage = fileStorage;
            _spConfiguration = spConfiguration;
            _userDataPathResolver = userDataPathResolver;
            _imageInfoCache = memoryCachingService.GetCache<UserImageInfo>($"{nameof(LocalUserImagesProvider)}");
        }

        /// <summary>
        /// Throws for a null user or source, an unknown prefix, a path outside its folder, or a
        /// missing file. It logs the error before rethrowing.
        /// </summary>
        public async Task<Stream> GetStream(string source, string userId)
        {
            _logger.TraceExt($"GetStream Start: source '{source}' user '{userId}'", methodName: nameof(GetStream));
            var path = string.Empty;
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }

                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }

                path = GetImagePath(source, userId);

                if (!File.Exists(path))
                {
                    throw new FileNotFoundException($"GetStream Not found: path '{path}' source '{source}' userId '{userId}'");
                }

                // Copies into a MemoryStream so the file handle is closed on return; the caller
                // owns the returned stream, which is rewound to position 0.
                using (var stream = File.OpenRead(path))
                {
                    var ms = new MemoryStream();
                    await stream.CopyToAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;
                    _logger.TraceExt($"GetStream Download: source '{source}' userId '{userId}' size '{ms.Length}'",
                               methodName: nameof(GetStream));
                    return ms;
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"GetStream Not found: path '{path}' source '{source}' userId '{userId}'", methodName: nameof(GetStream));
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetStream Fail: path '{path}' source '{source}' user '{userId}'", methodName: nameof(GetStream));
                throw;
            }
        }

        /// <summary>
        /// A cache hit skips all file reading and storage work apart from reading the file's last
        /// write time.
        /// </summary>
        public async Task<ImageMetaData> GetMetadata(string source, string userId)
        {
            _logger.TraceExt($"GetMetadata Start: source '{source}' user '{userId}'", methodName: nameof(GetMetadata));
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }
                var cached = GetImageInfoFromCache(source, userId);
                if (cached != null)
                {
                    _logger.TraceExt("GetMetadata Found in cache: " +
                               $"source '{source}' userId '{userId}' " +
                               $"storageId '{cached.Metadata.StorageId}' " +
                               $"size '{cached.FileSize}' " +
                               $"date '{cached.LastModified:dd/MM/yyyy hh:mm:ss}'",
                               methodName: nameof(GetMetadata));
                    return cached.Metadata;
                }
                // Reading through GetStream repeats its argument and path checks and its not-found
                // error. The copy is needed because the using block disposes the stream GetStream
                // returned.
                using (var stream = await GetStream(source, userId).ConfigureAwait(false))
                {
                    var ms = new MemoryStream();
                    await stream.CopyToAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;
                    // Must run before GetImageInfoFromStream: it supplies the storage id, and it
                    // rewinds ms so the image reader starts at byte 0.
                    var storageId = AddImageToFileStorage(source, userId, ms);
                    var data = GetImageInfoFromStream(source, userId, ms, storageId);
                    // Throws if the storage id is empty. At this point the file is already stored,
                    // but nothing has been cached.
                    AddImageInfoToCache(data);
                    _logger.TraceExt("GetMetadata: " +
                               $"source '{source}' userId '{userId}' " +
                               $"storageId '{data.Metadata.StorageId}' " +
                               $"size '{data.FileSize}' " +
                               $"date '{data.LastModified:dd/MM/yyyy hh:mm:ss}'",
                               methodName: nameof(GetMetadata));
                    return data.Metadata;
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"GetMetadata Not found: source '{source}' userId '{userId}'", methodName: nameof(GetMetadata));
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetMetadata Fail: source '{source}' user '{userId}'", methodName: nameof(GetMetadata));
                throw;
            }
        }

        public async Task<bool> IsExists(string source, string userId)
        {
            _logger.TraceExt($"IsExists Start: source '{source}' user '{userId}'", methodName: nameof(IsExists));
            var path = string.Empty;
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }
                path = GetImagePath(source, userId);
                // File.Exists runs through Task.Run so the check is done off the calling thread. A
                // missing file gives false, but a bad prefix or a path outside the folder still
                // throws.
                if (await Task.Run(() => File.Exists(path)))
                {
                    _logger.TraceExt($"IsExists Found: path '{path}' source '{source}' user '{userId}'", methodName: nameof(IsExists));
                    return true;
                }
                _logger.TraceExt($"IsExists Not found: path '{path}' source '{source}' user '{userId}'", methodName: nameof(IsExists));
                return false;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"IsExists Fail: path '{path}' source '{source}' user '{userId}'", methodName: nameof(IsExists));
                throw;
            }
        }

        private string AddImageToFileStorage(string source, string userId, Stream stream)
        {
            // Uses the same timestamp that the cache check compares, so a changed file gets a new
            // storage id.
            var lastModified = File.GetLastWriteTime(GetImagePath(source, userId));
            var size = stream.Length;
            var extension = ImageUtils.GetImageExtension(ImageReader.RecognizeFormat(stream));
            var storageId = CalculateStorageId(source, userId, size, lastModified, extension);
            _fileStorage.AddFileWithId(storageId, stream);
            // Rewinds after AddFileWithId so the next reader of the same stream starts at the
            // beginning.
            stream.Position = 0;
            _logger.TraceExt("AddImageToFileStorage: " +
                             $"storageId '{storageId}' source '{source}' user '{userId}' size '{size}' " +
                             $"date '{lastModified:dd/MM/yyyy hh:mm:ss}'", methodName: nameof(AddImageToFileStorage));
            return storageId;
        }

        /// <summary>
        /// The id is a hash of source, user, size and last write time, so the same unchanged file
        /// always maps to the same id. A non-empty extension is appended after a dot, for example
        /// the id followed by ".png".
        /// </summary>
        private static string CalculateStorageId(string source, string userId, float size, DateTime lastModified, string extension = null)
        {
            var storageId = Md5Utils.ComputeFileIdString(Md5Utils.ComputeObjectsHash(source, userId, global::System.Convert.ToInt64(size), lastModified));
            return string.IsNullOrEmpty(extension) ? storageId : $"{storageId}.{extension}";
        }

        /// <summary>
        /// Example: source "user:a.png" and user "42" give the key "user:a.png-42".
        /// </summary>
        private static string GetKeyForImageInfoCache(string source, string userId)
        {
            return $"{source}-{userId}";
        }

        private UserImageInfo GetImageInfoFromCache(string source, string userId)
        {
            var key = GetKeyForImageInfoCache(source, userId);
            var result = _imageInfoCache.Get(key);
            if (result == null)
            {
                _logger.TraceExt($"GetImageInfoFromCache Not found: key '{key}'", methodName: nameof(GetImageInfoFromCache));
                return null;
            }
            var originalDate = File.GetLastWriteTime(GetImagePath(source, userId));
            var cachedDate = result.LastModified;
            // Any difference in last write time counts as out of date; the entry is then dropped
            // and null is returned so the caller rebuilds it.
            if (DateTime.Compare(cachedDate, originalDate) == 0)
            {
                _logger.TraceExt($"GetImageInfoFromCache Found: key '{key}' " +
                                 $"size '{result.FileSize}' date '{cachedDate:dd/MM/yyyy hh:mm:ss}'",
                                 methodName: nameof(GetImageInfoFromCache));
                return result;
            }
            _logger.TraceExt($"GetImageInfoFromCache Out of date: key '{key}' " +
                             $"originalDate '{originalDate:dd/MM/yyyy hh:mm:ss}' " +
                             $"cachedDate '{cachedDate:dd/MM/yyyy hh:mm:ss}'",
                             methodName: nameof(GetImageInfoFromCache));
            RemoveImageInfoFromCache(source, userId);
            return null;
        }

        private void AddImageInfoToCache(UserImageInfo imageInfo)
        {
            // Refuses to cache metadata without a storage id, because a cache hit would otherwise
            // return an unusable id.
            if (string.IsNullOrEmpty(imageInfo.Metadata?.StorageId))
            {
                throw new ArgumentNullException("StorageId", "Storage ID cannot be null");
            }
            var key = GetKeyForImageInfoCache(imageInfo.Source, imageInfo.UserId);
            _imageInfoCache.Add(key, imageInfo);
            var size = imageInfo.FileSize;
            var date = imageInfo.LastModified;
            _logger.TraceExt("AddImageInfoToCache: " +
                       $"key '{key}' storageId '{imageInfo.Metadata.StorageId}' " +
                       $"size '{size}' date '{date:dd/MM/yyyy hh:mm:ss}'",
                       methodName: nameof(AddImageInfoToCache));
        }

        private void RemoveImageInfoFromCache(string source, string userId)
        {
            var key = GetKeyForImageInfoCache(source, userId);
            _imageInfoCache.Remove(key);
            _logger.TraceExt($"RemoveImageInfoFromCache: key '{key}'", methodName: nameof(RemoveImageInfoFromCache));
        }

        /// <summary>
        /// Name is the file name without extension. IsVector is true only for SVG and PDF. Size is
        /// the pixel width and height reported by the reader.
        /// </summary>
        private UserImageInfo GetImageInfoFromStream(string source, string userId, Stream stream, string storageId)
        {
            using (var reader = ImageReader.Create(stream))
            {
                var path = GetImagePath(source, userId);
                var size = stream.Length;
                var lastModified = File.GetLastWriteTime(path);
                var imageMetaData = new ImageMetaData
                {
                    StorageId = storageId,
                    Name = Path.GetFileNameWithoutExtension(path),
                    Size = new ImageMetaData.ImageSize(new Size(reader.Width, reader.Height)),
                    IsVector = (reader.FileFormat == FileFormat.Svg || reader.FileFormat == FileFormat.Pdf)
                };
                // Rewinds for any later reader; the size was read from the stream length before
                // the image was decoded.
                stream.Position = 0;
                return new UserImageInfo(source, imageMetaData, size, lastModified, userId);
            }
        }

        /// <summary>
        /// Example: "public:cats/a.png" becomes the public gallery folder combined with
        /// "cats/a.png". Backslashes in the result are turned into forward slashes.
        /// </summary>
        private string GetImagePath(string source, string userId)
        {
            string result;
            if (source.StartsWith(PublicImageKeyword))
            {
                result = CombineWithinFolder(_spConfiguration.PublicGalleryFolderPath, source.Replace(PublicImageKeyword, ""), source);
            }
            else if (source.StartsWith(UserImageKeyword))
            {
                result = CombineWithinFolder(_userDataPathResolver.GetImageFolderPath(userId), source.Replace(UserImageKeyword, ""), source);
            }
            else
            {
                throw new ArgumentException($"Image source is not valid: '{source}'", nameof(source));
            }
            return result.Replace("\\", "/");
        }

        /// <summary>
        /// Both paths are made absolute and stripped of trailing separators, then compared without
        /// regard to case. Example: base "/data/pub" with "../x.png" resolves to "/data/x.png",
        /// which does not start with "/data/pub/", so it throws. An empty base means the current
        /// directory.
        /// </summary>
        private static string CombineWithinFolder(string baseFolder, string relativePath, string source)
        {
            var combined = Path.Combine(baseFolder, relativePath);
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(fullPath, baseFull, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"Image source is not valid: '{source}'", nameof(source));
            }
            return combined;
        }
    }
}
