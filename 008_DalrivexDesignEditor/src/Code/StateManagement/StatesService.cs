/*
 * Runs loading, saving, existence checks, copying and deleting of user design states by creating
 * operation objects from a factory and running them. Saves go through one shared TaskQueue whose
 * keys come from GetTaskId, so that loads, deletes and newer saves of the same state can wait for
 * or cancel the older task. A save runs a pre-save step inline, then queues the actual write. A
 * load first looks in the user's own storage and then falls back to the master user's public
 * storage. QueueDelayedSaveStateTasks can run once per instance; it queues saves for states left
 * in temp storage, then for states in backup storage.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignEditor.Code.StateManagement.Operation;
using Dalrivex.DesignEditor.Code.Controllers;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.ServiceFactory;
using NLog;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class StatesService: IStatesService
    {
        private static readonly NLog.Logger _logger = LogManager.GetLogger("StatesService");
        private readonly ITempStateStorage _tempStateStorage;
        private readonly IBackupStateStorage _backupStateStorage;
        private readonly IStateOperationFactory _stateOperationFactory;
        /// <summary>
        /// Shared by every save path. Its keys have the form "{userId}_{stateId}.st", and the
        /// number of tasks it runs at once is capped by configuration.
        /// </summary>
        private readonly TaskQueue _saveStateTaskQueue;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IStateStorageFactory _stateStorageFactory;
        /// <summary>
        /// Upper bound on the length of a state id. ValidateStateName uses it both for the explicit
        /// length check and as the regex quantifier limit.
        /// </summary>
        private readonly int _stateIdLengthLimit = 36;
        /// <summary>
        /// Set on the first call to QueueDelayedSaveStateTasks and never reset, so any later call
        /// throws.
        /// </summary>
        private bool _saveStateTasksQueued;

        public StatesService(ITempStateStorage tempStorage, IBackupStateStorage backupStateStorage, 
            ISpConfiguration spConfiguration, 
            ITaskFactoryProvider taskFactoryProvider, 
            IStateStorageFactory stateStorageFactory,
            IStateOperationFactory stateOperationFactory)
        {
            _tempStateStorage = tempStorage;
            _backupStateStorage = backupStateStorage;
            _stateOperationFactory = stateOperationFactory;
            _spConfiguration = spConfiguration;
            _stateStorageFactory = stateStorageFactory;
            // A default of 4 concurrent state IO tasks applies when MaxConcurrentStateIOTasks is
            // null.
            _saveStateTaskQueue = new TaskQueue("SaveState", _spConfiguration.MaxConcurrentStateIOTasks ?? 4, taskFactoryProvider);
        }

        public async Task QueueDelayedSaveStateTasks()
        {
            if (_saveStateTasksQueued)
            {
                _logger.ErrorExt("Save state tasks queued already");
                throw new InvalidOperationException("Save state tasks queued already");
            }

            // The flag is set before the first await, so a second call made while the first is
            // still running also hits the guard.
            _saveStateTasksQueued = true;

            _logger.InfoExt("QueueDelayedSaveStateTasks start");

            // Temp-storage states are handled completely before backup states. Each await covers
            // the enqueue call for every state in that group.
            await SaveStatesFromTempFiles().ConfigureAwait(false);

            _logger.TraceExt("QueueDelayedSaveStateTasks SaveStatesFromBackupFiles");
            await SaveStatesFromBackupFiles().ConfigureAwait(false);

            _logger.InfoExt("QueueDelayedSaveStateTasks end");
        }

        public IEnumerable<StateInfo> GetStateFileInfos(string userId, int? take = null, int? skip = null, string search = null)
        {
            // A new per-user storage is created on every call. The take, skip and search values
            // pass through unchanged for paging and filtering.
            var storage = GetUserStateStorage(userId);
            return storage.GetStateFileInfos(take, skip, search);
        }

        public async Task<LoadStateResult> LoadStateAsync(string userId, string stateId)
        {
            _logger.TraceExt($"userId={userId}, stateId={stateId}, masterUserProduct=unassigned");
            // Both existence checks start before either one is awaited, so they run concurrently.
            // The public result is read only when the user's own state is missing.
            var stateExistsTask = StateExistsAsync(userId, stateId);
            var publicStateExistsTask = PublicStateExistsAsync(stateId);
            var result = await stateExistsTask.ConfigureAwait(false);
            if (result.Exists)
            {
                // The result is flagged as a master user product only when the caller is the
                // master user. For example, if userId equals MasterUserId, the flag is true.
                var masterUserProduct = userId == _spConfiguration.MasterUserId;
                var state = await LoadStateAsync(userId, stateId, false).ConfigureAwait(false);
                return new LoadStateResult()
                {
                    State = state,
                    MasterUserProduct = masterUserProduct
                };
            }

            var publicExists = await publicStateExistsTask.ConfigureAwait(false);
            if (publicExists)
            {
                // Public states are read under the master user's id, with usePublicStorage set to
                // true.
                var state = await LoadStateAsync(_spConfiguration.MasterUserId, stateId, true).ConfigureAwait(false);
                return new LoadStateResult()
                {
                    State = state,
                    MasterUserProduct = true
                };
            }

            throw new StateNotFoundException($"State not found (userId: {userId}, stateId: {stateId})", stateId, userId);
        }

        public async Task<SpState> LoadStateAsync(string userId, string stateId, bool usePublicStorage)
        {
            string loadStateMsg = $"LoadState: state {stateId} from user {userId} usePublicStorage {usePublicStorage}";
            try
            {
                _logger.TraceExt($"{loadStateMsg}, waiting for previous save operation to complete.");
                // Waits for any queued save with the same key, so that a load issued right after
                // SaveStateAsync reads the finished write.
                await WaitSaveStateTasks(userId, stateId).ConfigureAwait(false);

                _logger.TraceExt($"{loadStateMsg}, begin.");
                var operation = _stateOperationFactory.CreateLoadStateOperation();


                return await operation.RunAsync(userId, stateId, usePublicStorage).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Every failure is logged with its exception and rethrown as
                // StateNotFoundException, including failures from the wait or from the load
                // operation.
                string errorMessage = $"{loadStateMsg}. State file not found!";
                _logger.ErrorExt(ex, errorMessage);
                throw new StateNotFoundException(errorMessage, stateId, userId);
            }
            finally
            {
                _logger.TraceExt($"{loadStateMsg} end.");

            }
        }

        /// <summary>
        /// Runs the hash operation directly. Its begin and end are both logged at Info level, even
        /// when the operation throws.
        /// </summary>
        public async Task<byte[]> GetStateHashAsync(string userId, string stateId)
        {
            var logMsg = $"Get hash for user: {userId} state: {stateId}";
            _logger.InfoExt($"{logMsg} begin.");
            try
            {
                var operation = _stateOperationFactory.CreateGetStateHashOperation();
                return await operation.RunAsync(userId, stateId).ConfigureAwait(false);
            }
            finally
            {
                _logger.InfoExt($"{logMsg} end.");
            }
        }

        /// <summary>
        /// Uses asynchronous mode, so the id is returned once the save has been queued, not once it
        /// has been written.
        /// </summary>
        public Task<string> SaveStateAsync(string userId, SpState state, string stateId = null)
        {
            return SaveStateAsync(userId, state, stateId, false);
        }

        public async Task<string> SaveStateAsync(string userId, SpState state, string stateId, bool saveSynchronously)
        {
            _logger.InfoExt($"(userId={userId}, state={state}, stateId={stateId}) Task.Id={Task.CurrentId}");
            // A null id is replaced by a generated one, which is validated like any other. An
            // empty string is not replaced here and fails validation, whereas
            // SaveStateFromStreamAsync generates an id for empty or whitespace ids.
            if (stateId == null)
            {
                stateId = State.GenerateId();
            }
            ValidateStateName(userId, stateId);

            string taskId = GetTaskId(userId, stateId);
            // Cancels and waits out any pending save of the same state, so the new save takes its
            // place in the queue.
            await _saveStateTaskQueue.CancelAndWaitAsync(taskId).ConfigureAwait(false);

            try
            {
                PreSaveStateOperation preSaveOp = _stateOperationFactory.CreatePreSaveStateOperation();
                var saveOpSrc = new StateObjectSaveSource(userId, stateId, state);
                // The pre-save step runs inline before anything is queued. The rollback key it
                // returns is stored on the same source object that the queued save operation
                // receives.
                saveOpSrc.TempStateRollbackKey = await preSaveOp.RunAsync(saveOpSrc).ConfigureAwait(false);

                var saveStateOp = _stateOperationFactory.CreateSaveStateOperation();
                // This is built from the same inputs as taskId, so it is the same key.
                string taskKey = GetTaskId(userId, stateId);
                var saveStateTask = EnqueueSaveOperation(taskKey, saveStateOp, saveOpSrc);

                // Synchronous mode waits first for the task returned by the enqueue, then for
                // every queued task whose key equals taskId.
                if (saveSynchronously)
                {
                    _logger.TraceExt($"SaveSynchronously enabled. Waiting for save state task to complete.");
                    await saveStateTask.ConfigureAwait(false);

                    await _saveStateTaskQueue.WaitAllAsync(x => x == taskId).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"(userId={userId}, stateId={stateId}) Task.Id={Task.CurrentId} Failed to add state to TempStateStorage. Exception message={ex.Message}");
                // Any failure, whether from the cancel-free section, the pre-save step or (in
                // synchronous mode) the save itself, becomes an HTTP response exception that
                // carries only the message text.
                throw ControllerHelper.CreateHttpResponseException(ex.Message);
            }
            finally
            {
                _logger.TraceExt("SaveState done");
            }
            // When stateId was null, this is the newly generated id.
            return stateId;
        }

        public async Task WaitAllSaveStateTasksAsync()
        {
            _logger.TraceExt("Waiting while all tasks will be completed");
            await _saveStateTaskQueue.WaitAllAsync().ConfigureAwait(false);
            _logger.TraceExt("All tasks were completed");
        }

        public async Task WaitAllSaveStateTasksAsync(string userId)
        {
            _logger.TraceExt($"WaitAllSaveStateTasks was called with userId={userId}");
            // Tasks are selected by key prefix, because every key begins with the user id followed
            // by an underscore.
            await _saveStateTaskQueue.WaitAllAsync(s => s.StartsWith(userId)).ConfigureAwait(false);
            _logger.TraceExt($"All tasks for user {userId} were completed");
        }

        public async Task<StateExistsResult> StateExistsAsync(string userId, string stateId, bool checkTempStorage = true)
        {
            // Checks the user's own storage, plus temp storage unless the caller turns that off.
            // IsOptimized is copied from the operation result.
            var checkStateExistsOp = _stateOperationFactory.CreateCheckStateExistsOperation();
            var checkStateExistsOpParams = new CheckStateExistsOperationParams
            {
                UserId = userId,
                StateId = stateId,
                CheckUserStorage = true,
                CheckTempStorage = checkTempStorage
            };
            var result = await checkStateExistsOp.RunAsync(checkStateExistsOpParams).ConfigureAwait(false);
            return new StateExistsResult { Exists = result.Result, IsOptimized = result.IsOptimized };
        }

        public async Task<bool> PublicStateExistsAsync(string stateId, bool checkTempStorage = true)
        {
            var checkStateExistsOp = _stateOperationFactory.CreateCheckStateExistsOperation();
            // No UserId is set; only public storage is searched, plus temp storage when requested.
            var checkStateExistsOpParams = new CheckStateExistsOperationParams
            {
                StateId = stateId,
                CheckPublicStorage = true,
                CheckTempStorage = checkTempStorage
            };
            var result = await checkStateExistsOp.RunAsync(checkStateExistsOpParams).ConfigureAwait(false);
            return result.Result;
        }

        public async Task<Stream> GetStateStreamAsync(string userId, string stateId)
        {
            var op = _stateOperationFactory.CreateGetStateStreamOperation();
            return await op.RunAsync(userId, stateId).ConfigureAwait(false);
        }

        public async Task<bool> DeleteStateAsync(string userId, string stateId)
        {
            _logger.Info($"Delete state {stateId} of user {userId}...");
            // Any pending save of this state is cancelled first, so it cannot write the state back
            // after the delete.
            await _saveStateTaskQueue.CancelAndWaitAsync(GetTaskId(userId, stateId)).ConfigureAwait(false);
            var op = _stateOperationFactory.CreateDeleteStateOperation();
            var result = await op.RunAsync(userId, stateId).ConfigureAwait(false);
            _logger.Info($"Delete state {stateId} of user {userId} done. Result: {result}");
            return result;
        }

        public async Task CopyStateAsync(string sourceUserId, string sourceStateId, string destUserId, string destStateId, bool overwrite = false)
        {
            _logger.Info($"Copy state {sourceStateId} from user {sourceUserId} to state '{destStateId}' to user '{destUserId}' overwrite: {overwrite}...");
            // Copy does not touch the save queue. It runs the copy operation and logs before and
            // after.
            var op = _stateOperationFactory.CreateCopyStateOperation();

            await op.RunAsync(sourceUserId, sourceStateId, destUserId, destStateId, overwrite).ConfigureAwait(false);
            _logger.Info($"Copy state {sourceStateId} from user {sourceUserId} to state '{destStateId}' to user '{destUserId}' overwrite: {overwrite} done.");
        }

        public async Task<string> SaveStateFromStreamAsync(string userId, string stateId, Stream stream, bool optimized)
        {
            // An empty or whitespace id gets a generated id without validation. Any other id must
            // pass ValidateStateName.
            if (string.IsNullOrWhiteSpace(stateId))
            {
                stateId = State.GenerateId();
            }
            else
            {
                ValidateStateName(userId, stateId);
            }
            _logger.InfoExt($"Saving state '{stateId}' to user '{userId}'");
            // A queued save of the same state is cancelled first, so it cannot overwrite the
            // stream data later.
            await _saveStateTaskQueue.CancelAndWaitAsync(GetTaskId(userId, stateId)).ConfigureAwait(false);
            try
            {
                var saveOperation = _stateOperationFactory.CreateSaveStateOperation();
                var saveSource = new StateStreamSaveSource(userId, stateId, stream, optimized);
                // Unlike SaveStateAsync, this save runs inline rather than through the queue.
                await saveOperation.RunAsync(saveSource).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt($"Failed to save state '{stateId}' from stream to user '{userId}'. Error: '{ex.Message}'");
                // The original error is kept as the inner exception of CreateStateException.
                throw new CreateStateException("Failed to save state from stream.", ex);
            }
            return stateId;
        }

        private IStateStorage GetUserStateStorage(string userId)
        {
            // A new storage object comes from the factory on every call.
            return _stateStorageFactory.CreateUserStorage(userId);
        }

        private async Task WaitSaveStateTasks(string userId, string stateId)
        {
            string taskKey = GetTaskId(userId, stateId);
            // Uses the overload that takes a key string, matching tasks queued under the same user
            // and state.
            await _saveStateTaskQueue.WaitAllAsync(taskKey).ConfigureAwait(false);
        }

        private async Task SaveStatesFromTempFiles()
        {
            // Each entry's key is passed on as the user id and its value as the state id when the
            // save source is built.
            var delayedTempStates = _tempStateStorage.GetDelayedTempStates();

            _logger.InfoExt($"QueueDelayedSaveStateTasks found {delayedTempStates.Length} delayed temp states.");
            foreach (var delayedTempState in delayedTempStates)
            {
                var id = delayedTempState.Key;
                var tempFilePath = delayedTempState.Value;

                _logger.InfoExt($"QueueDelayedSaveStateTasks add save state task userId: {id} stateId {tempFilePath} ");

                // Only the enqueue is awaited here; the queued save itself runs on the task queue.
                await SaveStateFromTempStorage(id, tempFilePath).ConfigureAwait(false);
            }
        }

        private Task SaveStateFromTempStorage(string userId, string stateId)
        {
            var saveOperation = _stateOperationFactory.CreateSaveStateOperation();
            var source = new TempStateStorageSaveSource(userId, stateId);
            string taskKey = GetTaskId(userId, stateId);

            // Uses the same key as direct saves, so a later SaveStateAsync or delete of this state
            // cancels the recovered save.
            return EnqueueSaveOperation(taskKey, saveOperation, source);
        }

        private Task EnqueueSaveOperation(string id, SaveStateOperation saveOperation, SaveStateSource source)
        {
            // The operation is wrapped in a lambda so that the queue decides when it starts. The
            // returned task is whatever AddTask returns.
            Func<Task> action = async () => await saveOperation.RunAsync(source).ConfigureAwait(false);
            return _saveStateTaskQueue.AddTask(id, action);
        }

        private async Task SaveStatesFromBackupFiles()
        {
            // Each pair holds the user id as its key and the state id as its value.
            foreach (var pair in _backupStateStorage.GetStates())
            {
                var userId = pair.Key;
                var stateId = pair.Value;
                await SaveStateFromBackupFile(userId, stateId).ConfigureAwait(false);
            }
        }

        private Task SaveStateFromBackupFile(string userId, string stateId)
        {
            var saveOperation = _stateOperationFactory.CreateSaveStateOperation();
            string taskKey = GetTaskId(userId, stateId);

            var source = new BackupStateStorageSaveSource(userId, stateId);
            return EnqueueSaveOperation(taskKey, saveOperation, source);
        }

        /// <summary>
        /// For example, user "u1" and state "abc" give the key "u1_abc.st".
        /// </summary>
        private static string GetTaskId(string userId, string stateId)
        {
            return $"{userId}_{stateId}.st";
        }

        private void ValidateStateName(string userId, string overwriteStateId)
        {
            if (string.IsNullOrEmpty(overwriteStateId))
            {
                throw new ValidationException("State name cannot be empty");
            }

            // Ids longer than the limit get their own error message, instead of the generic
            // pattern failure below.
            if (overwriteStateId.Length > _stateIdLengthLimit)
            {
                throw new ValidationException($"State name length cannot be more than {_stateIdLengthLimit}");
            }

            // With a limit of 36, this becomes ^[a-zA-Z\d_\-]{1,36}$. The doubled braces produce
            // literal braces inside the interpolated string.
            var pattern = $"^[a-zA-Z\\d_\\-]{{1,{_stateIdLengthLimit}}}$";
            var match = Regex.Match(overwriteStateId, pattern);

            var invalidPathChars = Path.GetInvalidFileNameChars();
            // "my-state_1" passes; "my state" fails because of the space. The invalid file name
            // character check is applied on top of the regex.
            if (!match.Success || overwriteStateId.Any(c => invalidPathChars.Contains(c)))
            {
                throw new ValidationException("State name is incorrect. You must use only letters, numbers, underscores and dashes.");
            }
        }

    }
}
