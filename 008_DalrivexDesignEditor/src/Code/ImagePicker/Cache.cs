/*
 * Keeps metadata for images in per-user folders. Each source file gets a ".meta" sidecar in a
 * "thumb" subfolder next to it, plus a copy in the file cache whose storage id the sidecar
 * records. UpdateMetadata is the main path: it refreshes a demo folder's timestamp, then reuses
 * the sidecar if it still matches the file and the cached copy exists, or else re-caches the file
 * and writes fresh metadata. Web images are downloaded with retries into the file cache under a
 * new GUID id, and streams are measured without being cached. CleanUp deletes "demo_" folders
 * whose timestamp file is older than a timeout, so the timestamp refreshes elsewhere are what keep
 * active folders alive.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Path = System.IO.Path;
using System.Net;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public partial class Cache : IMetaDataCache
    {
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Name of the subfolder beside each source file that holds its sidecar; GetMetadataPath
        /// creates it on demand.
        /// </summary>
        public const string MetadataDirectoryName = "thumb";
        private const string _metadataExtension = ".meta";
        private const string _defaultExtention = "jpg";
        /// <summary>
        /// Name of the marker file in a demo user folder; CleanUp compares its creation time, not
        /// its content, against the timeout.
        /// </summary>
        private const string _timeStamp = "timestamp";
        /// <summary>
        /// Number of attempts passed to the retry helper for downloads; GetExceptionStatusCode
        /// supplies the HTTP status that the helper receives.
        /// </summary>
        private const int _webRequestRetryCount = 5;
        private readonly IRemoteSourceConfigurationService _remoteSourceConfigurationService;
        private readonly IFileCache _fileCache;
        private readonly IMergeUtil _mergeUtil;
        private readonly IConfiguration _configuration;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        public Cache(IRemoteSourceConfigurationService remoteSourceConfigurationService, 
            IFileCache fileCache, 
            IMergeUtil mergeUtil, 
            IConfiguration configuration, 
            IItemHandlerFactory itemHandlerFactory,
            ISpConfiguration spConfiguration,
            IUserDataPathResolver userDataPathResolver,
            ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader
            )
        {
            _remoteSourceConfigurationService = remoteSourceConfigurationService;
            _fileCache = fileCache;
            _mergeUtil = mergeUtil;
            _configuration = configuration;
            _itemHandlerFactory = itemHandlerFactory;
            _spConfiguration = spConfiguration;
            _userDataPathResolver = userDataPathResolver;
            _imageParamsReader = imageParamsReader;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
        }

        /// <summary>
        /// timeout is in minutes. A folder whose timestamp was created 45 minutes ago is deleted
        /// when timeout is 30 and kept when it is 60. Folders without a timestamp file are never
        /// removed here.
        /// </summary>
        public void CleanUp(int timeout)
        {
            _logger.InfoExt("Cleanup: start");
            try
            {
                // The pattern matches "demo_" anywhere in the name, so "x_demo_1" matches too,
                // while UpdateTimestamp requires the name to start with it.
                var userFolders = Directory.EnumerateDirectories(_spConfiguration.UserDataFolderPath, string.Format("*{0}*", "demo_"));
                foreach (var folder in userFolders)
                {
                    var timeStampFile = Path.Combine(folder, _timeStamp);
                    if (File.Exists(timeStampFile))
                    {
                        var timeStamp = File.GetCreationTime(timeStampFile);
                        if (DateTime.Now.Subtract(timeStamp) > new TimeSpan(0, timeout, 0))
                        {
                            _logger.InfoExt(string.Format("Cleanup: delete folder {0}", folder));
                            // A failure on one folder is logged and skipped so the others are
                            // still processed; only enumeration errors abort the loop and become a
                            // CacheException.
                            try
                            {
                                Directory.Delete(folder, true);
                            }
                            catch (System.Exception ex)
                            {
                                _logger.ErrorExt(ex, "Unable to delete folder");
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.ErrorExt(ex, "Unable to cleanup user cache");
                throw new CacheException("Unable to cleanup user cache", ex);
            }
            _logger.InfoExt("Cleanup: end");
        }

        #region GetWebImageMeta

        /// <summary>
        /// The async and sync entry points share one core, and the flag chooses whether the
        /// download blocks or awaits.
        /// </summary>
        public Task<ImageMetaData> GetWebImageMetaAsync(string url, string assetSourceName = null, AssetSourceParams assetSourceParams = null)
        {
            return GetWebImageMetaCoreAsync(false, url, assetSourceName, assetSourceParams);
        }

        public ImageMetaData GetWebImageMeta(string url, string assetSourceName = null, AssetSourceParams assetSourceParams = null)
        {
            // The core awaits with ConfigureAwait(false) throughout, so its continuations do not
            // need the caller's synchronization context while this call blocks on it.
            return GetWebImageMetaCoreAsync(true, url, assetSourceName, assetSourceParams).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private async Task<ImageMetaData> GetWebImageMetaCoreAsync(bool sync, string url, string assetSourceName = null, AssetSourceParams assetSourceParams = null)
        {
            try
            {
                Uri requestUri;
                // Only absolute http or https URLs are accepted; relative paths, file: URLs and
                // other schemes fail before any request is made.
                if (!Uri.TryCreate(url, UriKind.Absolute, out requestUri)
                    || (requestUri.Scheme != Uri.UriSchemeHttp && requestUri.Scheme != Uri.UriSchemeHttps))
                {
                    throw new CacheException("Unsupported image url: " + url);
                }

                var remoteConfig = _remoteSourceConfigurationService.GetRemoteSourceConfiguration();

                // Parameters configured remotely for the named source are merged with the
                // caller's. Without a name, or with no matching entry, the caller's parameters are
                // used as given, possibly null.
                if (assetSourceName != null && remoteConfig.AssetSourceParams != null && remoteConfig.AssetSourceParams.ContainsKey(assetSourceName))
                    assetSourceParams = AssetSourceParams.Merge(_mergeUtil, assetSourceParams, remoteConfig.AssetSourceParams[assetSourceName]);

                // Each attempt gets a fresh task from the factory, so a retry repeats the whole
                // download with a new WebClient.
                return await TaskRetryHelper.RetryOnExceptionAsync(
                    _webRequestRetryCount,
                    GetWebImageMetaTaskFactory(assetSourceParams, sync, url),
                    GetExceptionStatusCode
                    ).ConfigureAwait(false);
            }
            catch (System.Exception ce)
            {
                // Errors, including a rejected URL, are logged once here and rethrown unchanged,
                // so callers see the original exception type.
                _logger.ErrorExt(ce, ce.Message);
                throw;
            }
        }

        private async Task<ImageMetaData> GetWebImageMetaDoRequest(AssetSourceParams assetSourceParams, bool sync, string url)
        {
            using (var webClient = new WebClient())
            {
                // Per-source settings are applied to the client before the request; with no
                // parameters the client's defaults are used.
                assetSourceParams?.Apply(webClient);

                // The sync path uses the blocking OpenRead, but it still runs inside Task.Run from
                // the factory, so the calling thread only waits for the result.
                var webClientStream = sync ? webClient.OpenRead(url) : await webClient.OpenReadTaskAsync(url).ConfigureAwait(false);
                using (webClientStream)
                {
                    return ProcessResponse(webClientStream, url);
                }
            }
        }

        private Func<Task<ImageMetaData>> GetWebImageMetaTaskFactory(AssetSourceParams assetSourceParams, bool sync, string url)
        {
            // Task.Run with an async lambda unwraps to the inner task, so the retry helper sees
            // the download's own result and exceptions.
            return () => Task.Run(() => GetWebImageMetaDoRequest(assetSourceParams, sync, url));
        }

        /// <summary>
        /// Returns the HTTP status, e.g. 404, only for a WebException that carries an
        /// HttpWebResponse; timeouts, DNS failures and other exceptions give null.
        /// </summary>
        private static int? GetExceptionStatusCode(System.Exception ex)
        {
            var statusCode = (((ex as WebException)?.Response as HttpWebResponse)?.StatusCode);
            if (statusCode.HasValue)
            {
                return (int)statusCode.Value;
            }

            return null;
        }

        /// <summary>
        /// Buffers the whole body in memory and stores it in the file cache under a fresh GUID,
        /// then builds the metadata from that cached copy rather than from the network stream.
        /// </summary>
        private ImageMetaData ProcessResponse(Stream stream, string url)
        {
            using (var buf = new MemoryStream())
            {
                // A null stream leaves the buffer empty, so an empty entry is cached and the
                // format is taken from the URL extension instead.
                stream?.CopyTo(buf);
                buf.Seek(0, SeekOrigin.Begin);
                var tmpStorageId = Guid.NewGuid().ToString();
                _fileCache.AddFileWithId(tmpStorageId, buf, true);

                var format = ImageReader.RecognizeFormat(buf);
                if (format == FileFormat.Unknown)
                {
                    // The extension without its dot, e.g. "png" from ".../pic.png", is matched
                    // case-insensitively against the format names; a failed parse leaves format at
                    // the enum's default value.
                    var ext = Path.GetExtension(url);
                    if (ext.StartsWith("."))
                        ext = ext.Substring(1);

                    Enum.TryParse(ext, true, out format);
                }

                // The configuration decides whether the resolved format counts as vector content,
                // and the result is passed to the metadata factory.
                var isVectorContent = ImageItemHandler.VectorContentSupported(_configuration, format.ToModel());

                // Parameters are read from the cached copy through the file-cache reader using the
                // GUID id, not from the buffer, which is disposed on return.
                return ImageMetadataFactory.Create(_fileCacheImageParamsReader, tmpStorageId, "tmp", 0, isVectorContent);
            }
        }

        #endregion

        #region User's delete

        /// <summary>
        /// Deletes the user's whole folder recursively. A missing folder is not an error, but any
        /// failure to resolve or delete it becomes a CacheException.
        /// </summary>
        public void DeleteUserDirectory(string userId)
        {
            try
            {
                var userFolder = _userDataPathResolver.GetUserFolderPath(userId);

                if (Directory.Exists(userFolder))
                    Directory.Delete(userFolder, true);
            }
            catch (System.Exception ex)
            {
                _logger.ErrorExt(ex, "Unable to delete user directory");
                throw new CacheException("Unable to delete user directory", ex);
            }
        }

        #endregion

        public Stream GetFile(string storageId)
        {
            return _fileCache.GetReadStream(storageId);
        }

        #region IMetaDataCache

        /// <summary>
        /// The source file must exist. A demo folder's timestamp is refreshed before the delete so
        /// that CleanUp does not treat the folder as idle.
        /// </summary>
        public void DeleteFile(string filePath)
        {
            if (!File.Exists(filePath))
                throw new CacheException("Source file not found");
            
            UpdateTimestamp(filePath);
            try
            {
                File.Delete(filePath);
                // File.Delete does not throw for a missing file, so a source without a sidecar is
                // still deleted without error.
                File.Delete(GetMetadataPath(filePath));
            }
            catch (System.Exception ex)
            {
                // Only IO and access failures are wrapped; any other exception propagates
                // unchanged.
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    _logger.ErrorExt(ex, ex.Message);
                    throw new CacheException("Unable delete file: " + ex.Message, ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Removing the sidecar makes the next UpdateMetadata re-cache the file. Failures here,
        /// including creating the thumb folder, are only logged as warnings and never thrown.
        /// </summary>
        public void DeleteMetadata(string filePath)
        {
            try
            {
                File.Delete(GetMetadataPath(filePath));
            }
            catch (System.Exception ex)
            {
                _logger.WarnExt("Unable to delete metadata file: " + ex.Message);
            }
        }

        /// <summary>
        /// Valid sidecar metadata is reused; otherwise CacheFile rebuilds it. A changed source
        /// therefore costs one re-cache, and later calls read the sidecar.
        /// </summary>
        public MetaData UpdateMetadata(string filePath)
        {
            if (!File.Exists(filePath))
                throw new CacheException("Source file not found");

            UpdateTimestamp(filePath);
            return GetMetadata(filePath) ?? CacheFile(filePath);
        }

        /// <summary>
        /// Width and height are truncated to integers, e.g. 1200.7 by 800.2 becomes 1200 by 800.
        /// </summary>
        public ImageMetaData GetImageMetaData(string filePath)
        {
            var meta = UpdateMetadata(filePath);

            if (meta == null)
                return null;

            return new ImageMetaData
            {
                Size = new ImageMetaData.ImageSize(new Size((int) meta.Width, (int) meta.Height)),
                StorageId = meta.SourceStorageId
            };
        }

        /// <summary>
        /// Expects the layout userData/demo_user/subfolder/file: the file's grandparent is the user
        /// folder, and that folder's parent must share the name of the configured user data folder.
        /// </summary>
        private void UpdateTimestamp(string filePath)
        {
            try
            {
                var userFolder = new DirectoryInfo(Path.GetDirectoryName(filePath)).Parent;
                var userDataFolderName = !string.IsNullOrEmpty(_spConfiguration.UserDataFolder)
                    ? new DirectoryInfo(_spConfiguration.UserDataFolder).Name
                    : string.Empty;
                // Only demo users get a timestamp; for any other folder the method writes nothing.
                if (userFolder.Parent.Name == userDataFolderName && userFolder.Name.StartsWith("demo_"))
                {
                    var timeStampFile = Path.Combine(userFolder.FullName, _timeStamp);
                    // Create makes or truncates an empty file and closes it at once. The creation
                    // time is then set explicitly because recreating an existing file may keep its
                    // old creation time, which is what CleanUp reads.
                    File.Create(timeStampFile).Close();
                    File.SetCreationTime(timeStampFile, DateTime.Now);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is wrapped, so metadata reads and deletes fail when the timestamp
                // cannot be written.
                throw new CacheException("Unable to update timestamp file", ex);
            }
        }

        /// <summary>
        /// Returns null, which leads to a re-cache, when the sidecar is missing, fails to load, no
        /// longer matches the source, or points at a cache entry that is gone.
        /// </summary>
        private MetaData GetMetadata(string filePath)
        {
            MetaData metadata = null;
            var metadataPath = GetMetadataPath(filePath);
            if (!File.Exists(metadataPath))
                return null;

            try
            {
                metadata = MetaData.LoadFromFile(metadataPath);
            }
            catch (System.Exception ex)
            {
                // IO errors are raised as CacheException and the sidecar is left in place; any
                // other load failure counts as corruption, so the sidecar is deleted and the null
                // result causes a rebuild.
                if (ex is IOException)
                {
                    throw new CacheException("Unable to read meta file: " + ex.Message, ex);
                }
                else
                {
                    _logger.ErrorExt(ex, "meta file corrupted");
                    File.Delete(metadataPath);
                }
            }

            if (metadata != null && !IsMetadataCorrect(filePath, metadata))
                metadata = null;

            if (metadata == null)
                return null;

            if(!IsCached(filePath, metadata))
                metadata = null;

            return metadata;
        }

        /// <summary>
        /// The stored DateCreated must equal the file's current write time, so any rewrite of the
        /// source invalidates the sidecar. The editing and vector flags must match the current
        /// configuration, so a configuration change also forces a rebuild.
        /// </summary>
        private bool IsMetadataCorrect(string filePath, MetaData metadata)
        {
            var file = new FileInfo(filePath);

            // Shifts the local write time by the server UTC offset in hours and converts it to a
            // millisecond stamp; this must match GetMetaData's computation within 0.0001.
            var timeStamp = TimeUtils.MilliTimeStampFromCompEra(file.LastWriteTime.AddHours(-TimeUtils.GetServerTimeZoneUtcOffset()));
            var format = ImageReader.RecognizeFormat(filePath);
            if (format == FileFormat.Unknown)
            {
                var ext = Path.GetExtension(filePath);
                if (ext.StartsWith("."))
                    ext = ext.Substring(1);

                Enum.TryParse(ext, true, out format);
                
            }
            // For SVG, a stored width or height of zero (within 0.0001) fails the check; other
            // formats skip it.
            var shapeSizeCorrect = (format != FileFormat.Svg) || (!Utils.EqualsOfFloatNumbers(metadata.ShapeWidth, 0, 0.0001) && !Utils.EqualsOfFloatNumbers(metadata.ShapeHeight, 0, 0.0001));
            var correct = true;
            // JPEG and TIFF dimensions are re-read from the file and compared with the truncated
            // stored size; e.g. a stored 1024.0 by 768.0 matches a 1024 by 768 image.
            if (format == FileFormat.Jpeg || format == FileFormat.Tiff)
            {
                using (var ccReader = new CcImageReader(filePath))
                {
                    correct = (int) metadata.Width == ccReader.Width && (int) metadata.Height == ccReader.Height;
                }
            }
            return Utils.EqualsOfFloatNumbers(metadata.DateCreated, timeStamp, 0.0001) &&
                   metadata.EditingEnabled == IsEditingEnabled(format) &&
                   metadata.IsVector == ImageItemHandler.VectorContentSupported(_configuration, format.ToModel()) && 
                   shapeSizeCorrect && correct;
        }

        /// <summary>
        /// Maps "dir/a.png" to "dir/thumb/a.png.meta". The full file name is kept, so "a.png" and
        /// "a.jpg" get separate sidecars. Because the folder is created here, even a read or a
        /// delete can fail with CacheException.
        /// </summary>
        private string GetMetadataPath(string sourceFilePath)
        {
            var metadataFolder = Path.Combine(Path.GetDirectoryName(sourceFilePath)??"", MetadataDirectoryName);
            if (!Directory.Exists(metadataFolder))
            {
                try
                {
                    Directory.CreateDirectory(metadataFolder);
                }
                catch (System.Exception ex)
                {
                    if (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        throw new CacheException("Unable create metadata directory: " + ex.Message, ex);
                    }

                    throw;
                }

            }
            return Path.Combine(metadataFolder, Path.GetFileName(sourceFilePath) + _metadataExtension);
        }
        #endregion

        #region Get/Update Metadata

        public MetaData GetStreamMetaData(Stream stream, int pageIndex)
        {
            // Creates a copy of the stream to prevent errors like "ObjectDisposedException: Cannot access a closed Stream".
            // It is related to the PDF metadata retrieving because PDF reading in GM is a blocking operation
            var newStreamSource = new MemoryStream();
            stream.CopyTo(newStreamSource);
            newStreamSource.Seek(0, SeekOrigin.Begin);

            // pageIndex affects only these parameters; the PDF page count and sizes read below
            // cover the whole document.
            var sourceImageParams = GetStreamSourceImageParams(newStreamSource, pageIndex);
            var shapeSize = new Size();

            if (sourceImageParams.FileFormat.ToGm() == FileFormat.Svg)
            {
                // Each extra read first rewinds the shared copy, because an earlier reader may
                // have moved its position.
                newStreamSource.Seek(0, SeekOrigin.Begin);
                shapeSize = GetSvgSize(newStreamSource);
            }

            var pageCount = 0;
            Size[] pageSizes = null;
            if (sourceImageParams.FileFormat.ToGm() == FileFormat.Pdf)
            {
                newStreamSource.Seek(0, SeekOrigin.Begin);
                pageCount = GetPageCount(newStreamSource, out pageSizes);
            }

            // Passes no storage id and no path, so the result has no DateCreated or
            // SourceStorageId. A page count is always supplied, so no cache lookup happens, and
            // non-PDF streams get 0.
            return GetMetaData(sourceImageParams, shapeSize, null, null, pageCount, pageSizes);
        }

        private SourceImageParams GetStreamSourceImageParams(Stream stream, int pageIndex)
        {
            return _imageParamsReader.GetSourceImageParams(stream, pageIndex);
        }

        /// <summary>
        /// DateCreated is set only when a file path is given. The page count comes from the
        /// argument or, failing that, from reading the cached entry, which gives 0 for anything but
        /// a PDF.
        /// </summary>
        private MetaData GetMetaData(SourceImageParams sourceImageParams, Size shapeSize, string sourceStorageId, string filePath, int? pageCount = null, Size[] pageSizes = null)
        {
            var format = sourceImageParams.FileFormat;
            var metadata = new MetaData
            {
                Width = sourceImageParams.Width,
                Height = sourceImageParams.Height,
                SourceStorageId = sourceStorageId,
                EditingEnabled = IsEditingEnabled(format.ToGm()),
                IsVector = ImageItemHandler.VectorContentSupported(_configuration, format, null),
                ShapeWidth = shapeSize.Width,
                ShapeHeight = shapeSize.Height
            };

            if (filePath != null)
            {
                metadata.DateCreated = TimeUtils.MilliTimeStampFromCompEra(File.GetLastWriteTime(filePath).AddHours(-TimeUtils.GetServerTimeZoneUtcOffset()));
            }
            metadata.PageSizes = pageSizes;
            if (pageCount.HasValue)
            {
                metadata.PageCount = pageCount.Value;
            }
            else
            {
                if (sourceStorageId != null)
                    metadata.PageCount = GetPageCount(sourceStorageId);
            }

            return metadata;
        }

        /// <summary>
        /// Copies the source into the file cache first, then derives metadata from the cached copy
        /// and writes the sidecar. On failure it deletes the sidecar, so a partial one cannot pass
        /// validation later, and wraps known exceptions in CacheException messages that name the
        /// file.
        /// </summary>
        private MetaData CacheFile(string filePath)
        {
            var metadataPath = GetMetadataPath(filePath);
            var storageId = _fileCache.AddFile(filePath, true);
            try
            {
                var sourceImageParams = _fileCacheImageParamsReader.GetSourceImageParams(storageId, 0);

                var shapeSize = new Size();
                if (sourceImageParams.FileFormat.ToGm() == FileFormat.Svg)
                {
                    using (var stream = _fileCache.GetReadStream(storageId, true))
                    {
                        shapeSize = GetSvgSize(stream);
                    }
                }

                // Called with a path and no page count, so DateCreated is stamped and the page
                // count is read back from the cache entry.
                var metadata = GetMetaData(sourceImageParams, shapeSize, storageId, filePath);
                metadata.SaveToFile(metadataPath);

                return metadata;
            }
            catch (System.Exception ex)
            {
                File.Delete(metadataPath);

                var name = Path.GetFileName(filePath);

                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    throw new CacheException($"Unable read {name} file: {ex.Message}", ex);
                }
                if (ex is MediaCorruptedException)
                {
                    throw new CacheException("File: " + name + " is corrupted.", ex);
                }
                if (ex is MediaUnsupportedException)
                {
                    throw new CacheException("File: " + name + " has unsupported media format.", ex);
                }
                if (ex is GMException || ex is ArgumentException)
                {
                    throw new CacheException("File: " + name + " resize error.", ex);
                }
                if (ex is InvalidOperationException)
                {
                    throw new CacheException(typeof (MetaData).FullName, ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Editing is allowed for any recognized format except PSD and except formats the
        /// configuration treats as vector.
        /// </summary>
        private bool IsEditingEnabled(FileFormat format)
        {
            return format != FileFormat.Psd
                   && format != FileFormat.Unknown
                   && !ImageItemHandler.VectorContentSupported(_configuration, format.ToModel(), null);
        }

        /// <summary>
        /// Both the source and its cached copy must still exist; a cache entry removed after the
        /// sidecar was written makes the metadata invalid and causes a re-cache.
        /// </summary>
        private bool IsCached(string filePath, MetaData metadata)
        {
            return File.Exists(filePath) && _fileCache.FileExists(metadata.SourceStorageId);
        }

        private int GetPageCount(string sourceStorageId)
        {
            using (var stream = _fileCache.GetReadStream(sourceStorageId))
            {
                return GetPageCount(stream);
            }
        }
        #endregion

        /// <summary>
        /// The size of an SVG shape in points, read from the root element's width and height (with
        /// their units) or, where those are missing or relative, from its viewBox in pixels.
        /// </summary>
        private static Size GetSvgSize(Stream stream)
        {
            System.Xml.Linq.XElement root;
            // DtdProcessing.Ignore lets documents that declare a DOCTYPE load instead of throwing.
            using (var reader = System.Xml.XmlReader.Create(stream, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore }))
                root = System.Xml.Linq.XDocument.Load(reader).Root;
            if (root == null)
                return new Size();

            // viewBox values may be separated by spaces or commas, e.g. "0,0 200 100" splits into
            // four parts.
            var viewBox = ((string)root.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            float ToPoints(string value, int viewBoxIndex)
            {
                // Accepts a plain non-negative number with an optional absolute unit; percentages,
                // em and other units fail the match and fall back to the viewBox.
                var match = System.Text.RegularExpressions.Regex.Match(value ?? string.Empty, @"^\s*([0-9.]+)\s*(px|pt|in|mm|cm|pc)?\s*$");
                if (match.Success)
                {
                    var number = float.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    switch (match.Groups[2].Value)
                    {
                        case "pt": return number;
                        case "in": return number * 72f;
                        case "mm": return number * 72f / 25.4f;
                        case "cm": return number * 72f / 2.54f;
                        case "pc": return number * 12f;
                        // Unitless and px values are CSS pixels at 96 per inch, 0.75 points each,
                        // so "200" gives 150.
                        default: return number * 0.75f;
                    }
                }

                // Index 2 is the viewBox width and 3 its height, so "0 0 200 100" gives 150 by 75
                // points. Without a four-part viewBox the size is 0, which IsMetadataCorrect
                // rejects for SVG.
                return viewBox != null && viewBox.Length == 4
                    ? float.Parse(viewBox[viewBoxIndex], System.Globalization.CultureInfo.InvariantCulture) * 0.75f
                    : 0f;
            }

            // Rounded to whole points: "10mm" is about 28.35 points and becomes 28.
            return new Size((int)Math.Round(ToPoints((string)root.Attribute("width"), 2)),
                (int)Math.Round(ToPoints((string)root.Attribute("height"), 3)));
        }

        private int GetPageCount(Stream stream)
        {
            Size[] pageSizes;
            return GetPageCount(stream, out pageSizes);
        }

        /// <summary>
        /// Opens only PDF content and takes each page's size from its frame; other formats return 0
        /// with null sizes.
        /// </summary>
        private int GetPageCount(Stream stream, out Size[] pageSizes)
        {
            if (ImageReader.RecognizeFormat(stream) == FileFormat.Pdf)
            {
                using (var reader = new PdfReader(stream))
                {
                    var frameCollection = reader.Frames;

                    var sizes = new List<Size>();
                    foreach (Frame pdfPage in frameCollection)
                    {
                        sizes.Add(new Size(pdfPage.Width, pdfPage.Height));
                    }

                    pageSizes = sizes.ToArray();

                    return frameCollection.Count;
                }
            }

            pageSizes = null;
            
            return 0;
        }

        #region Exceptions

        /// <summary>
        /// Wraps IO, media and validation failures raised by this class, and the protected
        /// constructor supports serialization.
        /// </summary>
        public class CacheException : System.Exception
        {
            public CacheException()
            {

            }

            public CacheException(string message)
                : base(message)
            {

            }

            public CacheException(string message, System.Exception innerException)
                : base(message, innerException)
            {
            }

            protected CacheException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }

        #endregion

    }
}
