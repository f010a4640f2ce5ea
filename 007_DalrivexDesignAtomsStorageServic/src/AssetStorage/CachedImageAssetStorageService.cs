/*
 * Serves one tenant's images on top of an asset storage service. For private images it adds three
 * caches: image DTOs in a memory cache keyed by id, downloaded image bytes in a file cache, and a
 * pair of name-to-id and id-to-name dictionaries in process memory. Lookups by name go through the
 * name mapping to an id, then the DTO or file cache, and reach the storage service only on a miss,
 * filling the caches on the way back. Private image change notices for this tenant evict each
 * changed id from all three caches. Public image calls are passed to the storage service with no
 * caching.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.StorageServices.Notification.Events;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage
{
	/// <summary>
	/// CachedImageAssetStorageService.
	/// Image gets are cached in file cache. Downloads are subscribed to PrivateImageChanged event
	/// to cleanup images cached for a given tenant.
	/// Can be used for multi-instance caching when together with a remote fileCache and memoryCachingService with notification service.
	/// Shared logic is mostly extracted to AssetStorageService.
	/// </summary>
	public class CachedImageAssetStorageService : IImageAssetStorageService
	{
		#region Private members
		private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Suffixes that keep private and public images under separate keys in the same file cache.
		/// </summary>
		private const string PublicImagePostfix = "pub.img";
		private const string PrivateImagePostfix = "pvt.img";

		private readonly int _tenantId;
        private readonly Common.Caching.ICache<ImageDto> _imageDtoCache;
		private readonly Storage.FileCache.IFileCache _imageFileCache;
		private readonly AssetStorageService _assetStorageService;
		/// <summary>
		/// This dictionary and the one below are kept as inverses. The key here is the name joined
		/// with the user id, and the value is the image id. SetImageIdForName adds to both, and
		/// ResetImageIdForName removes from both.
		/// </summary>
		private readonly ConcurrentDictionary<string, string> _imagesIdsByNameDict;
		private readonly ConcurrentDictionary<string, string> _imagesNamesByIdDict;
        #endregion

		#region Constructor
		public CachedImageAssetStorageService(AssetStorageService assetStorageService, Storage.FileCache.IFileCache fileCache, Common.Caching.IMemoryCachingService memoryCachingService,
			Notification.INotificationService notificationService, int tenantId)
		{
			_tenantId = tenantId;

			_imageFileCache = fileCache;
			_assetStorageService = assetStorageService;

            //this cache is different from one in ImageAssetStorageProvider, dto's are cache for db queries only to avoid refetching DTO
            var dtoCachePath = string.Format("{0}.{1}", nameof(CachedImageAssetStorageService), _tenantId);
			// The cache name is per tenant. For tenant 5 it is "CachedImageAssetStorageService.5",
			// so tenants sharing one memory caching service do not see each other's DTOs.
			_imageDtoCache = memoryCachingService.GetCache<ImageDto>(dtoCachePath);

			_imagesIdsByNameDict = new ConcurrentDictionary<string, string>();
			_imagesNamesByIdDict = new ConcurrentDictionary<string, string>();

			//PrivateImageChanged event is subscribed to trigger cache cleanup of changed images
			notificationService.PrivateImageChanged += NotificationService_PrivateImageChanged;
		}

		/// <summary>
		/// When one or private images changed we need to clear ImageId for given name from cached dictionary to refetch image from backing storage service.
		/// </summary>
		private void NotificationService_PrivateImageChanged(object sender, PrivateImageChangedEventArgs e)
		{
			try
			{
				// The tenant id is compared as a string, so tenant 5 matches only the notice value
				// "5". Notices for other tenants, or with no item ids, change nothing.
				if (e.TenantId != _tenantId.ToString() || e.ItemIds == null)
				{
					return;
				}

				_logger.TraceExt($"PrivateImageChanged Notice received: " +
								 $"type '{e.NotificationType}' tenant '{e.TenantId}' userId '{e.UserId}'");
				foreach (var itemId in e.ItemIds)
				{
					_logger.TraceExt($"PrivateImageChanged: id '{itemId}'");

					// Each id is evicted from the DTO cache, then from the private file cache,
					// then from the name mapping. If any step throws, the catch below logs it and
					// the remaining ids in the notice are not processed.
					RemoveImageDtoFromCache(itemId);
					RemoveImageFromFileCache(itemId, true);
					ResetImageIdForName(itemId);
				}
			}
			catch (Exception exception)
			{
				_logger.ErrorExt(exception,
							 $"PrivateImageChanged Exception while processing notice: " +
							 $"type '{e.NotificationType}' tenant '{e.TenantId}' userId '{e.UserId}'");
			}
		}
		#endregion

		#region Private images
		public async Task<PagedOfImageDto> GetPrivateImages(string userId, string path, int? skip, int? take, string search = null)
		{
			_logger.TraceExt($"GetPrivateImages Start: userId '{userId}' path '{path}' search '{search}'");

			var pagedImages = await _assetStorageService.GetPrivateImages(userId, path, skip, take, search).ConfigureAwait(false);
			// A null or empty page returns null rather than an empty page.
			if (pagedImages?.Items == null || pagedImages.Items.Count == 0)
			{
				_logger.TraceExt($"GetPrivateImages Not found: userId '{userId}' path '{path}' search '{search}'");
				return null;
			}

			_logger.TraceExt($"GetPrivateImages Found {pagedImages.Items.Count} images: " +
							 $"path '{path}' search '{search}' userId '{userId}'");
			// Caching each listed DTO by id lets a later GetPrivateImage for that id skip storage.
			// An item without an Id throws from AddImageDtoToCache and escapes this method, since
			// there is no catch here.
			foreach (var image in pagedImages.Items)
			{
				AddImageDtoToCache(image);
			}

			return pagedImages;
		}

		public async Task<ImageDto> GetPrivateImage(string userId, string id)
		{
			try
			{
				_logger.TraceExt($"GetPrivateImage Start: id '{id}' userId '{userId}'");

				// The DTO cache is keyed by id alone, so a cached DTO is returned whatever userId
				// is passed.
				var imageDto = GetImageDtoFromCache(id);
				if (imageDto != null)
				{
					_logger.TraceExt($"GetPrivateImage Found in cache: id '{id}' userId '{userId}' " +
									 $"date '{imageDto.LastModified:dd/MM/yyyy hh:mm:ss}'");
					return imageDto;
				}

				imageDto = await _assetStorageService.GetPrivateImage(userId, id).ConfigureAwait(false);
				if (imageDto == null)
				{
					_logger.TraceExt($"GetPrivateImage Not found: id '{id}' userId '{userId}'");
					return null;
				}

				_logger.TraceExt($"GetPrivateImage Download: id '{id}' userId '{userId}' " +
								 $"date '{imageDto.LastModified:dd/MM/yyyy hh:mm:ss}'");
				AddImageDtoToCache(imageDto);
				return imageDto;
			}
			catch (Exception exception)
			{
				_logger.ErrorExt(exception, $"GetPrivateImage Fail: id '{id}' userId '{userId}'");
				throw;
			}
		}

		public async Task<ImageDto> GetPrivateImageByName(string userId, string name)
		{
			try
			{
				_logger.TraceExt($"GetPrivateImageByName Start: name '{name}' userId '{userId}'");

				// The mapping key includes userId, so the same name under two users maps to two
				// ids. If the id is known but its DTO has been evicted, the method falls through
				// to storage.
				var id = GetImageIdByName(name, userId);
				if (id != null)
				{
					var imageDtoFromCache = GetImageDtoFromCache(id);
					if (imageDtoFromCache != null)
					{
						_logger.TraceExt($"GetPrivateImageByName Found in cache: " +
										 $"id '{id}' name '{name}' userId '{userId}' " +
										 $"date '{imageDtoFromCache.LastModified:dd/MM/yyyy hh:mm:ss}'");
						return imageDtoFromCache;
					}
				}

				var imageDto = await _assetStorageService.GetPrivateImageByName(userId, name).ConfigureAwait(false);
				if (imageDto == null)
				{
					_logger.TraceExt($"GetPrivateImageByName Not found: name '{name}' userId '{userId}'");
					return null;
				}

				_logger.TraceExt($"GetPrivateImageByName Download: " +
								 $"name '{name}' id '{imageDto.Id}' userId '{userId}' " +
								 $"date '{imageDto.LastModified:dd/MM/yyyy hh:mm:ss}'");

				//Mapping has to be added otherwise simplified compositions cannot load images for sample compositions!
				SetImageIdForName(name, imageDto.Id, userId);
				AddImageDtoToCache(imageDto);
				return imageDto;
			}
			catch (Exception exception)
			{
				_logger.ErrorExt(exception, $"GetPrivateImageByName Fail: name '{name}' userId '{userId}'");
				throw;
			}
		}

		public async Task<Stream> DownloadPrivateImage(string userId, string id)
		{
			try
			{	
				_logger.TraceExt($"DownloadPrivateImage Start: id '{id}' userId '{userId}'");

				// The key is built from the id and the private suffix, for example id "42" gives
				// "42.pvt.img.dm".
				var key = GetKeyForImageFileCache(id, true);
				if (_imageFileCache.FileExists(key))
				{
					_logger.TraceExt($"DownloadPrivateImage Found in cache: key '{key}' userId '{userId}'");
					// The cached file is returned as a read stream, which the caller must dispose.
					return _imageFileCache.GetReadStream(key, false);
				}

				// The storage stream is disposed when the using block ends. It is copied to a
				// memory stream first, so the bytes can be written to the file cache and still be
				// returned.
				using (var stream = await _assetStorageService.DownloadPrivateImage(userId, id).ConfigureAwait(false))
				{
					if (stream == null)
					{
						_logger.TraceExt($"DownloadPrivateImage Not found: id '{id}' userId '{userId}'");
						return null;
					}

					var ms = new MemoryStream();
					await stream.CopyToAsync(ms).ConfigureAwait(false);
					// The copy leaves the position at the end. It is rewound so the file cache
					// reads from the start.
					ms.Position = 0;

					_logger.TraceExt($"DownloadPrivateImage Download: id '{id}' userId '{userId}' size '{ms.Length}'");
					AddImageToFileCache(id, ms, true);
					// The position is rewound again before returning, so the caller reads the
					// whole image even if the file cache moved it.
					ms.Position = 0;
					return ms;
				}
			}
			catch (Exception exception)
			{
				_logger.ErrorExt(exception, $"DownloadPrivateImage Fail: id '{id}' userId '{userId}'");
				throw;
			}
		}

		public async Task<Stream> DownloadPrivateImageByName(string userId, string name)
		{
			_logger.TraceExt($"DownloadPrivateImage Start: name '{name}' userId '{userId}'");

			// A known name goes straight to the id-based download, which has its own file cache
			// check.
			var id = GetImageIdByName(name, userId);
			if (id != null)
			{
				return await DownloadPrivateImage(userId, id).ConfigureAwait(false);
			}

			// On a mapping miss, GetPrivateImageByName resolves the id. It also records the name
			// mapping and caches the DTO, so the next call takes the branch above.
			var imageDto = await GetPrivateImageByName(userId, name).ConfigureAwait(false);
			if (imageDto != null)
			{
				return await DownloadPrivateImage(userId, imageDto.Id).ConfigureAwait(false);
			}

			_logger.TraceExt($"DownloadPrivateImageByName Not found: name '{name}' userId '{userId}'");
			return null;
		}
		#endregion
		#region Public images
		/// <summary>
		/// This and every other public image method below delegate to the storage service, with no
		/// DTO, file or name caching.
		/// </summary>
		public async Task<ImageDto> GetPublicImage(string id)
		{
			return await _assetStorageService.GetImage(id).ConfigureAwait(false);
		}

		public async Task<ImageDto> GetPublicImageByName(string name)
		{
			return await _assetStorageService.GetImageByName(name).ConfigureAwait(false);
		}

		public async Task<PagedOfImageDto> GetPublicImages(string path, int? skip, int? take, string search = null)
		{
			return await _assetStorageService.GetImages(path, skip, take, search).ConfigureAwait(false);
		}

		public async Task<Stream> DownloadPublicImage(string id)
		{
			return await _assetStorageService.DownloadImage(id).ConfigureAwait(false);
		}

		public async Task DownloadPublicImage(string id, Stream outputStream)
		{
			await _assetStorageService.DownloadImage(id, outputStream).ConfigureAwait(false);
		}

		public async Task<Stream> DownloadPublicImageByName(string name)
		{
			return await _assetStorageService.DownloadImageByName(name).ConfigureAwait(false);
		}

		public async Task<FolderContentOfImageDto> GetImagesFolderAsync(string path)
		{
			return await _assetStorageService.GetImagesFolderAsync(path).ConfigureAwait(false);
		}

		public async Task<ImageDto> UpdateImageMetadata(ImageDto image)
		{
			return await _assetStorageService.UpdateImageMetadata(image).ConfigureAwait(false);
		}
		#endregion

		#region ImageDtoCache
		/// <summary>
		/// Some positive effect on db requests.
		/// Not that often invalidates. Very localized, only for id - newly created.
		/// </summary>
		private ImageDto GetImageDtoFromCache(string id)
		{
			var imageDto = _imageDtoCache.Get(id);
			if (imageDto == null)
			{
				_logger.TraceExt($"GetImageDtoFromCache Not found: id '{id}'");
				return null;
			}

			_logger.TraceExt($"GetImageDtoFromCache Found: id '{id}' " +
							 $"date '{imageDto.LastModified:dd/MM/yyyy hh:mm:ss}'");
			return imageDto;
		}

		private void AddImageDtoToCache(ImageDto image)
		{
			// A null image or an empty Id throws ArgumentNullException, because the cache key
			// would be missing.
			if (string.IsNullOrEmpty(image?.Id))
			{
				throw new ArgumentNullException(nameof(image.Id), "Image ID cannot be null");
			}
			_imageDtoCache.Add(image.Id, image);
			_logger.TraceExt($"AddImageDtoToCache: id '{image.Id}' " +
							 $"date '{image.LastModified:dd/MM/yyyy hh:mm:ss}'");
		}

		private void RemoveImageDtoFromCache(string id)
		{
			_logger.TraceExt($"RemoveImageDtoFromCache: id '{id}'");
			_imageDtoCache.Remove(id);
		}
		#endregion

		#region FileCache
		/// <summary>
		/// Example: id "7" with isPrivate false gives "7.pub.img.dm". With isPrivate true it gives
		/// "7.pvt.img.dm".
		/// </summary>
		private static string GetKeyForImageFileCache(string id, bool isPrivate = false)
		{
			var postfix = isPrivate ? PrivateImagePostfix : PublicImagePostfix;
			return $"{id}.{postfix}.dm";
		}

		private void AddImageToFileCache(string id, Stream stream, bool isPrivate = false)
		{
			var key = GetKeyForImageFileCache(id, isPrivate);

			// Any existing entry is removed first, so AddFileWithId always writes to an absent
			// key.
			if (_imageFileCache.FileExists(key))
			{
				RemoveImageFromFileCache(id, isPrivate);
			}

			_logger.TraceExt($"AddImageToFileCache: key '{key}'");
			_imageFileCache.AddFileWithId(key, stream, false);
			// Rewinds the caller's stream after the file cache has read it.
			stream.Position = 0;
		}

		private void RemoveImageFromFileCache(string id, bool isPrivate = false)
		{
			var key = GetKeyForImageFileCache(id, isPrivate);
			if (_imageFileCache.FileExists(key))
			{
				_logger.TraceExt($"RemoveImageFromFileCache Found: key '{key}'");
				_imageFileCache.RemoveFile(key);
			}
			else
			{
				_logger.TraceExt($"RemoveImageFromFileCache Not found: key '{key}'");
			}
		}
		#endregion

		#region ImageNameMapping
		private string GetImageIdByName(string name, string userId = null)
		{
			var key = GetImageNameForMapping(name, userId);

			// A missing key leaves id null, which callers treat as a cache miss.
			_imagesIdsByNameDict.TryGetValue(key, out var id);

			_logger.TraceExt(string.IsNullOrEmpty(id)
				? $"GetImageIdByName Not found: name '{key}"
				: $"GetImageIdByName Found: id '{id}' name '{key}'");

			return id;
		}

		private string GetImageNameById(string id)
		{
			_imagesNamesByIdDict.TryGetValue(id, out var name);

			_logger.TraceExt(string.IsNullOrEmpty(name)
				? $"GetImageNameById Not found: id '{id}'"
				: $"GetImageNameById Found: name '{name}' id {id}'");

			return name;
		}

		/// <summary>
		/// Better to use GetOrAdd. But since private method - concurrency issues can be neglected.
		/// </summary>
		private void SetImageIdForName(string name, string id, string userId = null)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException(nameof(name), "Image name cannot be null");
			}
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException(nameof(id), "Image ID cannot be null");
			}

			var nameForMapping = GetImageNameForMapping(name, userId);

			_logger.TraceExt($"SetImageIdForName: name '{nameForMapping}' id '{id}'");

			// Both directions are written. The forward map serves lookups by name, and the reverse
			// map lets change notices, which carry only ids, find the name entry to remove.
			_ = _imagesIdsByNameDict.AddOrUpdate(nameForMapping, id, (key, value) => id);
			_ = _imagesNamesByIdDict.AddOrUpdate(id, nameForMapping, (key, value) => nameForMapping);
		}

		/// <summary>
		/// Removes image Id and name from the dictionaries.
		/// Should not be invoked concurrently!
		/// </summary>
		private void ResetImageIdForName(string id)
		{
			// Ids that were never mapped from a name have no reverse entry and are left untouched.
			var name = GetImageNameById(id);
			if (name != null)
			{
				ResetImageIdForName(name, id);
			}
		}

		private void ResetImageIdForName(string name, string id)
		{
			// A reverse entry without its forward entry throws. In the notice handler this is
			// caught and logged, and the remaining ids are skipped.
			if (_imagesIdsByNameDict.TryRemove(name, out var removedIdFromIdsByNameDict))
			{
				_logger.TraceExt($"ResetImageIdForName: name '{name}' " +
								 $"removedId '{removedIdFromIdsByNameDict}'");
			}
			else
			{
				var error = $"ResetImageIdForName Mapping not found: " +
							$"name (key) '{name}' id '{id}'";
				_logger.ErrorExt(error);
				throw new Exception(error);
			}

			// Removing the id entry as well keeps the two dictionaries inverse after a reset.
			if (_imagesNamesByIdDict.TryRemove(id, out var removedNameFromNamesByIdDict))
			{
				_logger.TraceExt($"ResetImageIdForName: id '{id}' " +
								 $"removedName '{removedNameFromNamesByIdDict}'");
			}
			else
			{
				var error = $"ResetImageIdForName Mapping not found: " +
							$"id (key) '{id}' name '{name}'";
				_logger.ErrorExt(error);
				throw new Exception(error);
			}
		}

		/// <summary>
		/// Example: name "logo.png" with userId "u1" gives "logo.png-u1". A null or empty userId
		/// gives "logo.png" alone.
		/// </summary>
		private static string GetImageNameForMapping(string name, string userId = null)
		{
			if (!string.IsNullOrEmpty(userId))
			{
				return $"{name}-{userId}";
			}
			return name;
		}
		#endregion
	}
}
