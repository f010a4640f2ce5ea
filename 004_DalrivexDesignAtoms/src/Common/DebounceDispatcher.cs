/*
 * Runs delayed actions on one one-shot timer that Debounce and Throttle share. A new call to
 * either method cancels any pending action, so only the latest one can run.
 */
using System;
using System.Threading;

namespace Dalrivex.DesignAtoms.Common
{
    public class DebounceDispatcher
    {
        private DateTime _timerStarted { get; set; } = DateTime.UtcNow.AddYears(-1);
        private Timer _timer;

        public void Debounce(int interval, Action<object> action, object param = null)
        {
            // Cancelling the pending timer means a burst of calls runs only the last action,
            // interval ms after the final call.
            _timer?.Dispose();
            _timer = null;

            var callback = new TimerCallback(p =>
            {
                if (_timer == null)
                    return;

                _timer?.Dispose();
                _timer = null;
                action(p);
            });

            _timer = new Timer(callback, param, interval, -1);
        }
        public void Throttle(int interval, Action<object> action, object param = null)
        {
            _timer?.Dispose();
            _timer = null;

            var curTime = DateTime.UtcNow;
            var span = curTime.Subtract(_timerStarted);
            // Shortens the wait by the time since the previous Throttle call. With interval 500
            // and a call 200 ms earlier, the wait is 300 ms; with a call 600 ms earlier, it stays
            // 500.
            if (span.TotalMilliseconds < interval)
                interval -= (int)(curTime.Subtract(_timerStarted)).TotalMilliseconds;

            var callback = new TimerCallback(p =>
            {
                if (_timer == null)
                    return;

                _timer?.Dispose();
                _timer = null;
                action(param);
            });

            _timer = new Timer(callback, param, TimeSpan.FromMilliseconds(interval), TimeSpan.FromMilliseconds(-1));
            _timerStarted = curTime;
        }
    }
}
