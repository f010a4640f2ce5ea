/*
 * Runs a periodic check on a thread-pool timer and lets subclasses raise Changed when their check
 * finds something. The timer is created stopped. Setting EnableMonitoring to true starts it with
 * the configured delay and interval, and setting it to false stops it. Pause stops the timer
 * without touching the flag, so a later ResetTimer resumes according to EnableMonitoring. Each
 * tick awaits the subclass's CheckForChanges and logs any exception it throws, so the exception
 * does not leave the callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Services
{
    public abstract class BaseScheduledWatcher : IDisposable
    {
        private readonly Timer _timer;
        private readonly TimeSpan _delayTimeSpan;
        private readonly TimeSpan _intervalTimeSpan;
        /// <summary>
        /// Minus one millisecond is the timer's infinite value; passing it as both due time and
        /// period keeps the timer from firing.
        /// </summary>
        private readonly TimeSpan _disabledTimeSpan = TimeSpan.FromMilliseconds(-1);
        private bool _enableMonitoring;

        private static readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        public event EventHandler<EventArgs> Changed;

        protected BaseScheduledWatcher(TimeSpan delay, TimeSpan interval)
        {
            _delayTimeSpan = delay;
            _intervalTimeSpan = interval;
            _timer = new Timer(OnTimerCallback, null, _disabledTimeSpan, _disabledTimeSpan);
        }

        public bool EnableMonitoring
        {
            get => _enableMonitoring;
            set
            {
                if (_enableMonitoring == value)
                {
                    return;
                }

                // The flag is stored before ResetTimer runs because ResetTimer reads it to choose
                // between starting and stopping the timer.
                _enableMonitoring = value;
                ResetTimer();
            }
        }

        public void Pause()
        {
            _timer.Change(_disabledTimeSpan, _disabledTimeSpan);
        }

        public void ResetTimer()
        {
            if (EnableMonitoring)
            {
                // The first tick comes after the delay, then one every interval. Ticks do not wait
                // for a running check to finish, so checks can overlap when one outlasts the
                // interval.
                _timer.Change(_delayTimeSpan, _intervalTimeSpan);
            }
            else
            {
                _timer.Change(_disabledTimeSpan, _disabledTimeSpan);
            }
        }

        protected abstract Task CheckForChanges(object state);

        protected void InvokeChanged(EventArgs eventArgs)
        {
            Changed?.Invoke(this, eventArgs);
        }

        private async void OnTimerCallback(object state)
        {
            try
            {
                await CheckForChanges(state);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "Exception in ScheduledWatcherBase.OnTimerCallback");
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
