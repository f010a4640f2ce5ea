/*
 * Loads a state object by trying external storage, then temp storage, then backup storage, and
 * last either the public storage or the user's storage. Streams from external, backup and
 * persistent stores are read by the state file serializer. Only a stream flagged as optimized is
 * read with the configured state file storage. Errors are logged and rethrown, and when no store
 * has the state the thrown exception records whether public storage was searched.
 */
using System;
using System.IO;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignEditor.ServiceFactory;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Storage;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class LoadStateOperation : BaseStateOperation {
        private readonly ITempStateStorage _tempStateStorage;
        private readonly IBackupStateStorage _backupStateStorage;
        private readonly IExternalStateStorage _externalStateStorage;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IStateFileSerializer _stateFileSerializer;

        public LoadStateOperation(ITempStateStorage tempStateStorage, IBackupStateStorage backupStateStorage, IExternalStateStorage externalStateStorage,
        ISpConfiguration spConfiguration, IStateFileSerializer stateFileSerializer, IStateStorageFactory stateStorageFactory) 
            : base(stateStorageFactory) {
            _tempStateStorage = tempStateStorage;
            _backupStateStorage = backupStateStorage;
            _externalStateStorage = externalStateStorage;
            _spConfiguration = spConfiguration;
            _stateFileSerializer = stateFileSerializer;
        }

        public async Task<SpState> RunAsync(string userId, string stateId, bool usePublicStorage) {
            _logger.InfoExt($"LoadStateOperation userId: {userId} stateId: {stateId} usePublicStorage: {usePublicStorage} begin.");
            try {
                return await LoadState(userId, stateId, usePublicStorage).ConfigureAwait(false);
            }
            catch (Exception ex) {
                _logger.ErrorExt(ex, $"Exception in LoadStateOperation.RunAsync: {ex.Message}");
                throw;
            }
            finally {
                _logger.InfoExt($"LoadStateOperation userId: {userId} stateId: {stateId} usePublicStorage: {usePublicStorage} end.");
            }
        }

        /// <summary>
        /// External storage is tried first and without an existence check. A null stream from it
        /// counts as not found.
        /// </summary>
        private async Task<SpState> LoadState(string userId, string stateId, bool usePublicStorage) {
            var state = LoadStateFromExternalStorage(userId, stateId);
            if (state != null) {
                return state;
            }

            if (_tempStateStorage.StateExists(userId, stateId)) {
                // Even after temp storage reports the state, a null load falls through to backup
                // storage instead of failing.
                var tempState = _tempStateStorage.GetState(userId, stateId, true);
                if (tempState != null) {
                    return tempState;
                }
            }

            if (_backupStateStorage.IsStateExists(userId, stateId)) {
                // Backup streams are always read as non-optimized, and the using block disposes
                // the stream once it has been deserialized.
                using (var stream = await _backupStateStorage.GetState(userId, stateId).ConfigureAwait(false)) {
                    state = LoadStateFromStream(stream, false);
                    return state;
                }
            }

            // usePublicStorage picks exactly one of the two persistent stores, and the other store
            // is not tried.
            var storage = usePublicStorage ? GetPublicStateStorage() : GetUserStateStorage(userId);
            if (storage.StateExists(stateId)) {
                bool isOptimized;
                using (var stream = storage.GetStateStream(stateId, out isOptimized)) {
                    state = LoadStateFromStream(stream, isOptimized);
                    return state;
                }
            }
            throw new StateNotFoundException($"Unable to find state [usePublicStorage: {usePublicStorage}].", stateId, userId);
        }
        /// <summary>
        /// Waits synchronously for the external pull, so the calling thread blocks here. A null
        /// stream returns null, which lets LoadState move on to the next store.
        /// </summary>
        private SpState LoadStateFromExternalStorage(string userId, string stateId) {
            if (_externalStateStorage.Enabled) {
                var stateStream = _externalStateStorage.PullState(userId, stateId).ConfigureAwait(false).GetAwaiter().GetResult();
                if (stateStream != null) {
                    using (stateStream) {
                        return LoadStateFromStream(stateStream, false);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Example: optimizedState true passes _spConfiguration.StateFileStorage to the serializer,
        /// while false passes null. The result is cast to SpState, so a different deserialized type
        /// throws InvalidCastException.
        /// </summary>
        private SpState LoadStateFromStream(Stream stateStream, bool optimizedState) {
            var storage = optimizedState ? _spConfiguration.StateFileStorage : null as ISerializableStorage;
            return (SpState)_stateFileSerializer.Deserialize(stateStream, storage, optimizedState);
        }
    }
}
