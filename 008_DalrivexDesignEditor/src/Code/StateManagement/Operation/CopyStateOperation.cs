/*
 * Copies one user's state to a destination user and state id by handing the job to the source
 * user's storage, with begin and end log lines around the call. The copy runs synchronously and
 * the returned task is already complete, so an exception is thrown directly to the caller rather
 * than stored in the task.
 */
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class CopyStateOperation : BaseStateOperation {
        public CopyStateOperation(IStateStorageFactory stateStorageFactory) : base(stateStorageFactory) {
        }

        public Task RunAsync(string sourceUserId, string sourceStateId, string destUserId,
            string destStateId,
            bool overwrite) {
            _logger.InfoExt(
                $"CopyStateOperation srcUser: {sourceUserId} srcState: {sourceStateId} destUser: {destUserId} destState: {destStateId} overwrite: {overwrite} begin.");
            try {
                // The overwrite flag is passed on unchanged; what happens when the destination
                // already exists is decided by the storage.
                GetUserStateStorage(sourceUserId).CopyState(sourceStateId, destUserId, destStateId, overwrite);
                return Task.CompletedTask;
            }
            finally {
                _logger.InfoExt(
                    $"CopyStateOperation srcUser: {sourceUserId} srcState: {sourceStateId} destUser: {destUserId} destState: {destStateId} overwrite: {overwrite} end.");
            }
        }
    }
}
