/*
 * Merges one user's stored files into another user's after request checks, running the work as a
 * long-running task. MergeUsers accepts a request only in secure mode and only with non-blank
 * source and destination ids. When the request was authorized by token, that token must also
 * validate for both ids. The work is then handed to ControllerHelper.GetOrAddLongRunningTask.
 * MergeUsersAsync waits for the source's pending state saves, takes the source's write lock from a
 * static per-user lock table, moves the state and image folders in parallel, and then deletes the
 * source user folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using System.Web.Http;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.FserverApi;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.StateManagement;
using Logger = NLog.Logger;


namespace Dalrivex.DesignEditor.Code.Controllers
{
	[TokenOrApiKeyAuthorizationFilter]
	[RoutePrefix("api/User")]
	public class UserController : ApiController
	{
		/// <summary>
		/// Request body naming the user id to merge from and the user id to merge into.
		/// </summary>
		public class MergeUsersData
		{
			public string source;
			public string destination;
		}

		private readonly IStatesService _statesService;
		private readonly IUserDataPathResolver _userDataPathResolver;
		private readonly ITokenService _tokenService;
		private readonly ISpConfiguration _spConfiguration;

		private static readonly NLog.Logger _logger = LogManager.GetLogger("UserController");

		/// <summary>
		/// Static, so every controller instance shares one lock per user id; this code adds entries
		/// on demand and never removes them.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ReaderWriterLockSlim> _lockDictionary = new ConcurrentDictionary<string, ReaderWriterLockSlim>();

		public UserController(IStatesService statesService, IUserDataPathResolver userDataPathResolver, ITokenService tokenService, ISpConfiguration spConfiguration)
		{
			_statesService = statesService;
			_userDataPathResolver = userDataPathResolver;
			_tokenService = tokenService;
			_spConfiguration = spConfiguration;
		}

		public static ReaderWriterLockSlim GetFolderLock(string userId)
		{
			// Under a race GetOrAdd may build an extra ReaderWriterLockSlim, but only one instance
			// is stored and returned to all callers.
			return _lockDictionary.GetOrAdd(userId, key => new ReaderWriterLockSlim());
		}

		[HttpPost]
		public Task<HttpResponseMessage> MergeUsers(MergeUsersData data)
		{
			if (!_spConfiguration.SecureModeEnabled)
			{
				throw ControllerHelper.CreateHttpResponseException("You can merge user folders only in the secure mode.", HttpStatusCode.Forbidden);
			}

			if (data == null)
			{
				throw ControllerHelper.CreateHttpResponseException("Parameter data cannot be null", HttpStatusCode.BadRequest);
			}

			if (string.IsNullOrWhiteSpace(data.source))
			{
				throw ControllerHelper.CreateHttpResponseException("Source user id cannot be null or an empty string", HttpStatusCode.BadRequest);
			}

			if (string.IsNullOrWhiteSpace(data.destination))
			{
				throw ControllerHelper.CreateHttpResponseException("Destination user id cannot be null or an empty string", HttpStatusCode.BadRequest);
			}

			// The authorization filter records how the request was authorized. Only the "Token"
			// case gets the per-user check below; API-key requests skip it.
			object authorizationType;
			Request.Properties.TryGetValue(TokenOrApiKeyAuthorizationFilterAttribute.AuthorizationType, out authorizationType);
			if (authorizationType != null && (string)authorizationType == "Token")
			{
				var tokenValue = TokenAuthorizationFilter.GetTokenFromHeader(Request.Headers);
				if (!_tokenService.ValidateToken(tokenValue, new[] { data.source, data.destination }))
				{
					throw ControllerHelper.CreateHttpResponseException("Invalid security token", HttpStatusCode.BadRequest);
				}
			}

			// All validation above throws synchronously, so rejected requests fail before any task
			// is created.
			return ControllerHelper.GetOrAddLongRunningTask(data, async () =>
			{
				await MergeUsersAsync(data.source, data.destination, _statesService).ConfigureAwait(false);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}, _logger);
		}

		private async Task MergeUsersAsync(string source, string destination, IStatesService statesService)
		{
			_logger.Trace($"MergeUsers(source={source}, destination={destination})");
			// Without this check, the non-unique state move would skip every file as already
			// present. The folders would then be deleted, losing the user's data.
			if (source == destination)
			{
				return;
			}

			// Pending saves for the source finish before its files are locked and moved, so a late
			// save cannot write into a folder being removed.
			await statesService.WaitAllSaveStateTasksAsync(source).ConfigureAwait(false);

			var folderLock = GetFolderLock(source);
			folderLock.EnterWriteLock();
			try
			{
				var sourceUserFolderPath = _userDataPathResolver.GetUserFolderPath(source);
				// A missing source folder means there is nothing to merge. The finally block still
				// releases the lock and the caller gets 200.
				if (!Directory.Exists(sourceUserFolderPath))
				{
					return;
				}

				// State and image folders are separate directories, so the two moves run
				// concurrently on the thread pool.
				var tasks = new[]
				{
					Task.Factory.StartNew(() =>
					{
						// false: a state file that already exists at the destination wins, and the
						// source copy is skipped and later deleted with its folder.
						MoveFolder(_userDataPathResolver.GetStateFolderPath(source), _userDataPathResolver.GetStateFolderPath(destination), false);
					}),
					Task.Factory.StartNew(() =>
					{
						// true: image files get a unique destination name, so clashing names are
						// renamed rather than dropped.
						MoveFolder(_userDataPathResolver.GetImageFolderPath(source), _userDataPathResolver.GetImageFolderPath(destination), true);
					})
				};

				try
				{
					// WaitAll throws if either move failed. The source user folder is then left in
					// place and the failure becomes a 500.
					Task.WaitAll(tasks);
					_logger.Trace($"MergeUsers: delete source user folder {sourceUserFolderPath}.");
					Directory.Delete(sourceUserFolderPath, true);
				}
				catch (Exception e)
				{
					_logger.Error(e, $"Unable to merge user {source} to {destination}");
					throw ControllerHelper.CreateHttpResponseException($"Unable to merge user {source} to {destination}", HttpStatusCode.InternalServerError);
				}
			}
			finally
			{
				// Runs on every path, including the early return above, so the source lock is
				// never left held.
				folderLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Only files directly inside the source folder are moved. Delete(true) then removes the
		/// source folder along with anything left in it, such as skipped files or subfolders.
		/// </summary>
		private static void MoveFolder(string sourceFolderPath, string destinationFolderPath, bool useUniqueFileNames)
		{
			_logger.Trace($"MoveFolder(sourceFolderPath={sourceFolderPath}, destinationFolderPath={destinationFolderPath}, useUniqueFileNames={useUniqueFileNames})");
			var sourceFolder = new DirectoryInfo(sourceFolderPath);
			if (!sourceFolder.Exists)
			{
				return;
			}

			try
			{
				var destinationFolder = new DirectoryInfo(destinationFolderPath);
				if (!destinationFolder.Exists)
				{
					Directory.CreateDirectory(destinationFolderPath);
				}

				_logger.Trace("MoveFolder: start moving...");
				foreach (var sourceFile in sourceFolder.EnumerateFiles())
				{
					string destinationFilePath;
					if (useUniqueFileNames)
					{
						destinationFilePath = ImagePickerController.GetUniqueFilePath(destinationFolder.FullName, sourceFile.Name);
					}
					else
					{
						destinationFilePath = Path.Combine(destinationFolder.FullName, sourceFile.Name);
						if (File.Exists(destinationFilePath))
						{
							continue;
						}
					}

					sourceFile.MoveTo(destinationFilePath);
				}

				_logger.Trace("MoveFolder: finish moving...");
				_logger.Trace($"MoveFolder: delete source folder {sourceFolderPath}.");
				sourceFolder.Delete(true);
			}
			catch (Exception e)
			{
				_logger.Error(e, $"Unable to move folder {sourceFolderPath} to {destinationFolderPath}");
				// Rethrown after logging so the failure surfaces through Task.WaitAll in
				// MergeUsersAsync.
				throw;
			}
		}
	}
}
