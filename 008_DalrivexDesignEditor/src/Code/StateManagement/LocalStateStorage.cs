/*
 * Stores each user's design states as files in that user's state folder, named "<stateId>.st", or
 * "<stateId>.sto" when optimized. Reads, saves and deletes take locks named by the state id from a
 * locker fetched per user id. A save moves the old file aside, writes the new one, then drops the
 * backup or restores it on failure. Reads copy the whole file into memory, so the returned stream
 * stays valid after the lock is released. Lookups try the plain file before the optimized one, and
 * every built path is checked to lie inside the user's state folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Common.Threading;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.StorageServices;
using NLog;
using static Dalrivex.DesignAtoms.ExtensionMethods.DirectoryInfoExtensionMethods;
using static Dalrivex.DesignAtoms.ExtensionMethods.LoggerExtensionMethods;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	public class LocalStateStorage : IStateStorage
	{
		private readonly IUserDataPathResolver _userDataPathResolver;

		/// <summary>
		/// Fetched once in the constructor for _userId. CopyState fetches the destination user's
		/// locker on each call instead.
		/// </summary>
		private readonly IReaderWriterLocker _currentUserLocker;
		private readonly ILockerProvider _lockerProvider;
		private readonly string _userId;

		/// <summary>
		/// Appended to the full state path, so "a.st" is backed up as "a.st.backup".
		/// </summary>
		private const string BackupExtension = ".backup";

		public LocalStateStorage(ILockerProvider lockerProvider, IUserDataPathResolver userDataPathResolver, string userId)
		{
			_lockerProvider = lockerProvider;
			_userDataPathResolver = userDataPathResolver;
			_userId = userId;
			_currentUserLocker = GetUserLocker(_userId);
		}


		/// <summary>
		/// Replaces the state under a write lock: the old file is moved aside to
		/// "&lt;path&gt;.backup", the stream is written, then the backup is dropped; if the write
		/// throws, the backup is moved back (a new state's file is removed) and the exception is
		/// rethrown.
		/// </summary>
		public async Task SaveStateAsync(Stream stateStream, string stateId, bool isOptimized)
		{
			// Reading Length here and in WriteStateStreamToFile requires a stream that reports its
			// length.
			_logger.InfoExt($"SaveState: state {stateId} from user {_userId} optimized {isOptimized} stream length: {stateStream.Length}");
			using (await _currentUserLocker.AcquireWriteLockAsync(stateId)
												  .ConfigureAwait(false))
			{
				string backupPath = null;
				PathUtils.EnsureFolderExists(_userDataPathResolver.GetStateFolderPath(_userId));
				var statePath = EnsureInStateFolder(_userId, _userDataPathResolver.GetStatePath(_userId, stateId, GetStateFileExtension(isOptimized)));
				// Only the file with the requested extension is checked. Saving optimized over an
				// existing plain state counts as new, and the old plain file is deleted after the
				// write.
				var isNewState = !StateExists(stateId, isOptimized);

				try
				{
					// Only the file with the requested extension is backed up; once the new file is
					// written, a file of the state with the other extension is stale and removed,
					// so a plain one cannot shadow a new optimized one in FindStatePath.
					if (!isNewState)
						backupPath = BackupState(stateId, statePath);

					await WriteStateStreamToFile(stateStream, stateId, isOptimized)
						.ConfigureAwait(false);
					// File.Delete does not throw when the other-extension file is absent, so this
					// step is harmless for states stored in one form.
					File.Delete(GetStatePath(_userId, stateId, !isOptimized));

					if (backupPath != null)
						RemoveStateBackup(backupPath);

					// Handlers run while the write lock is still held, before the using block
					// releases it.
					StateChanged?.Invoke(this, new StateChangedEventArgs(_userId, stateId));
				}
				catch (Exception)
				{
					// A failed write of a new state leaves no partial file behind. The original
					// exception is then rethrown unchanged.
					if (backupPath != null)
						RollbackState(stateId, statePath, backupPath);
					else if (isNewState)
						File.Delete(statePath);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns an in-memory copy rewound to position 0. The optimized flag reports which
		/// extension was found. Throws StateNotFoundException when neither file exists.
		/// </summary>
		public Stream GetStateStream(string stateId, out bool optimized)
		{
			var logMsg = $"GetStateStream: state {stateId} from user {_userId}";
			_logger.TraceExt(logMsg);

			using (var readlock = _currentUserLocker.AcquireReadLock(stateId))
			{
				var statePath = FindStatePath(_userId, stateId, out optimized);

				if (statePath == null)
				{
					var msg = $"{logMsg}. State not found";
					_logger.ErrorExt(msg);
					throw new StateNotFoundException(msg, stateId, _userId);
				}

				// The read lock is held until the copy finishes and is released when this using
				// block ends.
				return CreateLockedStream(statePath, readlock);
			}
		}

		private Stream CreateLockedStream(string statePath, IDisposable readlock)
		{
			var memoryStream = new MemoryStream();
			using (var fileStream = File.OpenRead(statePath))
			{
				fileStream.CopyTo(memoryStream);
				memoryStream.Seek(0, SeekOrigin.Begin);
				return memoryStream;
			}
		}

		/// <summary>
		/// No lock is taken, so the answer can change as soon as it is returned.
		/// </summary>
		public bool StateExists(string stateId, out bool optimized)
		{
			var logMsg = $"StateExists: state {stateId} from user {_userId}";
			_logger.TraceExt(logMsg);

			var statePath = FindStatePath(_userId, stateId, out optimized);
			var details = statePath != null ? $"Found state '{statePath}' optimized: {optimized}" : "State not found";
			_logger.TraceExt($"{logMsg}. {details}");
			return statePath != null;
		}

		public bool StateExists(string stateId)
		{
			bool optimized;
			return StateExists(stateId, out optimized);
		}

		/// <summary>
		/// Checks only the file for one extension, unlike the public overloads, which try both.
		/// </summary>
		private bool StateExists(string stateId, bool optimized)
			=> File.Exists(EnsureInStateFolder(_userId, _userDataPathResolver.GetStatePath(_userId, stateId, GetStateFileExtension(optimized))));

		/// <summary>
		/// Returns the value of Md5Utils.ComputeFileId for the found file, or null when the state
		/// is missing. Any failure is wrapped in StateServiceException.
		/// </summary>
		public byte[] GetStateHash(string stateId)
		{
			var logMsg = $"GetStateHash: state {stateId} from user {_userId}";
			_logger.TraceExt(logMsg);
			using (_currentUserLocker.AcquireReadLock(stateId))
			{
				try
				{
					bool optimized;
					var statePath = FindStatePath(_userId, stateId, out optimized);
					if (statePath != null)
						return Md5Utils.ComputeFileId(statePath);

					_logger.WarnExt($"{logMsg}. State not found");
				}
				catch (Exception ex)
				{
					var msg = $"{logMsg}. Exception " + ex.Message;
					_logger.ErrorExt(ex, msg);
					throw new StateServiceException(msg, ex, stateId, _userId);
				}
			}
			return null;
		}

		/// <summary>
		/// A missing state returns false rather than throwing. The file lookup runs before the
		/// write lock is taken.
		/// </summary>
		public bool DeleteState(string stateId)
		{
			var logMsg = $"DeleteState: state {stateId} from user {_userId}";
			_logger.InfoExt(logMsg);

			bool optimized;
			var statePath = FindStatePath(_userId, stateId, out optimized);

			if (statePath == null)
			{
				_logger.WarnExt($"{logMsg}. State not found.");
				return false;
			}

			using (_currentUserLocker.AcquireWriteLock(stateId))
			{
				try
				{
					File.Delete(statePath);
					// A plain file is found first; an optimized file of the same state left beside it goes too.
					File.Delete(GetStatePath(_userId, stateId, true));
					_logger.InfoExt($"{logMsg}. Delete state file.");
					StateChanged?.Invoke(this, new StateChangedEventArgs(_userId, stateId));
					return true;
				}
				catch (Exception ex)
				{
					var msg = $"{logMsg}. File.Delete exception " + ex.Message;
					_logger.ErrorExt(ex, msg);
					throw new StateDeleteException(msg, ex, stateId, _userId);
				}
			}
		}

		/// <summary>
		/// The copy keeps the source's extension, so an optimized source yields an optimized
		/// destination. Locks are taken as the destination write lock first, then the source read
		/// lock.
		/// </summary>
		public void CopyState(string sourceStateId, string destUserId, string destStateId, bool overwrite = false)
		{
			var sourceUserId = _userId;

			var logMsg = $"CopyState: state ${sourceStateId} from user {sourceUserId} to user {destUserId} to state {destStateId} overwrite {overwrite}";
			_logger.InfoExt(logMsg);

			var optimized = false;
			var sourceStatePath = FindStatePath(sourceUserId, sourceStateId, out optimized);

			if (sourceStatePath == null)
			{
				var msg = $"{logMsg}. Source state was not found.";
				_logger.ErrorExt(msg);
				throw new StateCopyException(msg, sourceStateId, sourceUserId, destStateId, destUserId, overwrite);
			}

			PathUtils.EnsureFolderExists(_userDataPathResolver.GetStateFolderPath(destUserId));
			var destStatePath = EnsureInStateFolder(destUserId, _userDataPathResolver.GetStatePath(destUserId, destStateId, GetStateFileExtension(optimized)));

			if (File.Exists(destStatePath) && !overwrite)
			{
				var msg = $"{logMsg}. Destination state already exists but overwrite is set to false.";
				_logger.ErrorExt(msg);
				throw new StateCopyException(msg, sourceStateId, sourceUserId, destStateId, destUserId, overwrite);
			}

			// Happens when copying within the same user to the same state id with overwrite set,
			// which would copy a file onto itself.
			if (sourceStatePath.Equals(destStatePath))
				throw new InvalidOperationException("Source state path is equal destination state path");

			using (GetUserLocker(destUserId).AcquireWriteLock(destStateId))
			using (_currentUserLocker.AcquireReadLock(sourceStateId))
			{
				try
				{
					// With overwrite false, File.Copy throws if the destination appeared after the
					// earlier existence check. That error is wrapped like any other.
					File.Copy(sourceStatePath, destStatePath, overwrite);
					_logger.InfoExt($"{logMsg}. Copied state file");
				}
				catch (Exception ex)
				{
					var msg = $"{logMsg}. File.Copy exception: " + ex.Message;
					_logger.ErrorExt(ex, msg);
					throw new StateCopyException(msg, ex, sourceStateId, sourceUserId, destStateId, destUserId, overwrite);
				}
			}
		}

		public event EventHandler<StateChangedEventArgs> StateChanged;

		/// <summary>
		/// Shared by all instances under the logger name "StatesService".
		/// </summary>
		private  static readonly NLog.ILogger _logger = NLog.LogManager.GetLogger("StatesService");

		/// <summary>
		/// Returns an empty list when the folder is missing. Otherwise the query is lazy and is
		/// evaluated on enumeration. Search is a case-sensitive substring match on the state id.
		/// Skip runs before take, so skip 10 and take 5 yield the 11th to 15th entries in directory
		/// listing order. A state stored in both forms appears twice.
		/// </summary>
		public IEnumerable<StateInfo> GetStateFileInfos(int? take = null, int? skip = null, string search = null)
		{
			var statesFolder = _userDataPathResolver.GetStateFolderPath(_userId);

			if (!Directory.Exists(statesFolder))
				return new List<StateInfo>();

			var directoryInfo = new DirectoryInfo(statesFolder);
			var fileInfos = directoryInfo.GetFilesByExtensions(
					$".{GetStateFileExtension(false)}",
					$".{GetStateFileExtension(true)}"
			);

			var infos = fileInfos.Select(ToStateInfo);

			if (!string.IsNullOrEmpty(search))
			{
				infos = infos.Where(x => x.StateId.Contains(search));
			}

			if (skip.HasValue)
				infos = infos.Skip(skip.Value);

			if (take.HasValue)
				infos = infos.Take(take.Value);

			return infos;
		}

		/// <summary>
		/// The id is the file name minus its last extension, so "abc.sto" gives "abc".
		/// </summary>
		private StateInfo ToStateInfo(FileInfo fileInfo)
		{
			return new StateInfo
			{
				StateId = Path.GetFileNameWithoutExtension(fileInfo.Name),
				LastModified = fileInfo.LastWriteTimeUtc
			};
		}
		/// <summary>
		/// Moves rather than copies, so the state path is empty until the new stream is written.
		/// Throws StateServiceException if the file vanished after the existence check.
		/// </summary>
		private string BackupState(string stateId, string statePath)
		{
			var logMsg = $"BackupState: state {stateId} from user {_userId} statePath '{statePath}'";
			_logger.TraceExt($"{logMsg}. task.Id={Task.CurrentId}");

			if (File.Exists(statePath))
			{
				var backupPath = $"{statePath}{BackupExtension}";
				File.Move(statePath, backupPath);

				_logger.InfoExt($"{logMsg}. Created state backup backupPath='{backupPath}'");

				return backupPath;
			}

			var msg = $"{logMsg}. Failed to create backup for '{statePath}'";
			_logger.ErrorExt(msg);
			throw new StateServiceException(msg, stateId, _userId);
		}

		/// <summary>
		/// Deletes whatever was partly written, then moves the backup back into place. Throws
		/// StateSaveException if the backup is gone, which replaces the original exception in
		/// SaveStateAsync.
		/// </summary>
		private void RollbackState(string stateId, string statePath, string backupPath)
		{
			var logMsg = $"RollbackState: state {stateId} from user {_userId} backupPath='{backupPath}'";
			_logger.InfoExt($"{logMsg}. task.Id={Task.CurrentId}");

			if (!File.Exists(backupPath))
			{
				var msg = $"{logMsg}. Backup file doesn't exist";
				_logger.ErrorExt(msg);
				throw new StateSaveException(msg, stateId, _userId);
			}

			if (File.Exists(statePath))
				File.Delete(statePath);

			File.Move(backupPath, statePath);
		}

		/// <summary>
		/// Does nothing when the backup is already absent.
		/// </summary>
		private void RemoveStateBackup(string backupPath)
		{
			if (File.Exists(backupPath))
			{
				File.Delete(backupPath);

				_logger.InfoExt($"Removed state backup backupPath='{backupPath}'");
			}
		}

		/// <summary>
		/// The caller must pass a stream at position 0. It is not rewound here, and a nonzero
		/// position throws StateSaveException. File.Create truncates any existing file at the path.
		/// </summary>
		private async Task WriteStateStreamToFile(Stream stateStream, string stateId, bool isOptimized)
		{
			var logMsg = $"WriteStateStreamToFile: state {stateId} from user {_userId} optimized {isOptimized} state length {stateStream.Length}";

			var filePath = GetStatePath(_userId, stateId, isOptimized);

			_logger.TraceExt($"{logMsg}. filePath {filePath}");

			if (stateStream.Position != 0)
			{
				var msg = $"{logMsg}. Invalid stateStream position ({stateStream.Position}) before write operation.";
				_logger.Error(msg);
				throw new StateSaveException(msg, stateId, _userId);
			}

			using (var fileStream = File.Create(filePath))
			{
				await stateStream.CopyToAsync(fileStream);
			}

			_logger.TraceExt($"{logMsg}. State stream was written to file");
		}

		private IEnumerable<string> GetPossibleStatePaths(string userId, string stateId)
		{
			yield return GetStatePath(userId, stateId);
			yield return GetStatePath(userId, stateId, true);
		}

		/// <summary>
		/// The plain file wins when both exist. When neither exists, it returns null with
		/// optimizedState set to false.
		/// </summary>
		private string FindStatePath(string userId, string stateId, out bool optimizedState)
		{
			var statePath = GetStatePath(userId, stateId);

			if (File.Exists(statePath))
			{
				optimizedState = false;
				return statePath;
			}

			statePath = GetStatePath(userId, stateId, true);

			if (File.Exists(statePath))
			{
				optimizedState = true;
				return statePath;
			}

			optimizedState = false;
			return null;
		}

		private string GetStatePath(string userId, string stateId, bool optimized = false)
		{
			return GetStatePath(userId, stateId, GetStateFileExtension(optimized));
		}

		/// <summary>
		/// For stateId "abc" and extension "st", this gives "&lt;state folder&gt;/abc.st". A null
		/// or whitespace id throws ArgumentException before any path is built.
		/// </summary>
		private string GetStatePath(string userId, string stateId, string extension)
		{
			var directoryPath = _userDataPathResolver.GetStateFolderPath(userId);

			if (string.IsNullOrWhiteSpace(stateId))
				throw new ArgumentException("Parameter stateId cannot be null or an empty string.");

			return EnsureInStateFolder(userId, Path.Combine(directoryPath, $"{stateId}.{extension}"));
		}

		/// <summary>
		/// Compares full paths case-insensitively against the folder plus a trailing separator. An
		/// id like "../x" therefore throws, and a sibling folder whose name merely starts the same
		/// does not match. The path is returned as given, not in its resolved full form.
		/// </summary>
		private string EnsureInStateFolder(string userId, string path)
		{
			var folder = Path.GetFullPath(_userDataPathResolver.GetStateFolderPath(userId))
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(path);

			if (!fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Parameter stateId must refer to a file inside the state folder.");

			return path;
		}

		/// <summary>
		/// Returned without a dot. GetStateFileInfos adds the dot itself when filtering files.
		/// </summary>
		private string GetStateFileExtension(bool optimized)
		{
			return optimized ? "sto" : "st";
		}

		/// <summary>
		/// Instances built for the same user id ask the provider for the same locker name,
		/// "LocalStateStorage.&lt;userId&gt;".
		/// </summary>
		private IReaderWriterLocker GetUserLocker(string userId)
		{
			return _lockerProvider.GetLocker($"LocalStateStorage.{userId}");
		}
	}
}
