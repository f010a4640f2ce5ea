/*
 * Records, per file path, a time-stamped queue of which member performed which operation, so
 * GetInfo can report recent activity when diagnosing a file problem. Log adds entries from any
 * thread to a concurrent dictionary of per-path queues. A timer started in the constructor runs
 * every 60 seconds and trims entries older than 180 seconds from the head of each queue.
 * TryGetFileLockProcess separately lists processes holding a file, and Dispose stops the cleanup
 * timer.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Timers;
using NLog;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Storage.FileStorage
{
    /// <summary>
    /// Keeps recent file access records for diagnostics.
    /// </summary>
    class FileAccessLogger : IDisposable
    {
        readonly ILogger _logger;
        readonly Timer _timer;

        /// <summary>
        /// Keyed by file path exactly as passed to Log; an entry is created on the first Log for
        /// that path, and Cleanup only trims its queue, so keys stay once added.
        /// </summary>
        readonly ConcurrentDictionary<string, FileAccessData> _fileAccessData = new ConcurrentDictionary<string, FileAccessData>();

        internal FileAccessLogger(ILogger logger)
        {
            _logger = logger;
            // Interval is in milliseconds, so cleanup runs once a minute and a stale record can
            // stay queued up to about 60 seconds past its 180-second age limit.
            _timer = new Timer(60000);
            _timer.Elapsed += TimerOnCleanup;
            _timer.Start();
        }

        private void TimerOnCleanup(object sender, ElapsedEventArgs e)
        {
            // Any failure is swallowed so one bad tick leaves the timer running and the next tick
            // simply tries again.
            try
            {
                Cleanup();
            }
            catch
            {
                //suppress
            }
        }

        /// <summary>
        /// The compiler fills propertyName with the calling member's name unless the caller passes
        /// it explicitly. The timestamp is local DateTime.Now, which IsOutdated also uses, so ages
        /// are compared on the same clock.
        /// </summary>
        public void Log(string filePath, string fileOperation, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            _fileAccessData.GetOrAdd(filePath, key => new FileAccessData(key)).AddAccessData(propertyName, fileOperation, DateTime.Now);
        }

        public string GetInfo(string filePath)
        {
            FileAccessData data;

            // A path that was never logged yields a fixed placeholder text rather than null.
            if (!_fileAccessData.TryGetValue(filePath, out data))
            {
                return "<no data>";
            }

            return data.GetFileAccessData();
        }

        public string TryGetFileLockProcess(string cacheFilePath)
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                var whoIsLocking = FileUtil.WhoIsLocking(cacheFilePath);
                var sb = new StringBuilder($"Locking processes for file '{cacheFilePath}':");

                foreach (Process proc in whoIsLocking)
                {
                    // Marks the entry whose id matches this process, so a lock held by the
                    // application itself stands out.
                    var isCurrentProcess = proc.Id == currentProcess.Id ? "(current)" : String.Empty;
                    sb.AppendLine($"name: {proc.ProcessName} id: {proc.Id} {isCurrentProcess}");
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into null, so callers must handle a null result.
                _logger.ErrorExt(ex, $"Exception while trying to get process that holds the file '{cacheFilePath}'.");
                return null;
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        void Cleanup()
        {
            // Keys is a snapshot of the dictionary, so paths logged during cleanup wait for the
            // next tick; TryGetValue guards the lookup of each key.
            foreach (var key in _fileAccessData.Keys)
            {
                FileAccessData data;
                if (_fileAccessData.TryGetValue(key, out data))
                {
                    data.Cleanup();
                }
            }
        }

        class FileAccessData
        {
            readonly string _id;
            readonly ConcurrentQueue<FileAccessDataItem> _items = new ConcurrentQueue<FileAccessDataItem>();

            public FileAccessData(string id)
            {
                _id = id;
            }

            public string GetFileAccessData()
            {
                StringBuilder sb = new StringBuilder($"Last file access data for '{_id}':");
                sb.AppendLine();
                foreach (var item in _items)
                {
                    // Outdated items still waiting for the next timer cleanup are hidden, so the
                    // report covers only roughly the last 180 seconds.
                    if (item.IsOutdated())
                    {
                        continue;
                    }
                    // The O format writes a round-trip ISO 8601 timestamp with fractional seconds
                    // and offset.
                    sb.AppendLine($"{item.Time:O}: {item.Method} - {item.Operation}");
                }
                return sb.ToString();
            }

            public void AddAccessData(string method, string fileOperation, DateTime time)
            {
                _items.Enqueue(new FileAccessDataItem(time, fileOperation, method));
            }

            public void Cleanup()
            {
                bool deleted;
                // Items are enqueued roughly in timestamp order, so stale ones collect at the
                // head. The loop removes the head while it is outdated and stops at the first
                // fresh item or an empty queue. For example, with items logged at 0 s, 100 s and
                // 200 s, a tick at 240 s removes the first (age 240) and stops at the second (age
                // 140).
                do
                {
                    deleted = false;
                    FileAccessDataItem accessData, outdatedItem;
                    if (_items.TryPeek(out accessData) && accessData.IsOutdated() && _items.TryDequeue(out outdatedItem))
                    {
                        deleted = true;
                    }
                } while (deleted);
            }

            class FileAccessDataItem
            {
                const int OutdatedThreshold = 180;

                public DateTime Time { get; set; }

                public string Operation { get; set; }

                public string Method { get; set; }

                public FileAccessDataItem(DateTime time, string operation, string method)
                {
                    Time = time;
                    Operation = operation;
                    Method = method;
                }

                public bool IsOutdated()
                {
                    // The comparison is strictly greater than 180 seconds, so an item exactly 180
                    // seconds old still counts as current.
                    return (DateTime.Now - Time).TotalSeconds > OutdatedThreshold;
                }
            }
        }
    }
}
