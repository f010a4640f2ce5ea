/*
 * Persists a design state for a user, choosing the input by the runtime type of the
 * SaveStateSource given to RunAsync: an in-memory SpState, a copy in temp state storage, a copy in
 * backup storage, or a raw stream. Object and temp inputs are serialized lazily into full and
 * optimized streams. Every path ends in SaveStateStreamToStorageAsync, which tries external
 * storage first and otherwise writes to public or per-user state storage. After a successful save
 * the temp and backup copies are removed. When an object save fails, the temp state is rolled back
 * by key and the serialized state is written to backup storage.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	public class SaveStateOperation : BaseStateOperation
	{
		private readonly ITempStateStorage _tempStateStorage;

		private readonly IBackupStateStorage _backupStateStorage;

		private readonly IExternalStateStorage _externalStateStorage;

		/// <summary>
		/// Supplies MasterUserId, the StateFileStorageEnabled switch and the StateFileStorage used
		/// for optimized serialization.
		/// </summary>
		private readonly ISpConfiguration _spConfiguration;

		private readonly IFileCache _fileCache;

		private readonly IStateFileSerializer _stateFileSerializer;

		private readonly IProductArtifactsHelper _artifactsHelper;

		public SaveStateOperation(ITempStateStorage tempStateStorage, IBackupStateStorage backupStateStorage, IExternalStateStorage externalStateStorage, ISpConfiguration spConfiguration, IFileCache fileCache, IStateFileSerializer stateFileSerializer, IProductArtifactsHelper artifactsHelper, IStateStorageFactory stateStorageFactory)
			: base(stateStorageFactory)
		{
			_tempStateStorage = tempStateStorage;
			_backupStateStorage = backupStateStorage;
			_externalStateStorage = externalStateStorage;
			_spConfiguration = spConfiguration;
			_fileCache = fileCache;
			_stateFileSerializer = stateFileSerializer;
			_artifactsHelper = artifactsHelper;
		}

		/// <summary>
		/// The type checks run in order, so a subclass of one of these types goes to the first
		/// branch it matches; any other type throws InvalidOperationException. The end line is
		/// logged in finally, so it appears even when the save throws.
		/// </summary>
		public async Task RunAsync(SaveStateSource source)
		{
			try
			{
				_logger.InfoExt($"SaveStateOperation [{source}] begin.");
				// The begin line is written before this check, so a null source still logs begin
				// and end around the ArgumentNullException.
				if (source == null)
				{
					throw new ArgumentNullException("source");
				}
				StateObjectSaveSource stateObjectSaveSource;
				if (source is StateObjectSaveSource)
				{
					stateObjectSaveSource = (StateObjectSaveSource)source;
					await SaveStateFromObject(stateObjectSaveSource.UserId, stateObjectSaveSource.StateId, stateObjectSaveSource.State, stateObjectSaveSource.TempStateRollbackKey).ConfigureAwait(false);
					return;
				}
				if (source is TempStateStorageSaveSource)
				{
					TempStateStorageSaveSource tempStateStorageSaveSource = (TempStateStorageSaveSource)source;
					await SaveStateFromTempFile(tempStateStorageSaveSource.UserId, tempStateStorageSaveSource.StateId).ConfigureAwait(false);
					return;
				}
				if (source is BackupStateStorageSaveSource)
				{
					BackupStateStorageSaveSource backupStateStorageSaveSource = (BackupStateStorageSaveSource)source;
					await SaveStateFromBackupFile(backupStateStorageSaveSource.UserId, backupStateStorageSaveSource.StateId).ConfigureAwait(false);
					return;
				}
				if (source is StateStreamSaveSource)
				{
					StateStreamSaveSource src = (StateStreamSaveSource)source;
					// The caller's stream serves as both the full and the optimized stream and is
					// read from its current position; nothing here disposes it.
					await SaveStateStreamToStorageAsync(src.UserId, src.StateId, () => src.Stream, () => src.Stream, src.Optimized).ConfigureAwait(false);
					return;
				}
				throw new InvalidOperationException($"Unexpected type of SaveStateSource {source.GetType()}");
			}
			finally
			{
				_logger.InfoExt($"SaveStateOperation [{source}] end.");
			}
		}

		/// <summary>
		/// Hires and proof cache entries for the state are cleared before saving. If anything
		/// throws and a rollback key was given, temp storage is rolled back to that key before the
		/// exception is rethrown.
		/// </summary>
		private async Task SaveStateFromObject(string userId, string stateId, SpState state, string tempStateRollbackKey)
		{
			try
			{
				_logger.TraceExt("Removing cached state artifacts...");
				RemoveCachedStateArtifacts(userId, stateId, state);
				_logger.TraceExt("Removing cached state artifacts done");
				_logger.InfoExt("Save state task created");
				await CreateSaveStateTask(userId, state, stateId, tempStateRollbackKey).ConfigureAwait(false);
				_logger.InfoExt("Save state task finished");
			}
			catch (Exception)
			{
				if (tempStateRollbackKey != null)
				{
					_logger.Error("Rollback state...");
					_tempStateStorage.RollbackState(userId, stateId, tempStateRollbackKey);
					_logger.Error("Rollback state done");
				}
				throw;
			}
		}

		/// <summary>
		/// No optimized getter is passed and the flag is false, so the full backup stream is what
		/// gets stored. The stream is disposed before the backup is removed, and the backup is
		/// removed only when the save did not throw.
		/// </summary>
		private async Task SaveStateFromBackupFile(string userId, string stateId)
		{
			try
			{
				Stream stateStream = await _backupStateStorage.GetState(userId, stateId).ConfigureAwait(false);
				try
				{
					await SaveStateStreamToStorageAsync(userId, stateId, () => stateStream, null, false).ConfigureAwait(false);
				}
				finally
				{
					stateStream?.Dispose();
				}
				_backupStateStorage.RemoveState(userId, stateId);
			}
			catch (Exception ex)
			{
				_logger.ErrorExt(ex, "Exception while executing Save state task for delayed state.");
				throw;
			}
		}

		private async Task SaveStateFromTempFile(string userId, string stateId)
		{
			_logger.InfoExt($"SaveStateFromTempFile Save state task userId {userId} stateId {stateId} start");
			try
			{
				SpState spState = _tempStateStorage.GetState(userId, stateId, false);
				// A missing temp state is logged with the task id, then thrown; the catch below
				// logs it again before rethrowing.
				if (spState == null)
				{
					_logger.ErrorExt(string.Format("State not found in temp state storage! userId = {0}, stateId = {1} Task.Id={2}", userId, stateId, Task.CurrentId));
					throw new Exception($"State not found in temp state storage! userId = {userId}, stateId = {stateId}");
				}
				_logger.TraceExt($"QueueSaveStateTask have got (userId={userId}, stateId={stateId}) from TempStateStorage. Task.Id={Task.CurrentId}");
				string taskLogKey = $"(userId={userId}, stateId={stateId}) Task.Id={Task.CurrentId}";
				await SaveStateToStorageAsync(userId, stateId, spState, taskLogKey).ConfigureAwait(false);
				_logger.TraceExt($"QueueSaveStateTask will remove (userId={userId}, stateId={stateId}) from TempStateStorage. Task.Id={Task.CurrentId}");
				// The temp copy is removed only after the storage save returned, and any leftover
				// backup for the same state goes too.
				_tempStateStorage.RemoveState(userId, stateId);
				if (_backupStateStorage.IsStateExists(userId, stateId))
				{
					_backupStateStorage.RemoveState(userId, stateId);
				}
			}
			catch (Exception e)
			{
				_logger.ErrorExt(e, "Exception while executing Save state task for delayed state.");
				throw;
			}
			finally
			{
				_logger.InfoExt($"SaveStateFromTempFile Save state task userId {userId} stateId {stateId} end");
			}
		}

		/// <summary>
		/// The state is serialized in full form first so a backup exists if the save fails. On
		/// failure the temp state is rolled back when a key exists, the serialized copy goes to
		/// backup storage, and the original exception is not rethrown. The temp-state backup for
		/// the key is discarded in finally either way.
		/// </summary>
		private async Task CreateSaveStateTask(string userId, SpState state, string stateId, string tempStateRollbackKey)
		{
			Stream backupStateStream = GetSerializedStateStream(state, optimized: false);
			try
			{
				string taskLogKey = $"(userId={userId}, stateId={stateId}) Task.Id={Task.CurrentId}";
				await SaveStateToStorageAsync(userId, stateId, state, taskLogKey).ConfigureAwait(false);
				_logger.TraceExt(taskLogKey + " will remove state from TempStateStorage");
				_tempStateStorage.RemoveState(userId, stateId);
				if (_backupStateStorage.IsStateExists(userId, stateId))
				{
					_backupStateStorage.RemoveState(userId, stateId);
				}
			}
			catch (Exception)
			{
				if (tempStateRollbackKey != null)
				{
					_tempStateStorage.RollbackState(userId, stateId, tempStateRollbackKey);
				}
				await _backupStateStorage.BackupState(userId, stateId, backupStateStream);
			}
			finally
			{
				if (tempStateRollbackKey != null)
				{
					_tempStateStorage.RemoveStateBackup(tempStateRollbackKey);
				}
			}
		}

		/// <summary>
		/// Each form is serialized at most once, and only if the storage path asks for it; both
		/// cached streams are disposed in finally. The optimized getter is used only when
		/// StateFileStorageEnabled is true.
		/// </summary>
		private async Task SaveStateToStorageAsync(string userId, string stateId, SpState state, string taskLogKey)
		{
			Stream fullStateStream = null;
			Stream optimizedStateStream = null;
			try
			{
				// Each call returns a new MemoryStream copy of the cached full serialization,
				// rewound to 0. Repeated calls, for example an external push followed by a local
				// save, therefore each start at the beginning.
				Func<Stream> getFullStateStream = () =>
				{
					if (fullStateStream == null)
					{
						fullStateStream = GetSerializedStateStream(state, optimized: false);
					}
					fullStateStream.Seek(0L, SeekOrigin.Begin);
					MemoryStream memoryStream = new MemoryStream();
					fullStateStream.CopyTo(memoryStream);
					memoryStream.Seek(0L, SeekOrigin.Begin);
					return memoryStream;
				};
				// Unlike the full getter, this returns the cached stream itself after rewinding
				// it, so every call yields the same instance, which the finally below disposes.
				Func<Stream> getOptimizedStateStream = () =>
				{
					if (optimizedStateStream == null)
					{
						optimizedStateStream = GetSerializedStateStream(state, optimized: true);
					}
					optimizedStateStream.Seek(0L, SeekOrigin.Begin);
					return optimizedStateStream;
				};
				await SaveStateStreamToStorageAsync(userId, stateId, getFullStateStream, getOptimizedStateStream, _spConfiguration.StateFileStorageEnabled).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				_logger.ErrorExt(string.Format("{0} failed to save state. Exception message={1}", taskLogKey, ex.Message));
				throw;
			}
			finally
			{
				fullStateStream?.Dispose();
				optimizedStateStream?.Dispose();
			}
		}

		/// <summary>
		/// When external storage is enabled, the full stream is pushed first; only a false result,
		/// or disabled external storage, leads to the local save. Example: with optimizedState true
		/// and an optimized getter, the local save stores the optimized stream flagged as
		/// optimized; with a null getter the full stream is used.
		/// </summary>
		private async Task SaveStateStreamToStorageAsync(string userId, string stateId, Func<Stream> getFullStateStream, Func<Stream> getOptimizedStateStream, bool optimizedState)
		{
			bool savedExternally = false;
			if (_externalStateStorage.Enabled)
			{
				string taskLogKey = string.Format("(userId={0}, stateId={1}) Task.Id={2}", userId, stateId, Task.CurrentId);
				_logger.TraceExt("External saving state started. " + taskLogKey);
				bool pushed = await _externalStateStorage.PushState(getFullStateStream(), userId, stateId).ConfigureAwait(false);
				savedExternally = pushed;
				_logger.TraceExt("External saving state completed. " + taskLogKey);
			}
			if (!savedExternally)
			{
				Stream stream = ((optimizedState && getOptimizedStateStream != null) ? getOptimizedStateStream() : getFullStateStream());
				// The master user's states go to public storage and every other user's to their
				// own storage; both lookups come from the base operation.
				await ((userId == _spConfiguration.MasterUserId) ? GetPublicStateStorage() : GetUserStateStorage(userId)).SaveStateAsync(stream, stateId, optimizedState).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Optimized serialization hands the configured StateFileStorage to the serializer, while
		/// full serialization passes null. The stream is rewound so readers start at the beginning.
		/// </summary>
		private Stream GetSerializedStateStream(SpState state, bool optimized)
		{
			ISerializableStorage dataStorage = (optimized ? _spConfiguration.StateFileStorage : null);
			MemoryStream memoryStream = new MemoryStream();
			_stateFileSerializer.Serialize(state, memoryStream, dataStorage);
			memoryStream.Seek(0L, SeekOrigin.Begin);
			return memoryStream;
		}

		/// <summary>
		/// Chooses the data storage the same way GetSerializedStateStream does and also passes the
		/// optimized flag to the deserializer.
		/// </summary>
		private SpState LoadStateFromStream(Stream stateStream, bool optimizedState)
		{
			ISerializableStorage dataStorage = (optimizedState ? _spConfiguration.StateFileStorage : null);
			return (SpState)_stateFileSerializer.Deserialize(stateStream, dataStorage, optimizedState);
		}

		/// <summary>
		/// Removes every cached file whose name starts with the hires or proof prefix that the
		/// artifacts helper builds for this user and state.
		/// </summary>
		private void RemoveCachedStateArtifacts(string userId, string stateId, State state)
		{
			_logger.TraceExt(string.Format("userId={0}, stateId={1}, task.Id={2}", userId, stateId, Task.CurrentId));
			_fileCache.RemoveFilesWithPrefix(_artifactsHelper.GetHiresStoragePrefix(userId, stateId));
			_fileCache.RemoveFilesWithPrefix(_artifactsHelper.GetProofStoragePrefix(userId, stateId));
		}
	}
}
