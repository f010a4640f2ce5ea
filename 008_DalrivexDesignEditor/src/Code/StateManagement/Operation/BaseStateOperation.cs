/*
 * Gives every state operation the same access to storage through the injected factory, which is
 * asked for either the public storage or one user's storage. Subclasses all log through one static
 * logger named "StatesService".
 */
using Dalrivex.DesignEditor.ServiceFactory;
using Dalrivex.DesignAtoms.StorageServices;
using NLog;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation {
    public class BaseStateOperation {
        private readonly IStateStorageFactory _stateStorageFactory;

        protected BaseStateOperation(IStateStorageFactory stateStorageFactory) {
            _stateStorageFactory = stateStorageFactory;
        }

        /// <summary>
        /// The factory is asked again on every call, because this class keeps no storage instance
        /// of its own.
        /// </summary>
        protected IStateStorage GetPublicStateStorage() {
            return _stateStorageFactory.CreatePublicStorage();
        }

        protected IStateStorage GetUserStateStorage(string userId) {
            return _stateStorageFactory.CreateUserStorage(userId);
        }

        protected static readonly ILogger _logger = LogManager.GetLogger("StatesService");
    }
}
