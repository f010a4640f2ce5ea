/*
 * Hands out state storages: one public storage built once in the constructor, and one storage per
 * user id, cached for the lifetime of the factory. AssetStorageStates picks asset-backed storages,
 * each wrapped with caching and request counting, or local file storages. Every storage it creates
 * has its StateChanged event re-raised through the factory's own event. A single subscription to
 * the factory therefore sees changes from the public storage and from each user storage.
 */
using System;
using System.Collections.Concurrent;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.StorageServicesWrappers;
using Dalrivex.DesignAtoms.StorageServices;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Common.Threading;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public class StateStorageFactory : IStateStorageFactory
    {
        private readonly ISpConfiguration _spConfiguration;
        private readonly IAssetStorageService _assetStorageService;
        private readonly ILockerProvider _lockerProvider;
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly IMemoryCachingService _memoryCachingService;
        private readonly IFileCache _fileCache;
        private readonly INotificationService _notificationService;
        private readonly IRequestCounterService _requestCounterService;

        /// <summary>
        /// Entries are never removed, so every user id seen stays cached along with its storage.
        /// </summary>
        private readonly ConcurrentDictionary<string, IStateStorage> _stateStorages = new ConcurrentDictionary<string, IStateStorage>();
        private readonly IStateStorage _publicStateStorage;

        public StateStorageFactory(ISpConfiguration spConfiguration,
            IAssetStorageService assetStorageService, 
            ILockerProvider lockerProvider,
            IUserDataPathResolver userDataPathResolver,
            IMemoryCachingService memoryCachingService,
            IFileCache fileCache, INotificationService notificationService, IRequestCounterService requestCounterService)
        {
            _spConfiguration = spConfiguration;
            _lockerProvider = lockerProvider;
            _userDataPathResolver = userDataPathResolver;
            _assetStorageService = assetStorageService;
            _memoryCachingService = memoryCachingService;
            _fileCache = fileCache;
            _notificationService = notificationService;
            _requestCounterService = requestCounterService;
            // This must run after the fields are assigned, because CreatePublic reads them. With
            // AssetStorageStates on and no tenant id, the constructor itself throws.
            _publicStateStorage = CreatePublic();
            _publicStateStorage.StateChanged += StorageOnStateChanged;
        }

        public IStateStorage CreatePublicStorage() => _publicStateStorage;

        public IStateStorage CreateUserStorage(string userId)
        {
            // GetOrAdd may call Create more than once for the same id under contention, but only
            // one result is stored and returned to all callers.
            return _stateStorages.GetOrAdd(userId, Create);
        }

        private IStateStorage Create(string userId)
        {
            // The master user id is reserved: in local mode the public storage is built from it,
            // so a user storage with that id is refused.
            if (userId == _spConfiguration.MasterUserId)
                throw new InvalidOperationException("Creation of user state storage with master user id prohibited");

            IStateStorage stateStorage;

            if (_spConfiguration.AssetStorageStates)
            {
                var storage = new DesignAtoms.StorageServices.AssetStorage.StateStorage(_assetStorageService, _memoryCachingService, _fileCache, _notificationService,
                    AssetStorageTenantId, userId);

                // The label passed here, for example "user: 42" for user id 42, tells this wrapper
                // apart from the "public" one.
                stateStorage = new StateStorageWrapper(storage, $"user: {userId}", _memoryCachingService, _requestCounterService);
            }
            else
            {
                stateStorage = new LocalStateStorage(_lockerProvider, _userDataPathResolver, userId);
            }

            stateStorage.StateChanged += StorageOnStateChanged;

            return stateStorage;
        }

        private void StorageOnStateChanged(object sender, StateChangedEventArgs e)
        {
            // The original sender is passed on unchanged, so subscribers can tell which storage
            // raised the change.
            StateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// The tenant id is read on each access, so a missing value throws only on the
        /// asset-storage paths that use it.
        /// </summary>
        private string AssetStorageTenantId
        {
            get
            {
                if (!_spConfiguration.AssetStorageTenantId.HasValue)
                    throw new Exception("TenantId must be set when AssetStorage is used.");

                return _spConfiguration.AssetStorageTenantId.Value.ToString();
            }
        }

        private IStateStorage CreatePublic()
        {
            if (_spConfiguration.AssetStorageStates)
            {
                var storage = new PublicStateStorage(_assetStorageService, _memoryCachingService, _fileCache, _notificationService,
                    AssetStorageTenantId);

                return new StateStorageWrapper(storage, "public", _memoryCachingService, _requestCounterService);
            }

            // In local mode the public storage is simply the master user's local storage.
            return new LocalStateStorage(_lockerProvider, _userDataPathResolver, _spConfiguration.MasterUserId);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;
    }
}
