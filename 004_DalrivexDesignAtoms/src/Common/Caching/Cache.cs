/*
 * Gives a named, typed view over a shared MemoryCache by prefixing every key with the cache name
 * and a dot, so several caches can share one MemoryCache without key collisions. Every key written
 * through Add or Set is recorded locally, which lets ClearAll remove only this cache's entries.
 * Entries that expire on their own stay in that record until removed.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Caching;

namespace Dalrivex.DesignAtoms.Common.Caching
{
    public class Cache<T> : ICache<T>, IDisposable
    {
        private readonly string _name;
        private readonly MemoryCache _memoryCache;
        private readonly CacheItemPolicy _cacheItemPolicy;
        private readonly ConcurrentDictionary<string, string> _keys;

        public Cache(string name, MemoryCache memoryCache, CacheItemPolicy cacheItemPolicy)
        {
            _name             = name;
            _memoryCache      = memoryCache;
            _cacheItemPolicy  = cacheItemPolicy;
            _keys             = new ConcurrentDictionary<string, string>();
        }

        public bool Add(string key, T value)
        {
            string globalKey = GetGlobalKey(key);

            AddKey(key, globalKey);

            // MemoryCache.Add returns false and keeps the existing value when the global key is
            // already present. The key is recorded either way.
            return _memoryCache.Add(globalKey, value, _cacheItemPolicy);
        }

        private void AddKey(string key, string globalKey)
        {
            _keys.AddOrUpdate(key, globalKey, (k, v) => globalKey);
        }

        private void RemoveKey(string key)
        {
            string globalKey;
            _keys.TryRemove(key, out globalKey);
        }

        public void Set(string key, T value)
        {
            string globalKey = GetGlobalKey(key);

            AddKey(key, globalKey);

            _memoryCache.Set(globalKey, value, _cacheItemPolicy);
        }

        public T Get(string key)
        {
            string globalKey = GetGlobalKey(key);

            // A missing or expired entry comes back as null, which the cast passes through for
            // reference types.
            return (T)_memoryCache.Get(globalKey);
        }

        public void Remove(string key)
        {
            string globalKey = GetGlobalKey(key);

            _memoryCache.Remove(globalKey);

            RemoveKey(key);
        }

        public void ClearAll()
        {
            // Enumerating a ConcurrentDictionary is allowed while Remove deletes from it.
            foreach (var key in _keys.Keys)
            {
                Remove(key);
            }
        }

        private string GetGlobalKey(string key)
        {
            // For example, name "a" and key "b" give "a.b".
            return _name + "." + key;
        }

        public void Dispose()
        {
            // memory cache should not be disposed
        }
    }
}
