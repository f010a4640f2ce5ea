/*
 * Wraps a named System.Runtime.Caching.MemoryCache and rejects null keys and values with
 * ArgumentNullException before the inner cache is touched.
 */
using System;

namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    public class MemoryCache
    {
        private readonly System.Runtime.Caching.MemoryCache _cache;

        public MemoryCache(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            _cache = new System.Runtime.Caching.MemoryCache(name);
        }

        public void Dispose()
        {
            _cache.Dispose();
        }

        public object Get(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            return _cache.Get(key);
        }

        /// <summary>
        /// Returns the removed value, or null when the key was absent.
        /// </summary>
        public object Remove(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            return _cache.Remove(key);
        }

        public void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Overwrites any existing entry; the default CacheItemPolicy sets no expiration, so
            // entries stay until they are removed, evicted under memory pressure, or the cache is
            // disposed.
            _cache.Set(key, value, new System.Runtime.Caching.CacheItemPolicy());
        }
    }
}
