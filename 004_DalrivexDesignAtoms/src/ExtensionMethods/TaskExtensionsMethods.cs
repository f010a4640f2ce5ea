using Dalrivex.DesignAtoms.Common;
using NLog;
using System;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class TaskExtensionsMethods
    {
        /// <summary>
        /// The source is called on every attempt, so each retry starts the work anew.
        /// </summary>
        public static Task<T> Retry<T>(this Func<Task<T>> source, int retryCount, Func<Exception, bool> exceptionChecker = null, TimeSpan[] delays = null, ILogger logger = null)
        {
            return TaskRetryHelper.RetryOnExceptionAsync(retryCount, source, exceptionChecker, delays, logger);
        }
    }
}
