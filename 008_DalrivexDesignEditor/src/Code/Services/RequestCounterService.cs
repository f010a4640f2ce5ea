using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignEditor.Code.Configuration;
using NLog;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// Counts requests (and measured methods) with their total and longest time, and writes the
    /// figures to the "RequestCounter" log on Flush: every RequestCounterTimeout seconds when that
    /// is set, and when the application ends. Flushing starts the counts anew.
    /// </summary>
    public class RequestCounterService : Dalrivex.DesignAtoms.Services.Statistics.IRequestCounterService, IDisposable
    {
        private static readonly NLog.Logger _logger = LogManager.GetLogger("RequestCounter");

        private ConcurrentDictionary<string, Counter> _counters = new ConcurrentDictionary<string, Counter>();
        private readonly Timer _timer;

        public RequestCounterService(ISpConfiguration spConfiguration)
        {
            var timeout = spConfiguration?.RequestCounterTimeout;
            if (timeout.HasValue && timeout.Value > 0)
            {
                var period = TimeSpan.FromSeconds(timeout.Value);
                _timer = new Timer(Flush, null, period, period);
            }
        }

        public void AddRequest(string request, TimeSpan elapsed)
        {
            _counters.GetOrAdd(request, _ => new Counter()).Add(elapsed);
        }

        public void Flush(object state)
        {
            var counters = Interlocked.Exchange(ref _counters, new ConcurrentDictionary<string, Counter>());
            foreach (var pair in counters.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                var counter = pair.Value;
                _logger.Info($"{pair.Key}: count {counter.Count} total {counter.Total} max {counter.Max} average {TimeSpan.FromTicks(counter.Total.Ticks / Math.Max(counter.Count, 1))}");
            }
        }

        public Dalrivex.DesignAtoms.Services.Statistics.IMethodMeasurer MeasureMethod(string name)
        {
            return new MethodMeasurer(this, name);
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        private class Counter
        {
            private readonly object _lock = new object();
            public int Count { get; private set; }
            public TimeSpan Total { get; private set; }
            public TimeSpan Max { get; private set; }

            public void Add(TimeSpan elapsed)
            {
                lock (_lock)
                {
                    Count++;
                    Total += elapsed;
                    if (elapsed > Max) Max = elapsed;
                }
            }
        }

        /// <summary>
        /// Times a method from its creation to Dispose and counts it under its name; parts are
        /// counted under "name.part".
        /// </summary>
        private class MethodMeasurer : Dalrivex.DesignAtoms.Services.Statistics.IMethodMeasurer
        {
            private readonly RequestCounterService _owner;
            private readonly string _name;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
            private readonly List<MethodMeasurer> _parts = new List<MethodMeasurer>();
            private bool _disposed;

            public MethodMeasurer(RequestCounterService owner, string name)
            {
                _owner = owner;
                _name = name;
            }

            public Dalrivex.DesignAtoms.Services.Statistics.IMethodMeasurer MeasureMethodPart(string partName)
            {
                var part = new MethodMeasurer(_owner, $"{_name}.{partName}");
                lock (_parts) _parts.Add(part);
                return part;
            }

            /// <summary>
            /// The timings in Server-Timing form: prefix-name;dur=milliseconds.
            /// </summary>
            public List<string> GetCurrentTiming(string prefix)
            {
                var result = new List<string> { $"{prefix}-{_name};dur={_stopwatch.Elapsed.TotalMilliseconds.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)}" };
                lock (_parts)
                {
                    foreach (var part in _parts) result.AddRange(part.GetCurrentTiming(prefix));
                }
                return result;
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _stopwatch.Stop();
                _owner.AddRequest(_name, _stopwatch.Elapsed);
            }
        }
    }
}
