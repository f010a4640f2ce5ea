using System;
using System.Threading;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Retry helpers. With N delays there are N+1 attempts, and only the last attempt lets its
    /// exception reach the caller.
    /// </summary>
    public static class ActionRetryExtensionMethods
    {
        /// <summary>
        /// Shared default; with the three delays there are four attempts, sleeping 100, 300 and
        /// then 800 ms, about 1.2 s in all.
        /// </summary>
        private static int[] _defaultDelays = { 100, 300, 800 };

        /// <summary>
        /// Tries to invoke an action with specific delays between all tries.
        /// Throws exception on failure.
        /// </summary>
        /// <param name="action">Action to invoke.</param>
        /// <param name="onInvokeFailed">Callback occurring on exception catched.</param>
        /// <param name="delays">Specific delays between retries.</param>
        public static void InvokeWithRetries(
            this Action action,
            Action<Exception, int, int> onInvokeFailed = null,
            int[] delays = null)
        {
            // An empty array makes a single attempt with no retries.
            delays = delays ?? _defaultDelays;

            for (var i = 0; i < delays.Length; i++)
            {
                var delay = delays[i];
                try
                {
                    action();
                    return;
                }
                catch (Exception ex)
                {
                    // The callback receives the exception, the zero-based attempt index and the
                    // delay about to be slept; an exception it throws ends the retries.
                    onInvokeFailed?.Invoke(ex, i, delay);
                }

                Thread.Sleep(delay);
            }

            // Final attempt runs outside try, so its failure propagates.
            action();
        }

        /// <summary>
        /// Tries to invoke an action with specific delays between all tries.
        /// </summary>
        /// <param name="func">Action to invoke.</param>
        /// <param name="onInvokeFailed">Callback occurring on exception catched.</param>
        /// <param name="delays">Specific delays between retries.</param>
        public static T InvokeWithRetry<T>(
            this Func<T> func,
            Action<Exception, int, int> onInvokeFailed = null,
            int[] delays = null)
        {
            delays = delays ?? _defaultDelays;

            for (var i = 0; i < delays.Length; i++)
            {
                var delay = delays[i];
                try
                {
                    // Same attempt and delay scheme as InvokeWithRetries; the last call's result
                    // or exception goes straight to the caller.
                    return func();
                }
                catch (Exception ex)
                {
                    onInvokeFailed?.Invoke(ex, i, delay);
                }

                Thread.Sleep(delay);
            }

            return func();
        }
    }
}
