/*
 * Deletes a user's state from external storage, when that is enabled, and from the user's own
 * storage, with begin and end log lines around the work.
 */
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.ServiceFactory;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class DeleteStateOperation : BaseStateOperation {
        private readonly IExternalStateStorage _externalStateStorage;
        public DeleteStateOperation(IExternalStateStorage externalStateStorage, IStateStorageFactory stateStorageFactory) : base(stateStorageFactory) {
            _externalStateStorage = externalStateStorage;
        }

        public async Task<bool> RunAsync(string userId, string stateId) {
            _logger.InfoExt($"DeleteStateOperation userId: {userId} stateId: {stateId} begin.");
            try {
                var deletedExternalState = false;
                if (_externalStateStorage.Enabled) {
                    // A delete is sent to external storage only when that store reports the state.
                    var exists = await _externalStateStorage.IsExists(userId, stateId).ConfigureAwait(false);
                    if (exists) {
                        deletedExternalState = await _externalStateStorage.DeleteStateAsync(userId, stateId).ConfigureAwait(false);
                    }
                }
                // The user storage delete is evaluated first, so it runs every time, even after an
                // external delete. The result is true if either store removed the state. Example:
                // external true and user storage false gives true.
                return GetUserStateStorage(userId).DeleteState(stateId) || deletedExternalState;
            }
            finally {
                _logger.InfoExt($"DeleteStateOperation userId: {userId} stateId: {stateId} end.");
            }
        }
    }
}
