/*
 * Opens a stream of a state's stored data. It reads from external storage when that store is
 * enabled and holds the state, and otherwise from the user's own storage. Errors are logged and
 * rethrown, and the caller must dispose the returned stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class GetStateStreamOperation : BaseStateOperation {
        private readonly IExternalStateStorage _externalStateStorage;

        public GetStateStreamOperation(IExternalStateStorage externalStateStorage,IStateStorageFactory stateStorageFactory) : base(stateStorageFactory) {
            _externalStateStorage = externalStateStorage;
        }

        public async Task<Stream> RunAsync(string userId, string stateId) {
            _logger.InfoExt($"GetStateStreamOperation userId: {userId} stateId: {stateId} begin.");
            try {
                bool isOptimized;
                if (_externalStateStorage.Enabled) {
                    var exists = await _externalStateStorage.IsExists(userId, stateId).ConfigureAwait(false);
                    if (exists) {
                        return await _externalStateStorage.PullState(userId, stateId).ConfigureAwait(false);
                    }
                }
                // The optimized flag reported by user storage is dropped here. Public, temp and
                // backup storage are never consulted.
                return GetUserStateStorage(userId).GetStateStream(stateId, out isOptimized);
            }
            catch (Exception ex) {
                _logger.ErrorExt(ex, $"Exception in GetStateStreamOperation.RunAsync: {ex.Message}");
                throw;
            }
            finally {
                _logger.InfoExt($"GetStateStreamOperation userId: {userId} stateId: {stateId} end.");
            }
        }
    }
}
