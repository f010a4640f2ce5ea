using System;
using System.Threading.Tasks;
using NLog;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Runs an asynchronous operation again when it fails. The retry count is the number of
    /// attempts in all; an exception for which the checker returns true is not retried but thrown
    /// at once, as is the last attempt's exception.
    /// </summary>
    public static class TaskRetryHelper
    {
        public static async Task<T> RetryOnExceptionAsync<T>(
            int retryCount,
            Func<Task<T>> taskFactory,
            Func<Exception, bool> exceptionChecker = null,
            TimeSpan[] delays = null,
            ILogger logger = null)
        {
            var attempts = Math.Max(1, retryCount);
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return await taskFactory().ConfigureAwait(false);
                }
                catch (Exception ex) when (attempt < attempts && !(exceptionChecker?.Invoke(ex) ?? false))
                {
                    logger?.Warn(ex, "Attempt {0} of {1} failed, retrying: {2}", attempt, attempts, ex.Message);

                    if (delays != null && delays.Length > 0)
                    {
                        await Task.Delay(delays[Math.Min(attempt - 1, delays.Length - 1)]).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Client errors (HTTP 4xx), as the status code function reads them off the exception, are
        /// not retried.
        /// </summary>
        public static Task<T> RetryOnExceptionAsync<T>(int retryCount, Func<Task<T>> taskFactory, Func<Exception, int?> getStatusCode)
        {
            return RetryOnExceptionAsync(retryCount, taskFactory, ex => getStatusCode(ex) is int code && code >= 400 && code < 500);
        }

        /// <summary>
        /// A factory that starts a new request on each call, so every attempt sends its own request.
        /// </summary>
        public static Func<Task<T>> GetRequestTaskFactory<T>(Func<Task<T>> request)
        {
            return () => request();
        }
    }
}
