/*
 * Downloads remote images into a file cache and stores each image's response-header metadata
 * beside it as JSON, under ids derived from an MD5 of the URL string. Every HTTP request is
 * obtained from a TaskManager under a key made of the request kind and the URL.
 * RequestImageOperation runs the request and then calls OnRequestTaskComplete, which writes the
 * image, the metadata or both into the cache. DownloadImageToCacheAsync asks
 * ValidateCachedImageAsync first and performs a GET only when the cached copy is missing, expired
 * or no longer matches the server.
 */
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Services.RemoteImageLoader {
    public partial class RemoteImageLoader : IRemoteImageLoader {
        private readonly IFileCache _fileCache;
        private readonly HttpClient _httpClient;
        private readonly Newtonsoft.Json.JsonSerializer _serializer;
        private readonly ILogger _logger;
        /// <summary>
        /// Tasks are stored under GetTaskKey strings, so HEAD and GET requests for the same URL are
        /// kept apart.
        /// </summary>
        private readonly TaskManager<RequestImageResult> _taskManager;
        /// <summary>
        /// Passed to TaskRetryHelper for every request; the default is 0.
        /// </summary>
        private readonly int _retryCount;


        public RemoteImageLoader(IFileCache fileCache, HttpClient httpClient, int retryCount = 0) {
            _logger = LogManager.GetCurrentClassLogger();
            _retryCount = retryCount;
            _httpClient = httpClient;
            _fileCache = fileCache;
            _serializer = new Newtonsoft.Json.JsonSerializer();
            _taskManager = new TaskManager<RequestImageResult>();
        }

        /// <summary>
        /// The image is stored as "&lt;id&gt;.url.tmp" and the metadata as "&lt;id&gt;.meta". The
        /// "&lt;id&gt;.url" prefix from GetImageUrlCachePrefix also matches the image name, which
        /// is what lets UpdateImageInCache remove related files.
        /// </summary>
        public string GetImageUrlCacheName(Uri url) {
            return Md5Utils.ComputeStringId(url.ToString()) + ".url.tmp";
        }

        public async Task<bool> IsExistsAsync(string url) {
            return await IsExistsAsync(new Uri(url)).ConfigureAwait(false);
        }

        public async Task<bool> IsExistsAsync(Uri url) {
            try {
                // A HEAD request; a 404 gives IsSuccess false and any exception is turned into
                // false. Its completion callback may also refresh the cached metadata.
                var result = await this.GetImageRequestTask(url, true, (stream, metadata) => this.OnRequestTaskComplete(true, url, stream, metadata)).ConfigureAwait(false);
                return result.IsSuccess;
            }
            catch (Exception) {
                return false;
            }
        }

        public string GetImageUrlCachePrefix(Uri url) {
            return Md5Utils.ComputeStringId(url.ToString()) + ".url";
        }

        public string DownloadImageToCache(Uri uri) {
            // Synchronous wrapper that blocks the calling thread until the async download
            // finishes.
            return this.DownloadImageToCacheAsync(uri).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The same storage id is returned whether the cache was valid or a new download happened.
        /// A failed download throws instead of returning.
        /// </summary>
        public async Task<string> DownloadImageToCacheAsync(Uri uri) {
            var storageId = this.GetImageUrlCacheName(uri);
            if (await this.ValidateCachedImageAsync(uri, storageId).ConfigureAwait(false)) {
                return storageId;
            }

            await this.GetImageDownloadStateStreamAsync(uri).ConfigureAwait(false);
            return storageId;
        }

        public async Task<WebImageMetadata> GetImageMetadataAsync(Uri uri) {
            // The existence check is itself a HEAD request whose callback may already store fresh
            // metadata. The cache is read only after that check.
            var exists = await IsExistsAsync(uri).ConfigureAwait(false);
            if (!exists) {
                return null;
            }

            var metadata = this.GetWebImageMetadataFromCache(uri);
            if (metadata != null && metadata.IsUpToDate(DateTime.Now)) {
                return metadata;
            }

            // The cached metadata is missing or older than 60 seconds, so another HEAD request is
            // made, and a failure throws.
            return await this.RequestWebImageMetadata(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// The checks run from cheapest to most expensive; only the last one touches the network.
        /// </summary>
        public virtual async Task<bool> ValidateCachedImageAsync(Uri uri, string storageId) {
            var logMsg = $"ValidateCachedImage uri {uri} storageId {storageId}";

            if (!_fileCache.FileExists(storageId)) {
                _logger.TraceExt(logMsg + " - false - file not found in FileCache");
                return false;
            }

            var cachedMetadata = this.GetWebImageMetadataFromCache(uri);
            if (cachedMetadata == null) {
                _logger.TraceExt(logMsg + " - false - metadata not found in FileCache");
                return false;
            }

            // If Expires is null, the lifted comparison is false, so metadata without an Expires
            // header passes this check.
            if (cachedMetadata.Expires <= DateTime.Now) {
                _logger.TraceExt(logMsg + " - false - cached metadata expired");
                return false;
            }

            // A Date within 60 seconds of now is trusted without contacting the server.
            if (cachedMetadata.IsUpToDate(DateTime.Now)) {
                _logger.TraceExt(logMsg + " - true - metadata is up to date");
                return true;
            }

            // A failed HEAD throws CanNotDownloadImage from RequestWebImageMetadata; it is not
            // caught here.
            var actualMetadata = await this.RequestWebImageMetadata(uri).ConfigureAwait(false);
            if (actualMetadata == null) {
                _logger.TraceExt(logMsg + " - false - request to web image metadata returned null");
                return false;
            }
            // Equality compares URL, ETag, LastModified and Length, and ignores Date and Expires.
            var result = cachedMetadata.Equals(actualMetadata);
            _logger.TraceExt($"{logMsg} - {result} - compare result");
            return result;
        }

        public Task DownloadImagesToCacheAsync(IEnumerable<string> urls) {
            if (urls == null) {
                return Task.CompletedTask;
            }

            // Distinct removes only exact duplicate strings, and ToList starts every download at
            // once. An invalid URL makes new Uri throw synchronously during ToList, after earlier
            // downloads have already started.
            var taskList = urls.Distinct().Select(url => DownloadImageToCacheAsync(new Uri(url))).Cast<Task>().ToList();
            return Task.WhenAll(taskList);
        }

        private string GetImageMetadataCacheId(Uri uri) {
            return Md5Utils.ComputeStringId(uri.ToString()) + ".meta";
        }

        private async Task<RequestImageResult> GetImageRequestTask(Uri uri, bool isHeadRequest, Action<Stream, WebImageMetadata> onRequestCompleteAction) {
            return await this.GetOrCreateImageRequestTask(uri, isHeadRequest, onRequestCompleteAction).ConfigureAwait(false);
        }

        private Task<RequestImageResult> GetOrCreateImageRequestTask(Uri uri, bool isHeadRequest, Action<Stream, WebImageMetadata> onRequestCompleteAction) {
            return this._taskManager.GetOrAddTask(this.GetTaskKey(uri, isHeadRequest), () => this.CreateImageRequestTask(uri, isHeadRequest, onRequestCompleteAction));
        }

        private string GetTaskKey(Uri uri, bool isHeadRequest) {
            return $"{isHeadRequest}$$${uri}";
        }

        private Task<RequestImageResult> CreateImageRequestTask(Uri uri, bool isHeadRequest, Action<Stream, WebImageMetadata> onRequestCompleteAction) {
            return RequestImageOperation.RunAsync(this._httpClient, uri, isHeadRequest, onRequestCompleteAction, _retryCount);
        }

        private async Task<RequestImageResult> GetImageDownloadStateStreamAsync(Uri uri) {
            // The GET callback stores both the body and the metadata. A result with IsSuccess
            // false is turned into a CanNotDownloadImage exception.
            var result = await this.GetImageRequestTask(uri, false, (stream, metadata) => this.OnRequestTaskComplete(false, uri, stream, metadata)).ConfigureAwait(false);
            if (!result.IsSuccess) {
                throw ExceptionFactory.CanNotDownloadImage(uri.ToString(), result.Exception);
            }

            return result;
        }

        /// <summary>
        /// After a GET, the image is replaced and the metadata is always written. After a HEAD, the
        /// metadata is written unless an image is cached and its stored metadata differs. This
        /// keeps a cached image paired with its own metadata until a comparison fails and a GET
        /// replaces both.
        /// </summary>
        private void OnRequestTaskComplete(bool isHeadRequest, Uri uri, Stream stream, WebImageMetadata metadata) {
            if (!isHeadRequest) {
                this.UpdateImageInCache(stream, uri);
            } else if (this._fileCache.FileExists(this.GetImageUrlCacheName(uri))
                && !object.Equals(this.GetWebImageMetadataFromCache(uri), metadata)) {
                return;
            }

            this.UpdateImageMetadataInCache(metadata, uri);
        }

        private async Task<WebImageMetadata> RequestWebImageMetadata(Uri uri) {
            var result = await this.GetImageRequestTask(uri, true, (stream, metadata) => this.OnRequestTaskComplete(true, uri, stream, metadata)).ConfigureAwait(false);
            if (!result.IsSuccess) {
                throw ExceptionFactory.CanNotDownloadImage(uri.ToString(), result.Exception);
            }
            return result.ImageMetadata;
        }

        private void UpdateImageInCache(Stream stream, Uri uri) {
            string storageId = this.GetImageUrlCacheName(uri);
            // When an older image exists, it and every file under the "<id>.url" prefix are
            // removed before the new stream is added.
            if (this._fileCache.FileExists(storageId)) {
                this._fileCache.RemoveFile(storageId);
                this._fileCache.RemoveFilesWithPrefix(this.GetImageUrlCachePrefix(uri));
            }
            this._fileCache.AddFileWithId(storageId, stream, true);
        }

        private void UpdateImageMetadataInCache(WebImageMetadata imageMetadata, Uri uri) {
            var fileName = GetImageUrlCacheName(uri);
            var metadataFileName = GetImageMetadataCacheId(uri);
            // The metadata is serialized before the old file is removed.
            using var metadataStream = this.GetStreamFromMetadata(imageMetadata);
            if (this._fileCache.FileExists(metadataFileName)) {
                this._fileCache.RemoveFile(metadataFileName);
            }

            this._logger.TraceExt($"Add image metadata to FileCache url: {uri} storageId: {fileName}");
            this._fileCache.AddFileWithId(metadataFileName, metadataStream, false);
        }

        private WebImageMetadata GetWebImageMetadataFromCache(Uri uri) {
            string storageId = this.GetImageMetadataCacheId(uri);
            if (!this._fileCache.FileExists(storageId)) {
                return null;
            }

            using var metadataStream = this._fileCache.GetReadStream(storageId, false);
            return this.GetMetadataFromStream(metadataStream);
        }

        private Stream GetStreamFromMetadata(WebImageMetadata metadata) {
            var stream = new MemoryStream();
            // UTF-8 is written without a BOM, and leaveOpen keeps the MemoryStream usable after
            // the writer is disposed and flushed. Position is then reset so AddFileWithId reads
            // from the start.
            using (var streamWriter = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 1024, true)) {
                this._serializer.Serialize(streamWriter, metadata);
            }

            stream.Position = 0;
            return stream;
        }

        private WebImageMetadata GetMetadataFromStream(Stream stream) {
            // Disposing the reader also closes the cache stream.
            using var streamReader = new StreamReader(stream);
            using var jtr = new JsonTextReader(streamReader);
            return this._serializer.Deserialize<WebImageMetadata>(jtr);
        }
    }
}
