namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Size, cleanup and utilization limits of the file cache.
    /// </summary>
    public interface IFileCacheConfiguration
    {
        /// <summary>
        /// Upper limit of the cache size.
        /// </summary>
        long MaxSize { get; }

        /// <summary>
        /// Number of seconds.
        /// </summary>
        int CleanUpInterval { get; }

        /// <summary>
        /// In percent.
        /// </summary>
        int MaxUtilizationThreshold { get; }

        /// <summary>
        /// In percent.
        /// </summary>
        int UtilizationTarget { get; }

        /// <summary>
        /// When true, reads and writes to the file cache are logged.
        /// </summary>
        bool LogFileCacheAccess { get; }

        string RootPath { get; }
    }
}
