/*
 * Owns one MemoryCache and hands out named Cache<T> views over it. Each name is created once, and
 * the same instance is returned afterwards. The overload without a policy uses a sliding
 * expiration of three minutes unless the constructor was given another span.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Caching;

namespace Dalrivex.DesignAtoms.Common.Caching
{
    public class MemoryCachingService : IMemoryCachingService, IDisposable
    {
        private readonly MemoryCache _memoryCache;
        private readonly TimeSpan _defaultExpirationTimeSpan;

        private readonly ConcurrentDictionary<string, object> _caches = new ConcurrentDictionary<string, object>();

        public MemoryCachingService() : this(TimeSpan.FromMinutes(3))
        {
        }

        public MemoryCachingService(TimeSpan defaultExpirationTimeSpan)
        {
            _memoryCache = new MemoryCache("Dalrivex.DesignAtoms.Cache");
            _defaultExpirationTimeSpan = defaultExpirationTimeSpan;
        }

        public ICache<T> GetCache<T>(string name)
        {
            var cacheItemPolicy = new CacheItemPolicy
                                  {
                                      SlidingExpiration = _defaultExpirationTimeSpan
                                  };

            return GetCache<T>(name, cacheItemPolicy);
        }

        public ICache<T> GetCache<T>(string name,  CacheItemPolicy defaultPolicy)
        {
            // The policy only matters when the cache is first created. A later call with the same
            // name gets the existing cache and its original policy. Asking for a different T under
            // a name already in use throws InvalidCastException.
            return (ICache<T>)_caches.GetOrAdd(name, key => CreateCache<T>(key, defaultPolicy));
        }

        private ICache<T> CreateCache<T>(string name, CacheItemPolicy cacheItemPolicy)
        {
            return new Cache<T>(name, _memoryCache, cacheItemPolicy);
        }

        public void Dispose()
        {
            // This disposes the shared MemoryCache behind every cache this service has handed out.
            _memoryCache?.Dispose();
        }
    }
}
