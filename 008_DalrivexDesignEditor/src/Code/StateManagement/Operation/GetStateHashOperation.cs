/*
 * Fetches the stored hash bytes of a state by searching in a fixed order: temp storage, external
 * storage when enabled, the user's storage, then public storage. The first store that reports the
 * state supplies the hash. If no store has it, a StateNotFoundException naming the state and user
 * is thrown. Errors are logged and then rethrown.
 */
using System;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class GetStateHashOperation : BaseStateOperation {
        private readonly ITempStateStorage _tempStateStorage;
        private readonly IExternalStateStorage _externalStateStorage;

        public GetStateHashOperation(ITempStateStorage tempStateStorage, IExternalStateStorage externalStateStorage,IStateStorageFactory stateStorageFactory) 
            : base(stateStorageFactory) {
            _tempStateStorage = tempStateStorage;
            _externalStateStorage = externalStateStorage;
        }

        public async Task<byte[]> RunAsync(string userId, string stateId) {
            _logger.InfoExt($"GetStateHashOperation userId: {userId} stateId: {stateId} begin.");
            try {
                return await GetHash(userId, stateId).ConfigureAwait(false);
            }
            catch (Exception ex) {
                _logger.ErrorExt(ex, $"Exception in GetStateHashOperation.RunAsync: {ex.Message}");
                // A bare throw rethrows the same exception with its stack trace after it has been
                // logged.
                throw;
            }
            finally {
                _logger.InfoExt($"GetStateHashOperation userId: {userId} stateId: {stateId} end.");
            }
        }

        /// <summary>
        /// Temp storage is checked ahead of every other store, so an entry there takes priority
        /// over copies with the same id elsewhere.
        /// </summary>
        private async Task<byte[]> GetHash(string userId, string stateId) {
            if (_tempStateStorage.StateExists(userId, stateId)) {
                return _tempStateStorage.GetStateHash(userId, stateId);
            }

            if (_externalStateStorage.Enabled) {
                var exists = await _externalStateStorage.IsExists(userId, stateId).ConfigureAwait(false);
                if (exists) {
                    return await _externalStateStorage.GetStateHash(userId, stateId).ConfigureAwait(false);
                }
            }

            var userStateStorage = GetUserStateStorage(userId);
            if (userStateStorage.StateExists(stateId)) {
                return userStateStorage.GetStateHash(stateId);
            }
            // Public storage is the last fallback for any user, so a user with no copy of their
            // own still gets the public state's hash.
            var publicStateStorage = GetPublicStateStorage();

            if (publicStateStorage.StateExists(stateId)) {
                return publicStateStorage.GetStateHash(stateId);
            }

            throw new StateNotFoundException("State not found in storage", stateId, userId);
        }
    }
}
