/*
 * Routes image requests by source prefix. Sources starting with "http" go through the remote image
 * loader and the file cache, and all others go to the wrapped IUserImagesProvider. For web images,
 * GetImageStreamFromWeb downloads into the cache, gets back a storage id, and copies the cached
 * bytes into memory. GetImageMetadataFromWeb reuses that stream to read the dimensions and returns
 * the storage id with them. Each web helper logs its failures and then rethrows them.
 */
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.VDP;
using IUserImagesProvider = Dalrivex.DesignAtoms.Services.IUserImagesProvider;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using NLog;

namespace Dalrivex.DesignEditor.Code
{
    public class UserImagesProvider
    {
        private const string WebImageKeyword = "http";
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IFileCache _fileCache;
        private readonly IRemoteImageLoader _remoteImageLoader;
        private readonly IUserImagesProvider _userImagesProvider;

        public UserImagesProvider(IFileCache fileCache, IRemoteImageLoader remoteImageLoader, IUserImagesProvider userImagesProvider)
        {
            _fileCache = fileCache;
            _remoteImageLoader = remoteImageLoader;
            _userImagesProvider = userImagesProvider;
        }

        /// <summary>
        /// The source must be non-null, because StartsWith is called on it before any null check in
        /// the helpers.
        /// </summary>
        public async Task<Stream> GetStream(string source, string userId)
        {
            if (!source.StartsWith(WebImageKeyword))
            {
                return await _userImagesProvider.GetStream(source, userId);
            }
            // Only the stream is returned; the storage id from the tuple is dropped here.
            return (await GetImageStreamFromWeb(source)).Item2;
        }

        public async Task<ImageMetaData> GetMetadata(string source, string userId)
        {
            if (source.StartsWith(WebImageKeyword))
            {
                return await GetImageMetadataFromWeb(source);
            }
            return await _userImagesProvider.GetMetadata(source, userId);
        }

        public async Task<bool> IsExists(string source, string userId)
        {
            if (source.StartsWith(WebImageKeyword))
            {
                return await IsWebImageExists(source);
            }
            return await _userImagesProvider.IsExists(source, userId);
        }

        private async Task<Tuple<string, Stream>> GetImageStreamFromWeb(string source)
        {
            _logger.TraceExt($"GetImageStreamFromWeb Start: source '{source}'", methodName: nameof(GetImageStreamFromWeb));
            try
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }
                // The loader returns the id under which the image was stored in the file cache;
                // new Uri throws for a malformed source, and that is logged and rethrown.
                var storageId = await _remoteImageLoader.DownloadImageToCacheAsync(new Uri(source));
                using (var stream = _fileCache.GetReadStream(storageId, true))
                {
                    // A null stream from the cache is reported as FileNotFoundException, so
                    // callers see the same error as for a missing local image.
                    if (stream == null)
                    {
                        throw new FileNotFoundException($"GetImageStreamFromWeb Not found: source '{source}'");
                    }
                    // Copying lets the cache stream close before returning; the caller must
                    // dispose the MemoryStream inside the tuple.
                    var ms = new MemoryStream();
                    await stream.CopyToAsync(ms);
                    ms.Position = 0;
                    _logger.TraceExt("GetImageStreamFromWeb Download: " +
                               $"source '{source}' storageId '{storageId}' size '{ms.Length}'",
                               methodName: nameof(GetImageStreamFromWeb));
                    return new Tuple<string, Stream>(storageId, ms);
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"GetImageStreamFromWeb Not found: source '{source}'", methodName: nameof(GetImageStreamFromWeb));
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetImageStreamFromWeb Fail: source '{source}'", methodName: nameof(GetImageStreamFromWeb));
                throw;
            }
        }

        /// <summary>
        /// Downloads the full image even when only metadata is needed. The result has no Name,
        /// unlike local metadata, and IsVector is true only for SVG and PDF.
        /// </summary>
        private async Task<ImageMetaData> GetImageMetadataFromWeb(string source)
        {
            _logger.TraceExt($"GetImageMetadataFromWeb Start: source '{source}'", methodName: nameof(GetImageMetadataFromWeb));
            try
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }
                var result = await GetImageStreamFromWeb(source);
                // Disposes the downloaded stream after the reader has read width, height and
                // format.
                using (var stream = result.Item2)
                using (var reader = ImageReader.Create(stream))
                {
                    return new ImageMetaData()
                    {
                        StorageId = result.Item1,
                        Size = new ImageMetaData.ImageSize(new Size(reader.Width, reader.Height)),
                        IsVector = (reader.FileFormat == FileFormat.Svg || reader.FileFormat == FileFormat.Pdf)
                    };
                }
            }
            catch (FileNotFoundException ex)
            {
                _logger.ErrorExt(ex, $"GetImageMetadataFromWeb Not found: source '{source}'", methodName: nameof(GetImageMetadataFromWeb));
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetImageMetadataFromWeb Fail: source '{source}'", methodName: nameof(GetImageMetadataFromWeb));
                throw;
            }
        }

        private async Task<bool> IsWebImageExists(string source)
        {
            _logger.TraceExt($"IsWebImageExists Start: source '{source}'", methodName: nameof(IsWebImageExists));
            try
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }
                // Asks the remote loader whether the URI exists; nothing is downloaded or cached
                // here.
                if (await _remoteImageLoader.IsExistsAsync(new Uri(source)).ConfigureAwait(false))
                {
                    _logger.TraceExt($"IsWebImageExists Found: source '{source}'", methodName: nameof(IsWebImageExists));
                    return true;
                }
                _logger.TraceExt($"IsWebImageExists Not found: source '{source}'", methodName: nameof(IsWebImageExists));
                return false;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"IsWebImageExists Fail: source '{source}'", methodName: nameof(IsWebImageExists));
                throw;
            }
        }
    }
}
