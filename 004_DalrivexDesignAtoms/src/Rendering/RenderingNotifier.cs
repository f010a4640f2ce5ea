using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;

namespace Dalrivex.DesignAtoms.Rendering
{
    /// <summary>
    /// Logs each rendering: its print areas and files as they are produced, and at the end the
    /// elapsed time with the totals, keyed by the state object passed to the render call; the
    /// totals are then handed to <see cref="OnRenderingFinished"/>.
    /// </summary>
    public class RenderingNotifier : IRenderingNotifier
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly ConditionalWeakTable<object, RenderingStats> _stats = new ConditionalWeakTable<object, RenderingStats>();

        public void OnRenderingBegin(object state)
        {
            var stats = GetStats(state);
            stats.StartTime = DateTime.UtcNow;
            stats.Stopwatch.Restart();
            _logger.Debug("Rendering started.");
        }

        public void OnRenderedPrintArea(object state, float width, float height, float dpi)
        {
            var stats = GetStats(state);
            lock (stats)
            {
                stats.PrintAreas++;
                stats.Area += width * height;
                stats.Dpi = dpi;
            }

            _logger.Debug("Rendered print area {0}x{1} at {2} dpi.", width, height, dpi);
        }

        public void OnRenderedFile(object state, long length)
        {
            var stats = GetStats(state);
            lock (stats)
            {
                stats.Files++;
                stats.Bytes += length;
            }

            _logger.Debug("Rendered file of {0} bytes.", length);
        }

        public void OnRenderingEnd(object state)
        {
            var stats = GetStats(state);
            stats.Stopwatch.Stop();
            _logger.Info("Rendering finished in {0} ms: {1} print area(s), {2} file(s), {3} bytes.",
                stats.Stopwatch.ElapsedMilliseconds, stats.PrintAreas, stats.Files, stats.Bytes);
            OnRenderingFinished(state, stats);

            if (state != null)
            {
                _stats.Remove(state);
            }
        }

        /// <summary>
        /// Called at the end of each rendering with its totals; does nothing here.
        /// </summary>
        protected virtual void OnRenderingFinished(object state, RenderingStats stats)
        {
        }

        private RenderingStats GetStats(object state)
        {
            return state == null ? new RenderingStats() : _stats.GetOrCreateValue(state);
        }

        protected class RenderingStats
        {
            public readonly Stopwatch Stopwatch = new Stopwatch();
            public DateTime StartTime;
            public float Dpi;
            public float Area;
            public int PrintAreas;
            public int Files;
            public long Bytes;
        }
    }
}
