using Dalrivex.DesignAtoms.Common;
using NLog;
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class TaskExtensionsMethods
    {
        /// <summary>
        /// The same source task is handed back on every attempt, so retries re-await one task
        /// instead of starting new work.
        /// </summary>
        public static Task<T> Retry<T>(this Task<T> source, int retryCount, Func<Exception, bool> exceptionChecker = null, TimeSpan[] delays = null, ILogger logger = null)
        {
            return TaskRetryHelper.RetryOnExceptionAsync(retryCount, () => source, exceptionChecker, delays, logger);
        }
    }
}
