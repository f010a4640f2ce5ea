/*
 * Saves a state into temporary storage. If a state with the same ids already exists, it is backed
 * up first. The task's result is the backup id, or null when no state existed. If adding the state
 * fails after a backup was made, the temp state is rolled back to that backup and the exception is
 * rethrown.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.DesignEditor.Code.StateManagement.Operation;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class PreSaveStateOperation
    {
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetLogger("StatesService");
        private readonly ITempStateStorage _tempStateStorage;

        public PreSaveStateOperation(ITempStateStorage tempStateStorage)
        {
            _tempStateStorage = tempStateStorage;
        }

        public Task<string> RunAsync(StateObjectSaveSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source), @"Source must be not null.");
            }

            _logger.InfoExt($"PreSaveStateOperation {source} begin.");
            try
            {
                // The work runs synchronously on the calling thread, and the result is wrapped in
                // a completed task. An exception from SaveState is thrown directly, not stored in
                // a faulted task.
                return Task.FromResult(SaveState(source.UserId, source.StateId, source.State));
            }
            finally
            {
                _logger.InfoExt($"PreSaveStateOperation {source} end.");
            }
        }

        private string SaveState(string userId, string stateId, Code.Model.SpState state)
        {
            // Stays null until BackupState succeeds, so a failure inside BackupState itself
            // triggers no rollback.
            string backupId = null;
            try
            {
                if (_tempStateStorage.StateExists(userId, stateId))
                {
                    _logger.TraceExt("state already exists in temp state storage creating backup...");
                    backupId = _tempStateStorage.BackupState(userId, stateId);
                    _logger.TraceExt("creating backup done");
                }

                _logger.TraceExt("Adding state to temp state storage...");
                _tempStateStorage.AddState(userId, stateId, state);
                _logger.TraceExt("Adding state to temp state storage done");

                // The backup is not removed here; the caller receives its id.
                return backupId;
            }
            catch (Exception)
            {
                if (backupId != null)
                {
                    _logger.Error("Rollback state...");
                    _tempStateStorage.RollbackState(userId, stateId, backupId);
                    _logger.Error("Rollback state done");
                }

                throw;
            }
        }
    }
}
