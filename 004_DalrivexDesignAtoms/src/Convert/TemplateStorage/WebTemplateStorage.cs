/*
 * Serves template images whose names are http or https URLs, using a remote loader and a local
 * file cache. GetStream and GetMetadata first make sure the image is cached, downloading it when
 * the cached copy fails validation, and then read from the cache. IsExists asks the remote side
 * directly and never touches the cache. Each async loader call is blocked on until it finishes,
 * and the image type argument is ignored.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using NLog;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public class WebTemplateStorage : ITemplateStorage
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        
        private readonly IRemoteImageLoader _remoteImageLoader;
        private readonly IFileCache _fileCache;

        public WebTemplateStorage(IRemoteImageLoader remoteImageLoader, IFileCache fileCache)
        {
            _remoteImageLoader = remoteImageLoader;
            _fileCache = fileCache;
        }

        public Stream GetStream(TemplateImageType type, string name)
        {
            // The stream comes from the cache entry that CheckAndDownload has just confirmed or
            // filled.
            var storageName = this.CheckAndDownload(name);
            return _fileCache.GetReadStream(storageName, false);
        }

        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            var storageName = this.CheckAndDownload(name);
            var info = _fileCache.GetInfo(storageName);
            // Name is the URL as passed in, while length and date come from the cached file's
            // info.
            return new TemplateImageMetadata(name, info.Length, info.Date);
        }

        public bool IsExists(TemplateImageType type, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (!name.StartsWith("http://") &&
                !name.StartsWith("https://"))
            {
                return false;
            }
            var uri = new Uri(name);
            return _remoteImageLoader.IsExistsAsync(uri).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private string CheckAndDownload(string url)
        {
            // Unlike IsExists, this path has no scheme check, so a relative or malformed name
            // makes the Uri constructor throw.
            var uri = new Uri(url);
            var storageName = _remoteImageLoader.GetImageUrlCacheName(uri);
            if (_remoteImageLoader.ValidateCachedImageAsync(uri, storageName).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                return storageName;
            }
            // The download's returned name replaces the computed cache name, so later reads use
            // whatever name the loader stored under.
            storageName = _remoteImageLoader.DownloadImageToCache(uri);
            return storageName;
        }

        private WebImageMetadata GetImageMetadata(string url)
        {
            var uri = new Uri(url);
            var task = _remoteImageLoader.GetImageMetadataAsync(uri);
            var metadata = task.ConfigureAwait(false).GetAwaiter().GetResult();
            return metadata;
        }
    }
}
