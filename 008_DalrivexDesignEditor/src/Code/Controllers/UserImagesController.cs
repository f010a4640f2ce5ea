/*
 * Exports and re-imports the user-supplied images held inside saved design states. Create loads
 * each requested user/state pair and collects the distinct storage ids of its user image items. It
 * zips those cached files under names of the form user_state_storageId, stores the zip in the file
 * cache and returns a JSON-serialized download URL, which Download serves back from the cache.
 * Upload takes the first multipart part. For a .zip, entries are grouped per state by name;
 * otherwise the single file name is parsed the same way. Each image is added to the cache,
 * matching items are repointed to the new storage id, and the state is saved again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.StateManagement;
using System.IO;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using System.IO.Compression;

namespace Dalrivex.DesignEditor.Code.Controllers
{
	[ApiKeyAuthorizationFilter(false)]
	public class UserImagesController : ApiController
	{
		private readonly IStatesService _statesService;
		private readonly IConfiguration _configuration;
		private readonly IFileCache _fileCache;
		private readonly ISpConfiguration _spConfiguration;

		public UserImagesController(IStatesService statesService, IConfiguration configuration, IFileCache fileCache, ISpConfiguration spConfiguration)
		{
			_statesService = statesService;
			_configuration = configuration;
			_fileCache = fileCache;
			_spConfiguration = spConfiguration;
		}

		[HttpPost]
		public Task<HttpResponseMessage> Create(UserStatePair[] data)
		{
			// Rejected synchronously with 400 before any long-running task is created.
			if (data == null || data.Length == 0)
			{
				throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
				{
					ReasonPhrase = "data is null or empty"
				});
			}

			// The lambda awaits with ConfigureAwait(false), after which HttpContext.Current is not
			// available, so the context is captured here for building the URL.
			var httpContext = HttpContext.Current;
			return ControllerHelper.GetOrAddLongRunningTask(data, async () =>
			{
				// The temporary zip is removed in the finally block whether or not archiving and
				// AddFile succeed.
				var tempFilePath = FsUtils.GetTempFilePath(_configuration, "zip");
				try
				{
					using (var stream = File.OpenWrite(tempFilePath))
					{
						using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
						{
							foreach (var userStatePair in data)
							{
								var userImages = await FilterUserImages(userStatePair.UserId, userStatePair.StateId).ConfigureAwait(false);
								// Ids are compared case-insensitively, so a file used by several
								// items is zipped only once per state.
								foreach (var sourceFile in userImages.Select(item => item.Source.StorageId).Distinct(StringComparer.InvariantCultureIgnoreCase))
								{
									// For example, user "u1", state "s1" and storage id "abc.png"
									// give "u1_s1_abc.png", which _imageNameRegex splits back into
									// the same three parts on upload.
									var name = $"{userStatePair.UserId}_{userStatePair.StateId}_{sourceFile}";
									using (var zipStream = archive.CreateEntry(name).Open())
									{
										using (var readStream = _fileCache.GetReadStream(sourceFile, false))
										{
											readStream.CopyTo(zipStream);
										}
									}
								}
							}
						}
					}

					var storageId = _fileCache.AddFile(tempFilePath, false);
					// The URL points at Download with the cache storage id of the finished zip.
					var url = $"{UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, httpContext)}/api/userimages/download/{storageId}";

					return new HttpResponseMessage(HttpStatusCode.OK)
					{
						Content = new StringContent(new JavaScriptSerializer().Serialize(url))
					};
				}
				finally
				{
					if (File.Exists(tempFilePath))
					{
						File.Delete(tempFilePath);
					}
				}
			});
		}

		[HttpGet]
		public Task<HttpResponseMessage> Download(string id)
		{
			return ControllerHelper.GetOrAddLongRunningTask(id, () => ControllerHelper.CacheFileToResponse(_fileCache, id, true));
		}

		[HttpPost]
		public async Task<HttpResponseMessage> Upload()
		{
			if (!Request.Content.IsMimeMultipartContent())
			{
				return new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType);
			}

			var provider = new MultipartMemoryStreamProvider();

			await Request.Content.ReadAsMultipartAsync(provider).ConfigureAwait(false);

			// Only the first multipart part is used; any further parts are ignored.
			var content = provider.Contents.FirstOrDefault();
			if (content == null)
			{
				return new HttpResponseMessage(HttpStatusCode.BadRequest)
				{
					ReasonPhrase = "content is empty"
				};
			}

			// Quotes are stripped because the Content-Disposition file name usually arrives
			// quoted.
			var fileName = content.Headers.ContentDisposition?.FileName?.Replace("\"", "");
			if (string.IsNullOrWhiteSpace(fileName))
			{
				return new HttpResponseMessage(HttpStatusCode.BadRequest)
				{
					ReasonPhrase = "content is empty"
				};
			}

			using (var stream = await content.ReadAsStreamAsync().ConfigureAwait(false))
			{
				if (stream.Length == 0)
				{
					return new HttpResponseMessage(HttpStatusCode.BadRequest)
					{
						ReasonPhrase = "content is empty"
					};
				}

				await UpdateUserImages(stream, fileName).ConfigureAwait(false);

				return new HttpResponseMessage(HttpStatusCode.OK);
			}
		}

		private async Task<IEnumerable<ImageItem>> FilterUserImages(string userId, string stateId)
		{
			var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);
			return EnumerateImageItems(state.Product).Where(i => i.IsUserImage);
		}

		/// <summary>
		/// Greedy groups split at the last two underscores: "u1_s1_abc.png" gives u1, s1 and
		/// abc.png, while any extra underscores end up in the first group.
		/// </summary>
		private static readonly Regex _imageNameRegex = new Regex(@"^(\S+)_(\S+)_(\S+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

		public async Task UpdateUserImages(Stream stream, string fileName)
		{
			// The comparison is exact and case-sensitive, so a name ending in ".ZIP" takes the
			// single-image path.
			if (Path.GetExtension(fileName) == ".zip")
			{
				// Entries are grouped by user/state (struct value equality), so each state is
				// loaded and saved once however many of its images the zip holds.
				var statesForUpdate = new Dictionary<UserStatePair, List<KeyValuePair<string, ZipArchiveEntry>>>();

				using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
				{
					foreach (var entry in archive.Entries)
					{
						var match = _imageNameRegex.Match(entry.Name);
						// Entries whose names don't match the pattern are skipped without error.
						if (match.Success && match.Groups[1].Success && match.Groups[2].Success && match.Groups[3].Success)
						{
							var statePair = new UserStatePair
							{
								UserId = match.Groups[1].Value,
								StateId = match.Groups[2].Value
							};
							var imageId = match.Groups[3].Value;
							if (statesForUpdate.ContainsKey(statePair))
							{
								statesForUpdate[statePair].Add(new KeyValuePair<string, ZipArchiveEntry>(imageId, entry));
							}
							else
							{
								statesForUpdate.Add(statePair, new List<KeyValuePair<string, ZipArchiveEntry>> { new KeyValuePair<string, ZipArchiveEntry>(imageId, entry) });
							}
						}
					}

					foreach (var statePair in statesForUpdate)
					{
						var state = await _statesService.LoadStateAsync(statePair.Key.UserId, statePair.Key.StateId, false).ConfigureAwait(false);
						var isModified = false;
						foreach (var data in statePair.Value)
						{
							using (var entryStream = data.Value.Open())
							{
								using (var memoryStream = new MemoryStream())
								{
									// The entry is copied into a memory stream and rewound to
									// position 0 before the cache reads it.
									entryStream.CopyTo(memoryStream);
									memoryStream.Seek(0, SeekOrigin.Begin);
									if (UpdateUserImage(state.Product, data.Key, memoryStream))
									{
										isModified = true;
									}
								}
							}
						}

						// UpdateUserImage always returns true, so every state with at least one
						// matching entry is saved.
						if (isModified)
						{
							await OverwriteState(state, statePair.Key.UserId, statePair.Key.StateId).ConfigureAwait(false);
						}
					}
				}
			}
			else
			{
				await UpdateUserImage(stream, fileName).ConfigureAwait(false);
			}
		}

		private bool UpdateUserImage(Product product, string imageId, Stream stream)
		{
			// The extension without its dot becomes the cache file type, e.g. "abc.png" gives
			// "png"; an id with no extension makes Substring(1) throw. The file is stored even if
			// no item matches below.
			var storageId = _fileCache.AddFile(Path.GetExtension(imageId).Substring(1), stream, true);
			// Items are matched on their current storage id, case-insensitively; items with a null
			// id are skipped.
			var items = EnumerateImageItems(product).Where(i => i.Source.StorageId != null && i.Source.StorageId.Equals(imageId, StringComparison.InvariantCultureIgnoreCase));
			foreach (var i in items)
			{
				i.Source.StorageId = storageId;
			}

			return true;
		}

		/// <summary>
		/// File names that don't match the pattern change nothing, yet Upload still answers 200.
		/// </summary>
		private async Task UpdateUserImage(Stream stream, string fileName)
		{
			var match = _imageNameRegex.Match(fileName);
			if (match.Success && match.Groups[1].Success && match.Groups[2].Success && match.Groups[3].Success)
			{
				var userId = match.Groups[1].Value;
				var stateId = match.Groups[2].Value;
				var imageId = match.Groups[3].Value;

				var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);
				if (UpdateUserImage(state.Product, imageId, stream))
				{
					await OverwriteState(state, userId, stateId).ConfigureAwait(false);
				}
			}
		}

		private Task OverwriteState(SpState state, string userId, string stateId)
		{
			return _statesService.SaveStateAsync(userId, state, stateId);
		}

		/// <summary>
		/// Collects top-level image items plus every image item that placeholders hand to the
		/// UpdateFramesAndContent callback.
		/// </summary>
		private static IEnumerable<ImageItem> EnumerateImageItems(Product product)
		{
			var allItems = product.GetAllItems().ToList();
			var imageItems = allItems.OfType<ImageItem>().ToList();
			foreach (var item in allItems.OfType<PlaceholderItem>())
			{
				item.UpdateFramesAndContent(contentItem =>
				{
					var imageContent = contentItem as ImageItem;
					if (imageContent != null)
					{
						imageItems.Add(imageContent);
					}
				});
			}

			return imageItems;
		}

		public struct UserStatePair
		{
			public string UserId;
			public string StateId;
		}
	}
}
