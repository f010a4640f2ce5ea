/*
 * Answers whether a state exists by trying several stores in a fixed order: external storage, then
 * temp and backup storage, then the user's storage or the public storage. The params object
 * chooses which stores take part. The master user id from configuration stands for the public
 * side: it is used to look up public states in external and temp storage, and it is excluded from
 * the user checks. A positive answer from an earlier store returns at once.
 */
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.ServiceFactory;
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class CheckStateExistsOperation : BaseStateOperation {
        private readonly ITempStateStorage _tempStateStorage;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IBackupStateStorage _backupStateStorage;
        private readonly IExternalStateStorage _externalStateStorage;

        public CheckStateExistsOperation(ITempStateStorage tempStateStorage,
            IBackupStateStorage backupStateStorage,
            ISpConfiguration spConfiguration, IStateStorageFactory stateStorageFactory, IExternalStateStorage externalStateStorage) : base(stateStorageFactory) {
            _tempStateStorage = tempStateStorage;
            _spConfiguration = spConfiguration;
            _backupStateStorage = backupStateStorage;
            _externalStateStorage = externalStateStorage;
        }

        public async Task<CheckStateExistsOperationResult> RunAsync(CheckStateExistsOperationParams operationParams) {
            _logger.InfoExt($"CheckStateExistsOperation [{operationParams}] begin.");
            try {
                // When the public check is off, asking as the master user returns false at once,
                // because every later user check skips the master user.
                if (!operationParams.CheckPublicStorage && operationParams.UserId == _spConfiguration.MasterUserId) {
                    return new CheckStateExistsOperationResult(false);
                }

                // In the same way, when the public check is off, a null or empty user id returns
                // false before any store keyed by a user is queried.
                if (!operationParams.CheckPublicStorage && string.IsNullOrEmpty(operationParams.UserId)) {
                    return new CheckStateExistsOperationResult(false);
                }

                return await IsStateExists(operationParams.UserId, operationParams.StateId, operationParams.CheckTempStorage, operationParams.CheckPublicStorage, operationParams.CheckUserStorage).ConfigureAwait(false);
            }
            finally {
                _logger.InfoExt($"CheckStateExistsOperation [{operationParams}] end.");
            }
        }

        /// <summary>
        /// Returns at the first store that decides the answer. Example: with checkUserStorage true
        /// and a non-master user, the user storage's answer is returned even when it is false, so
        /// public storage is never reached.
        /// </summary>
        private async Task<CheckStateExistsOperationResult> IsStateExists(string userId, string stateId, bool checkTempStorage, bool checkPublicStorage, bool checkUserStorage) {
            // A miss in external storage does not end the search; it falls through to the local
            // stores.
            if (_externalStateStorage.Enabled && !string.IsNullOrEmpty(userId)) {
                var existsInExternalStorage = await _externalStateStorage.IsExists(userId, stateId).ConfigureAwait(false);
                if (existsInExternalStorage) {
                    return new CheckStateExistsOperationResult(existsInExternalStorage);
                }
            }
            // With no user id, a public state is looked up in external storage under the master
            // user id.
            if (_externalStateStorage.Enabled && string.IsNullOrEmpty(userId) && checkPublicStorage) {
                var existsInExternalPublicStorage = await _externalStateStorage.IsExists(_spConfiguration.MasterUserId, stateId).ConfigureAwait(false);
                if (existsInExternalPublicStorage) {
                    return new CheckStateExistsOperationResult(existsInExternalPublicStorage);
                }
            }

            // Temp and backup storage are searched only when both the temp and user checks are
            // requested and the user is not the master user. A hit in either store is enough.
            if (checkTempStorage && checkUserStorage && userId != _spConfiguration.MasterUserId) {
                if (_tempStateStorage.StateExists(userId, stateId) ||
                    _backupStateStorage.IsStateExists(userId, stateId)) {
                    return new CheckStateExistsOperationResult(true);
                }
            }

            // Public states in temp storage are keyed by the master user id.
            if (checkTempStorage && checkPublicStorage && _tempStateStorage.StateExists(_spConfiguration.MasterUserId, stateId)) {
                return new CheckStateExistsOperationResult(true);
            }

            // This branch ends the search whether the answer is true or false. It returns that
            // answer together with the optimized flag that the user storage reports.
            if (checkUserStorage && userId != _spConfiguration.MasterUserId) {
                var isOptimized = false;
                var result = GetUserStateStorage(userId).StateExists(stateId, out isOptimized);
                return new CheckStateExistsOperationResult(result, isOptimized);
            }

            // Reached only when the user check is off or the user is the master user. A public
            // answer never sets the optimized flag.
            if (checkPublicStorage) {
                return new CheckStateExistsOperationResult(GetPublicStateStorage().StateExists(stateId));
            }

            return new CheckStateExistsOperationResult(false);
        }
    }

    /// <summary>
    /// ToString supplies the text for the begin and end log lines of RunAsync.
    /// </summary>
    public class CheckStateExistsOperationParams {
        public string UserId { get; set; }
        public string StateId { get; set; }
        public bool CheckPublicStorage { get; set; }
        public bool CheckTempStorage { get; set; }
        public bool CheckUserStorage { get; set; }

        public override string ToString() {
            return $"userId: {UserId} stateId: {StateId} checkPublic: {CheckPublicStorage} checkTemp: {CheckTempStorage} checkUser: {CheckUserStorage}";
        }
    }

    /// <summary>
    /// IsOptimized is set only from the user storage check; every other branch leaves it false.
    /// </summary>
    public class CheckStateExistsOperationResult {
        public CheckStateExistsOperationResult(bool result, bool isOptimized = false) {
            Result = result;
            IsOptimized = isOptimized;
        }

        public bool Result { get; private set; }
        public bool IsOptimized { get; private set; }
    }
}
