/*
 * Reads a text file once and serves its contents from the process-wide MemoryCache under the
 * caller's key. Double-checked locking means concurrent first calls read the file only once. The
 * entry is tied to a HostFileChangeMonitor on the path, so changing the file evicts it and the
 * next call reads it again.
 */
using System.IO;
using System.Runtime.Caching;
using System.Collections.Generic;

namespace Dalrivex.DesignEditor.Code
{
    public static class CachedConfigReader
    {
        private static readonly object _lock = new object();

        public static string ReadConfig(string configPath, string cacheKey)
        {
            var cache = MemoryCache.Default;
            var fileContents = cache[cacheKey] as string;

            if (fileContents != null)
                return fileContents;

            lock (_lock)
            {
                // Checked again inside the lock because another thread may have filled the entry
                // while this one waited.
                fileContents = cache[cacheKey] as string;

                if (fileContents != null)
                    return fileContents;

                if (configPath == null || !File.Exists(configPath))
                {
                    // A null path reaches here too, and the exception message then carries no file
                    // name.
                    throw new FileNotFoundException(Path.GetFileName(configPath));
                }

                fileContents = File.ReadAllText(configPath);
                CacheItemPolicy policy = new CacheItemPolicy();
                policy.ChangeMonitors.Add(
                    new HostFileChangeMonitor(
                        new List<string>() { configPath }
                    )
                );

                cache.Set(cacheKey, fileContents, policy);
            }

            return fileContents;

        }
    }
}
