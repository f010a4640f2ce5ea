using System;
using System.Runtime.Caching;

namespace Dalrivex.DesignAtoms.Common.Caching
{
    /// <summary>
    /// Named typed cache; the System.Runtime.Caching import points to MemoryCache behind it.
    /// </summary>
    public interface ICache<T> : IDisposable
    {
        /// <summary>
        /// Adds the given key and value into the cache.
        /// </summary>
        bool Add(String key, T value);

        /// <summary>
        /// Sets the given key and value into the cache.
        /// </summary>
        void Set(String key, T value);

        /// <summary>
        /// Returns the value stored for the given key.
        /// </summary>
        T Get(String key);

        /// <summary>
        /// Removes the given key from the cache
        /// </summary>
        void Remove(String key);

        /// <summary>
        /// Empties the whole cache, not just one key.
        /// </summary>
        void ClearAll();
    }
}
