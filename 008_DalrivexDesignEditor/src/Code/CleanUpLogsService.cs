/*
 * Moves old Elmah XML error logs into an Archive subfolder and deletes logs past a removal age, on
 * a repeating timer. The constructor checks the configured lifetimes and the interval, logs any
 * bad values, and builds the timer. Nothing runs until Init starts the timer. Each tick runs one
 * pass, which archives and then removes files. Both steps find the log folder through GetLogPath,
 * so if that returns null no files are touched.
 */
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignEditor.Code.Configuration;
using System;
using System.IO;
using System.Linq;
using System.Timers;
using Elmah;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignEditor.Code
{
    public class CleanUpLogsService : IDisposable
    {
        /// <summary>
        /// Search pattern passed to Directory.GetFiles, so only files whose names match it are
        /// archived or deleted, both in the log folder and in its Archive subfolder.
        /// </summary>
        public const string LogFileTemplate = "error-*.xml";
        /// <summary>
        /// Read as minutes. Used when LogLifetimeToArchiving is missing or not positive, and as the
        /// baseline that ValidateTimeValues compares the removal lifetime against.
        /// </summary>
        public const double DefaultLogLifetimeToArchiving = 20160;
        /// <summary>
        /// Minutes between passes when LogCleanUpInterval is missing or not positive; 60 becomes
        /// 3,600,000 ms for the timer.
        /// </summary>
        private const double _defaultLogCleanUpInterval = 60;
        private const string _archiveFolderName = "Archive";

        private readonly ILogger _logger;
        private readonly Timer _cleanUpInterval;
        private readonly ISpConfiguration _configuration;

        public CleanUpLogsService(ISpConfiguration configuration, ILogger ccLogger)
        {
            _logger = ccLogger;
            _configuration = configuration;
            // Only logs problems and never throws, so construction goes on; invalid values are
            // later replaced by defaults or cause the step to be skipped.
            ValidateTimeValues();

            // AutoReset makes the timer fire every interval, not just once, but it is not started
            // here.
            _cleanUpInterval = new Timer
            {
                AutoReset = true,
                Interval = TimeSpan
                    .FromMinutes(IsValidTimeValue(_configuration.LogCleanUpInterval)
                        ? _configuration.LogCleanUpInterval.Value
                        : _defaultLogCleanUpInterval)
                    .TotalMilliseconds
            };
            _cleanUpInterval.Elapsed += CleanUpInterval_Elapsed;
        }

        public void Init()
        {
            _cleanUpInterval.Start();
        }

        /// <summary>
        /// The optional parameters let the method be called directly for a pass outside the timer.
        /// Each step has its own try/catch, so a failed archive still lets removal run.
        /// </summary>
        public void CleanUpInterval_Elapsed(object sender = null, ElapsedEventArgs e = null)
        {
            // Archiving runs when an archiving lifetime is set, or when no removal lifetime is
            // set. With both unset it archives using the default lifetime; with only removal set
            // it skips archiving.
            if (_configuration.LogLifetimeToArchiving != null || _configuration.LogLifetimeToRemoving == null)
            {
                try
                {
                    ArchiveLogFolder();
                }
                catch (Exception ex)
                {
                    _logger.Error("Archive log error: " + ex.Message);
                }
            }
            
            if (_configuration.LogLifetimeToRemoving != null)
            {
                try
                {
                    ClearLogFolder();
                }
                catch (Exception ex)
                {
                    _logger.Error("Clear log error: " + ex.Message);
                }
            }
        }

        private void ArchiveLogFolder()
        {
            var logPath = GetLogPath();

            if (logPath == null)
            {
                return;
            }
            
            // Example: LogLifetimeToArchiving = 0 is invalid, so the default is used; a value of
            // 30 gives 1,800,000 ms.
            var lifetimeMs = TimeSpan
                .FromMinutes(IsValidTimeValue(_configuration.LogLifetimeToArchiving)
                    ? _configuration.LogLifetimeToArchiving.Value
                    : DefaultLogLifetimeToArchiving)
                .TotalMilliseconds;

            // Also creates the Archive folder if it does not exist yet, before any file is
            // checked.
            var destLogPath = GetArchivePath();

            var files = Directory.GetFiles(logPath, LogFileTemplate);
            var currentTime = DateTime.Now;
            foreach (var file in files)
            {
                // Compares local times. A file is moved once its last write is older than the
                // lifetime, and it keeps its name. The first exception from a move ends the whole
                // pass and is logged by the caller.
                if ((currentTime - File.GetLastWriteTime(file)).TotalMilliseconds > lifetimeMs)
                {
                    File.Move(file, Path.Combine(destLogPath, Path.GetFileName(file)));
                }
            }
        }

        private void ClearLogFolder()
        {
            var logPath = GetLogPath();

            // A missing or non-positive removal lifetime means nothing is deleted.
            if (logPath == null || !IsValidTimeValue(_configuration.LogLifetimeToRemoving)) return;

            var lifetimeMs = TimeSpan.FromMinutes(_configuration.LogLifetimeToRemoving.Value).TotalMilliseconds;

            // Archived files and live log files get the same age test, so a file that is old
            // enough is deleted whether or not it was archived first.
            var files = Directory.GetFiles(GetArchivePath(), LogFileTemplate).ToList()
                .Concat(Directory.GetFiles(logPath, LogFileTemplate));
            var currentTime = DateTime.Now;
            foreach (var file in files)
            {
                if ((currentTime - File.GetLastWriteTime(file)).TotalMilliseconds > lifetimeMs)
                {
                    File.Delete(file);
                }
            }
        }
        
        /// <summary>
        /// Virtual, so a subclass can supply the folder. Returns null when Elmah's default error
        /// log is not an XmlFileErrorLog, and that turns both cleanup steps into no-ops.
        /// </summary>
        public virtual string GetLogPath()
        {
            return (ErrorLog.GetDefault(null) as XmlFileErrorLog)?.LogPath;
        }

        /// <summary>
        /// Has a side effect: it creates the Archive subfolder on demand. It returns null only when
        /// no log path is available.
        /// </summary>
        public string GetArchivePath()
        {
            var logPath = GetLogPath();

            if (logPath == null)
            {
                return null;
            }

            var destLogPath = Path.Combine(logPath, _archiveFolderName);

            if (!Directory.Exists(destLogPath))
            {
                Directory.CreateDirectory(destLogPath);
            }

            return destLogPath;
        }

        /// <summary>
        /// Null, zero and negative values are all invalid.
        /// </summary>
        private bool IsValidTimeValue(double? value)
        {
            return value != null && value > 0;
        }

        private void ValidateTimeValues()
        {
            if (_configuration.LogLifetimeToArchiving != null && !IsValidTimeValue(_configuration.LogLifetimeToArchiving))
            {
                _logger.Error($"Web.config: LogLifetimeToArchiving cannot be less than or equal to zero.");
            }
            if (_configuration.LogLifetimeToRemoving != null)
            {
                if (IsValidTimeValue(_configuration.LogLifetimeToRemoving))
                {
                    var logLifetimeToArchiving = IsValidTimeValue(_configuration.LogLifetimeToArchiving)
                        ? _configuration.LogLifetimeToArchiving.Value
                        : DefaultLogLifetimeToArchiving;

                    // Example: removing = 100 with archiving unset is compared against 20160, so
                    // the warning is logged; removal then deletes files before they reach the
                    // archiving age.
                    if (_configuration.LogLifetimeToRemoving < logLifetimeToArchiving)
                    {
                        _logger.Error($"Web.config: LogLifetimeToRemoving cannot be less than LogLifetimeToArchiving, so logs will be removed without archiving.");
                    }
                }
                else
                {
                    _logger.Error($"Web.config: LogLifetimeToRemoving cannot be less than or equal to zero.");
                }
            }
            if (_configuration.LogCleanUpInterval != null && !IsValidTimeValue(_configuration.LogCleanUpInterval))
            {
                _logger.Error($"Web.config: LogCleanUpInterval cannot be less than or equal to zero.");
            }
        }

        /// <summary>
        /// Releases the timer built in the constructor.
        /// </summary>
        public void Dispose()
        {
            _cleanUpInterval.Dispose();
        }
    }
}
