/*
 * Fronts tenant-scoped asset APIs for fonts, public and private images, and public and private
 * designs, adding retries, logging and caching on top of the injected clients. Most public methods
 * build a factory that starts a fresh client call and pass it to WithRetry, which hands the
 * configured retry count and a status-code check to TaskRetryHelper. Lookups by name split the
 * name into a normalized folder and a file name, search that folder, then keep the single exact
 * match. Public images are cached in two places: metadata in the process-wide MemoryCache.Default
 * for five minutes, and file bytes in the injected file cache. Image listings and lookups fill in
 * missing format metadata by calling the client's update operation before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;

using LoggerExtensionMethods = Dalrivex.DesignAtoms.ExtensionMethods.LoggerExtensionMethods;
using NLog;
using System.Runtime.Caching;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
    /// <summary>
    /// The only fields are readonly dependencies and the tenant id fixed at construction; that id
    /// is the first argument of every client call, and per-call state such as upload copies lives
    /// in StreamHolder.
    /// </summary>
    public class AssetStorageService : IAssetStorageService
    {
        /// <summary>
        /// Static, so one logger is shared by all instances and by the static cache helpers below.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Tenant scope for every request made through this instance; it cannot change after
        /// construction.
        /// </summary>
        private readonly int _tenantId;
        /// <summary>
        /// Stores downloaded public image bytes under ids built by GetEntityFileCacheId.
        /// </summary>
        private readonly IFileCache _fileCache;
        /// <summary>
        /// Supplies RetryCount, read by WithRetry for every retried call and by
        /// PrepareSeekableStream to decide whether uploads must be buffered.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IPublicFontsApiClient _fontsClient;
        private readonly IPublicImagesApiClient _imagesClient;
        private readonly IPublicDesignsApiClient _designsClient;
        private readonly IPrivateImagesApiClient _privateImagesClient;
        private readonly IPrivateDesignsApiClient _privateDesignsClient;

        /// <summary>
        /// Dependencies are stored exactly as given, with no checks, so a null client fails only
        /// when a method first uses it.
        /// </summary>
        public AssetStorageService(
            IFileCache fileCache,
            IConfiguration configuration,
            IPublicFontsApiClient fontsClient,
            IPublicImagesApiClient imagesClient,
            IPublicDesignsApiClient designsClient,
            IPrivateImagesApiClient privateImagesClient, 
            IPrivateDesignsApiClient privateDesignsClient,int tenantId)
        {
            _tenantId = tenantId;
            _fileCache = fileCache;
            _configuration = configuration;
            _fontsClient = fontsClient;
            _imagesClient = imagesClient;
            _designsClient = designsClient;
            _privateImagesClient = privateImagesClient;
            _privateDesignsClient = privateDesignsClient;
            _logger.TraceExt($"AssetStorageService. Created: tenantId '{tenantId}'");
        }

        // Fonts
        private Func<Task<FontDto>> GetFontByIdAsyncTaskFactory(string id)
        {
            // Returns a factory rather than a task so that each retry attempt starts a new
            // GetAsync call; a task that has already faulted cannot be run again.
            return () => Task.Run(() => _fontsClient.GetAsync(_tenantId, id));
        }

        public async Task<FontDto> GetFontById(string id)
        {
            var logMsg = $"GetFontById(id: {id})";
            try
            {
                _logger.TraceExt($"{logMsg} started");

                // The font client's own status-code extraction is handed through WithRetry to
                // CheckException, which decides whether a failure is retried.
                var result = await WithRetry(GetFontByIdAsyncTaskFactory(id), _fontsClient.GetExceptionStatusCode).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg} exception: {ex.Message}");
                // Rethrows with the original stack trace after logging; the finally block still
                // writes the done trace on both the success and failure paths.
                throw;
            }
            finally
            {
                _logger.TraceExt($"{logMsg} done");
            }

		}
        private Func<Task<Stream>> GetFontFileAsyncTaskFactory(string id)
        {
            // The inner async lambda awaits the file call so Task.Run yields a Task of Stream, and
            // the client's stream is passed back to the caller unchanged.
            return () => Task.Run(async () => await _fontsClient.GetFileAsync(_tenantId, id).ConfigureAwait(false));
        }

        public async Task<Stream> DownloadFont(string id)
        {
            try
            {
                _logger.TraceExt($"DownloadFont(id: {id}) started");

                var result = await WithRetry(GetFontFileAsyncTaskFactory(id), _fontsClient.GetExceptionStatusCode).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadFont(id: {id}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"DownloadFont(id: {id}) done");
            }
        }

        private Func<Task<PagedOfFontDto>> GetFontsAsyncTaskFactory(string path, bool includeSubfolders)
        {
            // Forwards includeSubfolders to the client; unlike the image and design listings, no
            // paging or search arguments are sent.
            return () => Task.Run(() => _fontsClient.GetAllAsync(_tenantId, path, includeSubfolders));
        }

        public async Task<PagedOfFontDto> GetFonts(string path, bool includeSubfolders)
        {
            try
            {
                _logger.TraceExt($"GetFonts(path: {path}, includeSubfolders: {includeSubfolders}) started");

                var result = await WithRetry(GetFontsAsyncTaskFactory(path,includeSubfolders), _fontsClient.GetExceptionStatusCode).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetFonts(path: {path}, includeSubfolders: {includeSubfolders}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"GetFonts(path: {path}, includeSubfolders: {includeSubfolders}) done");
            }
        }

        // Images
        public async Task<PagedOfImageDto> GetPrivateImages(string userId, string path, int? skip, int? take, string search = null)
        {
	        // Built once before the try so the same context text appears in the start, found,
	        // not-found and failure messages.
	        var msgInfo = $"path '{path}' search '{search}' userId '{userId}' tenantId '{_tenantId}'";
	        try
	        {
				_logger.TraceExt($"GetPrivateImages. Start: {msgInfo}");

				var images = await WithRetry(GetPrivateImagesAsyncTaskFactory(userId, path, skip, take, search), _privateDesignsClient.GetExceptionStatusCode).ConfigureAwait(false);
				// The null-conditional turns a null page into a false comparison, so a null result
				// takes the not-found branch and is returned as null; a Total of 0 takes the same
				// branch.
				if (images?.Total > 0)
				{
					// Items are handled one after another, and each one missing a format costs an
					// extra awaited update call, so a page of 20 unformatted images makes 20
					// sequential requests.
					foreach (var image in images.Items)
					{
						// Null items are skipped, and only items whose metadata or format is null
						// are refreshed.
						if (image != null && image.Metadata?.Format == null)
						{
							// Only the Metadata of the update response is copied back, so the
							// other fields of the listed item keep the listing's values.
							image.Metadata = (await UpdatePrivateImageMetadataDm(userId, image).ConfigureAwait(false)).Metadata;
						}
					}

					_logger.TraceExt($"GetPrivateImages. Found {images.Total} images: {msgInfo}");

				}
				else {
					_logger.TraceExt($"GetPrivateImages. Not found: '{msgInfo}'");
				}

				return images;
			}
	        catch (Exception ex)
	        {
		        _logger.ErrorExt(ex, $"GetPrivateImages. Fail: '{msgInfo}'");
		        throw;
	        }
        }

        private Func<Task<PagedOfImageDto>> GetPrivateImagesAsyncTaskFactory(string userId, string path, int? skip, int? take, string search = null)
        {
            // Arguments go to the client as includeSubfolders false, then take before skip, which
            // follows the client's parameter order rather than this method's skip, take order.
            return () => Task.Run(() => _privateImagesClient.GetAllAsync(_tenantId, userId, path, false, take, skip, search));
        }

        public async Task<ImageDto> GetPrivateImage(string userId, string id)
        {
            try
            {
                _logger.TraceExt($"GetPrivateImage Start: id '{id}' userId '{userId}'");

                var imageDto = await WithRetry(GetPrivateImageAsyncTaskFactory(userId, id), _privateImagesClient.GetExceptionStatusCode).ConfigureAwait(false);

                if (imageDto != null)
                {
                    // Same format backfill as the listing, applied to a single image.
                    if (imageDto.Metadata?.Format == null)
                    {
                        imageDto.Metadata = (await UpdatePrivateImageMetadataDm(userId, imageDto).ConfigureAwait(false)).Metadata;
                    }
                }

                var resultText = imageDto == null
	                ? $"GetPrivateImage Not found: id '{id}' userId '{userId}'"
	                : $"GetPrivateImage Found: id '{id}' userId '{userId}' " + $"lastModified '{imageDto.LastModified:dd/MM/yyyy hh:mm:ss}'";
				_logger.TraceExt(resultText);
                return imageDto;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetPrivateImage Fail: id '{id}' userId '{userId}'");
                throw;
            }
        }

        private Func<Task<ImageDto>> GetPrivateImageAsyncTaskFactory(string userId, string id)
        {
            return () => Task.Run(() => _privateImagesClient.GetAsync(_tenantId, userId, id));
        }

        public async Task<ImageDto> GetPrivateImageByName(string userId, string name)
        {
            try
            {
	            _logger.TraceExt($"GetPrivateImageByName Start: name '{name}' userId '{userId}'");

                // For the name "logos/brand/mark.png" the folder becomes "logos/brand" and the
                // search term "mark.png"; a bare "mark.png" is searched in "/".
                var filePath = GetFilePath(name);
                var search = Path.GetFileName(name);
                // Goes through GetPrivateImages, so matches missing a format are refreshed before
                // the name filter; no skip or take values are sent.
                var searchResult = await GetPrivateImages(userId, filePath, null, null, search).ConfigureAwait(false);
                // The server search result is filtered again on the exact name; SingleOrDefault
                // throws if two items share that name, and the exception is logged and rethrown
                // below.
                var imageMetadata = searchResult?.Items?.SingleOrDefault(x => x.Name == search);

				var res = imageMetadata == null 
					? $"GetPrivateImageByName Not found: name '{name}' userId '{userId}'" 
					: $"GetPrivateImageByName Found: id '{imageMetadata.Id}' name '{name}' userId '{userId}' " +
						$"lastModified '{imageMetadata.LastModified:dd/MM/yyyy hh:mm:ss}'";
				_logger.TraceExt(res);

				return imageMetadata;
			}
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetPrivateImageByName Fail: name '{name}' userId '{userId}'");
                throw;
            }
        }

        public async Task<Stream> DownloadPrivateImage(string userId, string id)
        {
            try
            {
                _logger.TraceExt($"DownloadPrivateImage Start: id '{id}' userId '{userId}'");

                var result = await WithRetry(
	                DownloadPrivateImageAsyncTaskFactory(userId, id), 
	                _privateImagesClient.GetExceptionStatusCode).ConfigureAwait(false);
				// A null stream from the client is logged as not found and returned as null rather
				// than raised as an error.
				var text = result == null 
					? $"DownloadPrivateImage Not found: id '{id}' userId '{userId}'" 
					: $"DownloadPrivateImage Found: id '{id}' userId '{userId}'";
                _logger.TraceExt(text);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadPrivateImage Fail: id '{id}' userId '{userId}'");
                throw;
            }
        }

        private Func<Task<Stream>> DownloadPrivateImageAsyncTaskFactory(string userId, string id)
        {
            return () => Task.Run(async () => await _privateImagesClient.GetFileAsync(_tenantId, userId, id).ConfigureAwait(false));
        }

        public async Task<Stream> DownloadPrivateImageByName(string userId, string name)
        {
            try
            {
                _logger.TraceExt($"DownloadPrivateImageByName Start: name '{name}' userId '{userId}'");
                
                // Resolves the name to an id first and then downloads by id, so a successful call
                // costs at least two client round trips; a missing name returns null with no
                // download attempt.
                var imageMetadata = await GetPrivateImageByName(userId, name).ConfigureAwait(false);
                if (imageMetadata == null)
                {
                    _logger.TraceExt($"DownloadPrivateImageByName Not found: name '{name}' userId '{userId}'");
                    return null;
                }
                var result = await DownloadPrivateImage(userId, imageMetadata.Id).ConfigureAwait(false);

                _logger.TraceExt(result == null
	                ? $"DownloadPrivateImageByName Not found: name '{name}' userId '{userId}'"
	                : $"DownloadPrivateImageByName Found: name '{name}' userId '{userId}'");

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadPrivateImageByName Fail: name '{name}' userId '{userId}'");
                throw;
            }
        }

        private Func<Task<string>> DownloadImageAsyncTaskFactory(string id, string fileCacheId)
        {
            // The download and the cache write run as one retryable unit, so a failed attempt
            // repeats both; the task result is only the cache id, and the caller reads the bytes
            // back from the cache.
            return () => Task.Run(async () =>
            {
                var stream = await DownloadImageDm(id).ConfigureAwait(false);
                _fileCache.AddFileWithId(fileCacheId, stream);
                return fileCacheId;
            });
        }

        public async Task<Stream> DownloadImage(string id)
        {
            // For id "abc" this gives "abc.image.dm".
            var fileCacheId = GetEntityFileCacheId(id, "image");
            // Only a miss starts a download; a hit skips the API entirely, and no age or expiry
            // check is made here.
            if (!_fileCache.FileExists(fileCacheId))
            {
                await WithRetry(DownloadImageAsyncTaskFactory(id, fileCacheId), _imagesClient.GetExceptionStatusCode).ConfigureAwait(false);
            }
            else
            {
                _logger.TraceExt($"DownloadImage {id} found in cache ");
            }
            // Both branches return a new read stream from the file cache, so the bytes returned
            // are always the ones stored there.
            return _fileCache.GetReadStream(fileCacheId);
        }

        /// <summary>
        /// This overload calls DownloadImageDm directly, without WithRetry, so a failed API call
        /// fails the whole call at once.
        /// </summary>
        public async Task DownloadImage(string id, Stream outputStream)
        {
            var fileCacheId = GetEntityFileCacheId(id, "image");
            if (!_fileCache.FileExists(fileCacheId))
            {
                // Buffers the whole file in memory so that the cache and the output are written
                // from the same bytes.
                var ms = new MemoryStream();
                await DownloadImageDm(id, ms).ConfigureAwait(false);
                // Rewound before caching because copying the download into the buffer leaves the
                // position at its end.
                ms.Seek(0, SeekOrigin.Begin);
                _fileCache.AddFileWithId(fileCacheId, ms);
                // Rewound again so the copy to outputStream starts at the first byte, wherever the
                // cache write left the position.
                ms.Seek(0, SeekOrigin.Begin);
                await ms.CopyToAsync(outputStream).ConfigureAwait(false);
            }
            else
            {
                // The cache stream is disposed once the copy finishes; outputStream stays open for
                // the caller.
                using (var fcStream = _fileCache.GetReadStream(fileCacheId))
                {
                    _logger.TraceExt($"DownloadImage {id} found in cache ");
                    await fcStream.CopyToAsync(outputStream).ConfigureAwait(false);
                }
            }
        }

        public async Task<Stream> DownloadImageByName(string name)
        {
            try
            {
                _logger.TraceExt($"DownloadImageByName Start: name '{name}'");

                var filePath = GetFilePath(name);
                var search = Path.GetFileName(name);
                // Searches public images through the retry wrapper directly rather than through
                // GetImages, so this path does no metadata backfill and adds nothing to the memory
                // cache.
                var searchResult = await WithRetry(GetImagesAsyncTaskFactory(filePath, null, null, search), _imagesClient.GetExceptionStatusCode).ConfigureAwait(false);
                var imageMetadata = searchResult?.Items?.SingleOrDefault(x => x.Name == search);
                if (imageMetadata == null)
                {
                    _logger.TraceExt($"DownloadImageByName Not found: name '{name}'");
                    return null;
                }
                // DownloadImage goes through the file cache, so repeating a download by the same
                // name still costs the search call but not the file transfer.
                var result = await DownloadImage(imageMetadata.Id).ConfigureAwait(false);

                _logger.TraceExt(result == null ?
	                $"DownloadImageByName Not found: name '{name}'"
                    : $"DownloadImageByName Found: name '{name}'");

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadImageByName Fail: name '{name}'");
                throw;
            }
        }

        private Func<Task<PagedOfImageDto>> GetImagesAsyncTaskFactory(string path, int? skip, int? take, string search = null)
        {
            // take is passed before skip, matching the client's parameter order.
            return () => Task.Run(() => _imagesClient.GetAllAsync(_tenantId, path, false, take, skip, search));
        }

        public async Task<PagedOfImageDto> GetImages(string path, int? skip, int? take, string search = null)
        {
            try
            {
                _logger.TraceExt($"GetImages(path: {path}) started");

                var result = await WithRetry(GetImagesAsyncTaskFactory(path, skip, take, search), _imagesClient.GetExceptionStatusCode).ConfigureAwait(false);
                if (result?.Total > 0)
                {
                    foreach (var resultItem in result.Items)
                    {
                        if (resultItem.Metadata?.Format == null)
                        {
                            resultItem.Metadata = (await UpdateImageMetadataDm(resultItem).ConfigureAwait(false)).Metadata;
                        }
                        // Each returned item is put in the memory cache under its id, where
                        // GetImage looks first; MemoryCache.Add does not replace an existing key,
                        // so an entry that is already present stays until it expires.
                        AddImageToCache(resultItem.Id, resultItem);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetImages(path: {path}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"GetImages(path: {path}) done");
            }
        }

        public async Task<FolderContentOfImageDto> GetImagesFolderAsync(string path)
        {
            try
            {
                _logger.TraceExt($"GetFolderAsync(path: {path}) started");

                // Null or empty becomes "/" and backslashes become slashes; the catch and finally
                // messages then show the normalized path.
                path = NormalizePath(path);

                // Called directly on the client, without the retry wrapper.
                var result = await _imagesClient.GetFolderAsync(_tenantId, path).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetFolderAsync(path: {path}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"GetFolderAsync(path: {path}) done");
            }
        }

        public async Task<ImageDto> GetImage(string id)
        {
            // For id "abc" the key is "dm.getimage.abc".
            var cacheKey = GetImageCacheId(id);
            // Get returns null both for a key never stored and for one past its five-minute
            // expiry, and either case falls through to the API.
            var cachedImage = (ImageDto)System.Runtime.Caching.MemoryCache.Default.Get(cacheKey);
            if (cachedImage != null)
            {
                _logger.TraceExt($"found image in cache {cacheKey}");
                return cachedImage;
            }
            else
            {
                _logger.TraceExt($"_designManagerService.getImage(id: {id})");
                // A miss fetches from the API without retry and does not add the result to the
                // cache; entries come only from GetImages and UpdateImageMetadata.
                var image = await GetImageFromDm(id).ConfigureAwait(false);
                
                return image;
            }
        }

        public async Task<ImageDto> GetImageByName(string name)
        {
            try
            {
                _logger.TraceExt($"GetImageByName Start: name '{name}'");

                var filePath = GetFilePath(name);
                var search = Path.GetFileName(name);
                var result = await WithRetry(GetImagesAsyncTaskFactory(filePath, null, null, search), _imagesClient.GetExceptionStatusCode).ConfigureAwait(false);

                // Exact-name filter over the search results; more than one item with that name
                // makes SingleOrDefault throw.
                var imageMetadata = result?.Items?.SingleOrDefault(x => x.Name == search);
                if (imageMetadata != null)
                {
                    if (imageMetadata.Metadata?.Format == null)
                    {
                        imageMetadata.Metadata = (await UpdateImageMetadataDm(imageMetadata).ConfigureAwait(false)).Metadata;
                    }
                }

                _logger.TraceExt(imageMetadata == null
	                ? $"GetImageByName Not found: name '{name}'" 
                    : $"GetImageByName Found: id '{imageMetadata.Id}' name '{name}'");

                return imageMetadata;
            }
            catch (Exception ex) when (_imagesClient.GetExceptionStatusCode(ex) == (int)HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// Removes first because MemoryCache.Add will not overwrite an existing key; the add then
        /// stores the update response with a new five-minute expiry, and if the update throws the
        /// entry stays removed.
        /// </summary>
        public async Task<ImageDto> UpdateImageMetadata(ImageDto image)
        {
            RemoveImageFromCache(image.Id);
            var result = await UpdateImageMetadataDm(image).ConfigureAwait(false);
            AddImageToCache(image.Id, result);
            return result;
        }

        private async Task<Stream> DownloadImageDm(string id)
        {
            try
            {
                _logger.TraceExt($"DownloadImage(id: {id}) started");

                var result = await _imagesClient.GetFileAsync(_tenantId, id).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadImage(id: {id}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"DownloadImage(id: {id}) done");
            }
        }

        private async Task DownloadImageDm(string id, Stream outputStream)
        {
            try
            {
                _logger.TraceExt($"DownloadImage(id: {id}) started");

                var result = await _imagesClient.GetFileAsync(_tenantId, id).ConfigureAwait(false);

                // The client stream is copied in full into the caller's output stream.
                await result.CopyToAsync(outputStream).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"DownloadImage(id: {id}) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"DownloadImage(id: {id}) done");
            }
        }

        /// <summary>
        /// Fetches one image and fills in missing format metadata the same way the listing paths
        /// do; GetImage is its only caller.
        /// </summary>
        private async Task<ImageDto> GetImageFromDm(string id)
        {
            var errMsg = $"GetImageFromDm. Fail: id '{id}'.";

            try
            {
                _logger.TraceExt($"GetImage(id: {id}) started");

                var image = await _imagesClient.GetAsync(_tenantId, id).ConfigureAwait(false);

                if (image != null)
                {
                    if (image.Metadata?.Format == null)
                    {
                        image.Metadata = (await UpdateImageMetadataDm(image).ConfigureAwait(false)).Metadata;
                    }
                }

                return image;
            }
            catch (Exception ex)
            { _logger.ErrorExt(ex, $"{errMsg} Exception: {ex.Message}"); 
		        throw;
	        }
            finally
            {
                _logger.TraceExt($"GetImage(id: {id}) done");
            }
        }

        /// <summary>
        /// Sends only the id and name to the update endpoint; callers take the refreshed metadata
        /// from the response, not from the input.
        /// </summary>
        private async Task<ImageDto> UpdateImageMetadataDm(ImageDto image)
        {
            try
            {
                _logger.TraceExt($"UpdateImageMetadataDm(id: {image.Id}, imageDto) started");

                var result = await _imagesClient.UpdateAsync(_tenantId,image.Id, image.Name).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"UpdateImageMetadataDm(id: {image.Id}, imageDto) exception");
                throw;
            }
            finally
            {
                _logger.TraceExt($"UpdateImageMetadataDm(id: {image.Id}, imageDto) done");
            }
        }

        /// <summary>
        /// Private counterpart of UpdateImageMetadataDm, scoped by the user id as well as the
        /// tenant.
        /// </summary>
        private async Task<ImageDto> UpdatePrivateImageMetadataDm(string userId, ImageDto image)
        {
	        var msgInfo = $"id '{image.Id}' userId '{userId}' tenantId '{_tenantId}'";
            try
            {
	            _logger.TraceExt($"UpdatePrivateImageMetadataDm. Start: {msgInfo}");

				var result = await _privateImagesClient.UpdateAsync(_tenantId, userId, image.Id, image.Name).ConfigureAwait(false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"UpdatePrivateImageMetadataDm. Fail: {msgInfo}");

                throw;
            }
            finally
            {
	            _logger.TraceExt($"UpdatePrivateImageMetadataDm. Done: {msgInfo}");
            }
        }

        private static void RemoveImageFromCache(string id)
        {
            System.Runtime.Caching.MemoryCache.Default.Remove(GetImageCacheId(id));
        }

        /// <summary>
        /// Static because it touches only the process-wide MemoryCache.Default, so entries are
        /// shared by all instances of this class.
        /// </summary>
        private static void AddImageToCache(string id, ImageDto image)
        {
            var cacheKey = GetImageCacheId(id);
            _logger.TraceExt($"get image from dm. add to cache {cacheKey}");
            // Absolute expiry five minutes after the add; when the key already exists, Add returns
            // false and the older entry is kept.
            System.Runtime.Caching.MemoryCache.Default.Add(cacheKey, image, DateTimeOffset.Now.AddMinutes(5));
        }

        private static string GetImageCacheId(string id)
        {
            return $"dm.getimage.{id}";
        }

        private static string GetEntityFileCacheId(string fileId, string entityType)
        {
            // For file id "abc" and type "image" this gives "abc.image.dm".
            return $"{fileId}.{entityType}.dm";
        }
        // Designs
        private Func<Task<DesignDto>> GetDesignAsyncTaskFactory(string id)
        {
            return () => Task.Run(() => _designsClient.GetAsync(_tenantId, id));
        }

        public async Task<DesignDto> GetPublicDesign(string id)
        {
            var logMsg = $"GetPublicDesign id '{id}'";
            try
            {
                // This path writes no start or done trace; only failures are logged.
                var result =
                    await WithRetry(GetDesignAsyncTaskFactory(id), _designsClient.GetExceptionStatusCode)
                        .ConfigureAwait(false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg}. Exception: " + ex.Message);
                throw;
            }
        }

        public async Task<DesignDto> GetPublicDesignByName(string name)
        {
            var logInfo = $" tenantId '{_tenantId}' name '{name}'";
            try
            {
                _logger.TraceExt($"GetPublicDesignByName. Start: {logInfo}");

                var filePath = GetFilePath(name);
                var search = Path.GetFileName(name);

                // The named search argument leaves skip and take null.
                var res = await WithRetry(GetDesignsAsyncTaskFactory(filePath, search: search),
                    _designsClient.GetExceptionStatusCode)
                    .ConfigureAwait(false);

                var designDto = res?.Items?.SingleOrDefault(x => x.Name == search);

                _logger.TraceExt(designDto == null
                    ? $"GetPublicDesignByName. Not found: '{logInfo}'"
                    : $"GetPublicDesignByName. Found: id '{designDto.Id}' {logInfo}");

                return designDto;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetPublicDesignByName. Fail: {logInfo}");
                throw;
            }
        }

        private Func<Task<PagedOfDesignDto>> GetDesignsAsyncTaskFactory(string path, int? skip = null,
            int? take = null, string search = null)
        {
            return () => Task.Run(() => _designsClient.GetAllAsync(_tenantId, path, false, take, skip, search));
        }

        private Func<Task<ICollection<DesignDto>>> GetDesignsFolderAsyncTaskFactory(string folderPath)
        {
            return () => Task.Run(async () =>
            {
                var result = await _designsClient.GetFolderAsync(_tenantId, folderPath).ConfigureAwait(false);

                return result?.Entities;
            });
        }

        /// <summary>
        /// Only the Items of the page are returned, so paging totals are not passed on to the
        /// caller.
        /// </summary>
        public async Task<ICollection<DesignDto>> GetPublicDesigns(string path, int? take = null, int? skip = null, string search = null)
        {
            var res = await WithRetry(GetDesignsAsyncTaskFactory(path, skip, take, search),
                _privateDesignsClient.GetExceptionStatusCode).ConfigureAwait(false);
            return res.Items;
        }

        private Func<Task<Stream>> GetDesignsFileAsyncTaskFactory(string id)
        {
            return () => Task.Run(async () =>
                await _designsClient.GetFileAsync(_tenantId, id).ConfigureAwait(false));
        }

        public async Task<Stream> DownloadPublicDesign(string id)
        {
            var result = await WithRetry(GetDesignsFileAsyncTaskFactory(id), _designsClient.GetExceptionStatusCode)
                .ConfigureAwait(false);
            return result;
        }

        // Private designs
        private Func<Task<DesignDto>> GetPrivateDesignAsyncTaskFactory(string userId, string id)
        {
            return () => Task.Run(() => _privateDesignsClient.GetAsync(_tenantId, userId, id));
        }

        public async Task<DesignDto> GetPrivateDesign(string userId, string id)
        {
            var logMsg = $"GetPrivateDesign userId '{userId}' id '{id}'";
            try
            {
                var result =
                    await WithRetry(GetPrivateDesignAsyncTaskFactory(userId, id),
                            _privateDesignsClient.GetExceptionStatusCode)
                        .ConfigureAwait(false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"{logMsg}. Exception: " + ex.Message);
                throw;
            }
        }

        public async Task<DesignDto> GetPrivateDesignByName(string userId, string name)
        {
            try
	        {
		        _logger.TraceExt($"GetPrivateDesignByName Start: name '{name}' userId '{userId}'");

                var filePath = GetFilePath(name);
                var search = Path.GetFileName(name);

                var res = await WithRetry(GetPrivateDesignsAsyncTaskFactory(userId, filePath, search: search), _privateDesignsClient.GetExceptionStatusCode).ConfigureAwait(false);
				// Same exact-name filter as the other lookups by name; a duplicate name throws and
				// is logged below.
				var designDto = res?.Items?.SingleOrDefault(x => x.Name == search);

                _logger.TraceExt(designDto == null
	                ? $"GetPrivateDesignByName Not found: name '{name}' userId '{userId}'"
                    : $"GetPrivateDesignByName Found: id '{designDto.Id}' name '{name}' userId '{userId}'");

                return designDto;
            }
	        catch (Exception ex)
	        {
		        _logger.ErrorExt(ex, $"GetPrivateDesignByName Fail: name '{name}' userId '{userId}'");
		        throw;
	        }
        }

        private Func<Task<PagedOfDesignDto>> GetPrivateDesignsAsyncTaskFactory(string userId, string path, int? skip = null, int? take = null, string search = null)
        {
            return () => Task.Run(() => _privateDesignsClient.GetAllAsync(_tenantId, userId, path, false, take, skip, search));
        }

        private Func<Task<ICollection<DesignDto>>> GetPrivateDesignFolderAsyncTaskFactory(string userId, string folderPath)
        {
            return () => Task.Run(async () =>
            {
                var result = await _privateDesignsClient.GetFolderAsync(_tenantId, userId, folderPath).ConfigureAwait(false);

                return result?.Entities;
            });
        }

        public async Task<ICollection<DesignDto>> GetPrivateDesigns(string userId, string path, int? take = null,
            int? skip = null, string search = null)
        {
            var res = await WithRetry(GetPrivateDesignsAsyncTaskFactory(userId, path, skip, take, search),
                _privateDesignsClient.GetExceptionStatusCode).ConfigureAwait(false);
            return res.Items;
        }

        private Func<Task<DesignDto>> SavePrivateDesignAsyncTaskFactory(string userId, string folderPath, string fileName,
            Func<Stream> getStream, Dictionary<string, object> customFields, string id)
        {
            // Each attempt runs the full lookup and then the update or import, and getStream gives
            // that attempt its own copy of the content.
            return () => Task.Run(() => SavePrivateDesignRetryable(userId, folderPath, fileName, getStream, customFields, id));
        }

        public async Task<DesignDto> SavePrivateDesign(string userId, string folderPath, string fileName, Stream stream,
            Dictionary<string, object> customFields = null, string id = null)
        {
            // The holder is disposed when the using block ends, after every attempt has finished,
            // so each attempt's copy stays alive until then.
            using (PrepareSeekableStream(stream, out var getStream))
            {
                var result = await WithRetry(SavePrivateDesignAsyncTaskFactory(userId, folderPath, fileName, getStream, customFields, id), _privateDesignsClient.GetExceptionStatusCode).ConfigureAwait(false);

                return result;
            }
        }

        /// <summary>
        /// Chooses the operation on every attempt: a design found under this id is updated,
        /// otherwise one is imported with the folder, name and custom fields.
        /// </summary>
        private async Task<DesignDto> SavePrivateDesignRetryable(string userId, string folderPath, string name, Func<Stream> getStream, Dictionary<string, object> customFields, string id)
        {
            DesignDto existingDesign = null;
            try
            {
                existingDesign = await _privateDesignsClient.GetAsync(_tenantId, userId, id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and swallowed, leaving existingDesign null so the flow
                // falls through to import.
                _logger.ErrorExt(ex, $"SavePrivateDesignRetryable. Fail to get design: " +
                                  $"tenantId {_tenantId} userId '{userId}' id '{id}'");
            }

            if (existingDesign != null)
            {
                // The update sends only the new content and the name; folderPath and customFields
                // are not used on this path.
                return await _privateDesignsClient.UpdateAsync(_tenantId, userId, id, getStream(), name).ConfigureAwait(false);
            }

            // getStream is called only on the branch taken, so each attempt uses at most one copy
            // of the content.
            return await _privateDesignsClient.ImportAsync(_tenantId, userId, id, getStream(), folderPath, name, customFields)
                .ConfigureAwait(false);
        }

        private Func<Task<Stream>> DownloadPrivateDesignAsyncTaskFactory(string userId, string id)
        {
            return () => Task.Run(async () =>
                await _privateDesignsClient.GetFileAsync(_tenantId, userId, id).ConfigureAwait(false));
        }

        public async Task<Stream> DownloadPrivateDesign(string userId, string id)
        {
            var result = await WithRetry(DownloadPrivateDesignAsyncTaskFactory(userId, id),
                _privateDesignsClient.GetExceptionStatusCode)
                .ConfigureAwait(false);
            return result;
        }

        public Task<DesignDto> CopyPrivateDesign(string id, string targetUserId, string targetStateId)
        {
            throw new NotImplementedException("Not implemented in AssetStorage");
        }

        private Func<Task<DesignDto>> DeletePrivateDesignAsyncTaskFactory(string userId, string id)
        {
	        return () => Task.Run(() => _privateDesignsClient.DeleteAsync(_tenantId, userId, id));
        }

        public Task<DesignDto> DeletePrivateDesign(string userId, string id)
        {
	        // Returned directly, without async, so this method writes no logs and errors reach the
	        // caller through the returned task.
	        return WithRetry(DeletePrivateDesignAsyncTaskFactory(userId, id), _privateDesignsClient.GetExceptionStatusCode);
		}

		/// <summary>
		/// Always returns the holder as the disposable, even when it holds nothing, so callers can
		/// wrap every call in a using block.
		/// </summary>
		private IDisposable PrepareSeekableStream(Stream sourceStream, out Func<Stream> getStream)
        {
            var streamHolder = new StreamHolder();
            if (_configuration.RetryCount == 0)
            {
                //Call getStream callback only once, so we don't need to dispose such a stream
                getStream = () => sourceStream;
            }
            else
            {
                // The source is read once into memory from its current position; later attempts
                // copy from that buffer rather than from the original stream, which an earlier
                // attempt may already have consumed.
                streamHolder.SetStream(sourceStream);
                getStream = () => streamHolder.GetStream();
            }
            return streamHolder;
        }

        /// <summary>
        /// getStatusCode is optional; without it CheckException returns false for every exception.
        /// </summary>
        private Task<T> WithRetry<T>(Func<Task<T>> taskFactory, Func<Exception, int?> getStatusCode = null)
        {
            // The status-code function is wrapped in CheckException so the helper receives a
            // single predicate over each exception.
            return TaskRetryHelper.RetryOnExceptionAsync(_configuration.RetryCount, taskFactory, ex => CheckException(ex, getStatusCode), null, _logger);            
        }

        // Designs or Images 400-500 => status codes to continue retry
        private static bool CheckException(Exception ex, Func<Exception, int?> getStatusCode)
        {
            if (getStatusCode == null)
            {
                return false;
            }
            // A null status code falls to the default branch; for example 404 gives true, while
            // 399 and 500 give false.
            var statusCode = getStatusCode(ex);
            switch (statusCode)
            {
                // The relational pattern includes 400 and excludes 500, so 499 matches and 500
                // does not.
                case >= 400 and < 500:
                    return true;
                default:
                    return false;
            }
        }

        private static string GetFilePath(string source)
        {
            // Path.GetDirectoryName gives null for null and an empty string for a bare file name,
            // and NormalizePath turns both into "/"; for "a\b\c.png" the result is "a/b".
            return NormalizePath(Path.GetDirectoryName(source));
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "/";
            }
            // For example "images\logos" becomes "images/logos" and "a//b" becomes "a/b".
            return path.Replace("\\", "/").Replace("//", "/");
        }

        /// <summary>
        /// Keeps one in-memory copy of an upload and hands out a new copy on each request,
        /// remembering every copy so Dispose frees them all together.
        /// </summary>
        private class StreamHolder : IDisposable
        {
            private MemoryStream _source;
            /// <summary>
            /// Every copy handed out by GetStream, kept here until the holder is disposed.
            /// </summary>
            private readonly List<MemoryStream> _streams;

            public StreamHolder()
            {
                _streams = new List<MemoryStream>();
            }

            public void SetStream(Stream sourceStream)
            {
                _source = new MemoryStream();
                // Copies from the source's current position to its end; the source stream itself
                // is neither rewound nor disposed here.
                sourceStream.CopyTo(_source);
                _source.Position = 0;
            }

            /// <summary>
            /// Must follow SetStream. Each call allocates a full copy, so three attempts on a 10 MB
            /// upload hold about 40 MB, counting the master copy.
            /// </summary>
            public Stream GetStream()
            {
                var result = new MemoryStream();
                _source.CopyTo(result);
                // Resetting the master copy's position lets the next call copy from the start
                // again.
                _source.Position = 0;

                // The new copy is rewound so the client reads it from the first byte.
                result.Position = 0;
                _streams.Add(result);
                return result;
            }

            public void Dispose()
            {
                // _source is null when SetStream was never called, which is the RetryCount zero
                // case.
                _source?.Dispose();

                if (_streams.Count == 0)
                {
                    return;
                }

                foreach (var stream in _streams)
                {
                    stream.Dispose();
                }
            }
        }
    }
}
