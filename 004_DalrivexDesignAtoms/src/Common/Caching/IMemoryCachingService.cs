using System;
using System.Runtime.Caching;

namespace Dalrivex.DesignAtoms.Common.Caching
{
    /// <summary>
    /// Hands out named caches.
    /// </summary>
    public interface IMemoryCachingService
    {
        /// <summary>
        /// Provides a cache with the given name.
        /// </summary>
        ICache<T> GetCache<T>(String name);

        /// <summary>
        /// The policy given here applies to entries added without their own policy.
        /// </summary>
        ICache<T> GetCache<T>(String name, CacheItemPolicy defaultPolicy);        
    }
}
