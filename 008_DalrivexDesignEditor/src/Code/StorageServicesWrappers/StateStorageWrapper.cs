/*
 * Wraps an asset StateStorage. Some calls are timed via ExecuteWithMeasure under the name
 * "StateStorage(type)". Existence answers are cached per state id in a cache named after the type.
 * Saves and successful deletes write the cache entry directly, while CopyState and
 * GetStateFileInfos pass straight through without touching it. StateChanged re-raises the inner
 * storage's event with the inner sender.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.StorageServices;
using AD = Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using System.Runtime.Caching;

namespace Dalrivex.DesignEditor.Code.StorageServicesWrappers
{
    public class StateStorageWrapper : BaseMeasureWrapper, IStateStorage
    {
        private readonly Dalrivex.DesignAtoms.StorageServices.AssetStorage.StateStorage _stateStorage;
        private readonly ICache<bool?> _existsCache;

        public StateStorageWrapper(
            AD.StateStorage stateStorage,
            string type,
            IMemoryCachingService cachingService,
            IRequestCounterService requestCounterService)
            : base(requestCounterService, string.Format("StateStorage({0})", type))
        {
            // Sliding expiration means an entry lapses only after five seconds without access, so
            // a state queried repeatedly keeps its cached answer.
            var cachePolicy = new CacheItemPolicy
            {
                SlidingExpiration = TimeSpan.FromSeconds(5)
            };

            _existsCache = cachingService.GetCache<bool?>(string.Format("StateStorageWrapper.{0}", type), cachePolicy);
            _stateStorage = stateStorage;
            _stateStorage.StateChanged += (sender, args) => StateChanged?.Invoke(sender, args);
        }

        public bool DeleteState(string stateId)
        {
            // Updates the existence cache so StateExists does not report a deleted state.
            var deleted = _stateStorage.DeleteState(stateId);
            // A failed delete leaves the cache as it was.
            if (deleted) _existsCache.Set(stateId, false);
            return deleted;
        }

        public async Task SaveStateAsync(Stream stateStream, string stateId, bool isOptimized)
        {
            await _stateStorage.SaveStateAsync(stateStream, stateId, isOptimized).ConfigureAwait(false);
            // Set only after the save completes; a throwing save leaves the cache untouched.
            _existsCache.Set(stateId, true);
        }

        public void CopyState(string sourceStateId, string destUserId, string destStateId, bool overwrite = false)
        {
            // Not measured, and the existence cache is not updated for destStateId, so a cached
            // false can remain until it expires.
            _stateStorage.CopyState(sourceStateId: sourceStateId, targetUserId: destUserId, targetStateId: destStateId, overwrite: overwrite);
        }

        public byte[] GetStateHash(string stateId)
        {
            return ExecuteWithMeasure("GetStateHash", string.Format("stateId: {0}", stateId),
                () => _stateStorage.GetStateHash(stateId)
            );
        }

        public Stream GetStateStream(string stateId, out bool optimizedState)
        {
            // A lambda cannot assign an out parameter, so the flag goes through a captured local
            // and is copied out afterwards.
            var optimizedStateResult = false;
            var stream = ExecuteWithMeasure(
                "GetStateStream",
                "",
                () => _stateStorage.GetStateStream(stateId, out optimizedStateResult)
            );

            optimizedState = optimizedStateResult;

            return stream;
        }

        public bool StateExists(string stateId)
        {
            var cachedExists = _existsCache.Get(stateId);

            // A null entry means "not cached", which keeps it distinct from a cached false.
            if (cachedExists != null) return cachedExists.Value;

            var exists = ExecuteWithMeasure(
                "StateExists",
                string.Format("stateId: {0}", stateId),
                () => _stateStorage.StateExists(stateId)
            );

            // Both true and false are cached; saves and deletes through this wrapper update the
            // entry.
            _existsCache.Set(stateId, exists);

            return exists;
        }

        public bool StateExists(string stateId, out bool optimized)
        {
            var optimizedResult = false;
            var cachedExists = _existsCache.Get(stateId);

            // The cache holds only the exists flag, so only a cached false (where optimized is
            // false) is answered from the cache.
            if (cachedExists != null && !cachedExists.Value)
            {
                optimized = optimizedResult;

                return cachedExists.Value;
            }

            // A cached true still queries storage, because the optimized flag is not cached. The
            // fresh result is cached again.
            var exists = ExecuteWithMeasure(
                "StateExists(2)",
                string.Format("stateId: {0}", stateId),
                () => _stateStorage.StateExists(stateId, out optimizedResult)
            );

            _existsCache.Set(stateId, exists);

            optimized = optimizedResult;

            return exists;
        }

        public IEnumerable<StateInfo> GetStateFileInfos(
            int? take = null,
            int? skip = null,
            string search = null)
        {
            return _stateStorage.GetStateFileInfos(take, skip, search);
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;
    }
}
