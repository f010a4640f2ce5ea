/*
 * Watches a directory tree and reports file and folder changes through a single Changed event. The
 * constructor requires the directory to exist. It wires created, changed, deleted and renamed
 * notifications to one callback, covering file names, directory names and last-write times,
 * subdirectories included. Raising starts switched off, because a new FileSystemWatcher raises
 * nothing until EnableMonitoring turns it on. The callback hands each notification to the debounce
 * dispatcher, which decides when Changed is raised.
 */
using System;
using System.IO;
using Dalrivex.DesignAtoms.Common;
using NLog;

namespace Dalrivex.DesignAtoms.Services
{
    public class FileSystemWatcherService : IDisposable
    {
        private readonly string _path;
        private readonly FileSystemWatcher _fileSystemWatcher;
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DebounceDispatcher _debounceTimer = new DebounceDispatcher();


        public event EventHandler<FileSystemEventArgs> Changed;

        public FileSystemWatcherService(string path)
        {
            if (Directory.Exists(path) == false)
                throw new ArgumentException("Directory [" + path + "] does not exist", nameof(path));

            _path = path;
            _fileSystemWatcher = new FileSystemWatcher();
            InitFileSystemWatcher();
        }

        public bool EnableMonitoring
        {
            get => _fileSystemWatcher.EnableRaisingEvents;
            set
            {
                if (_fileSystemWatcher.EnableRaisingEvents == value)
                {
                    return;
                }

                _fileSystemWatcher.EnableRaisingEvents = value;

                _logger.Info($"FontWatcherService monitoring {(value ? "enabled" : "disabled")}");
            }
        }

        private void InitFileSystemWatcher()
        {
            _fileSystemWatcher.Path = _path;
            _fileSystemWatcher.NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.FileName | NotifyFilters.LastWrite;
            _fileSystemWatcher.IncludeSubdirectories = true;
            // Renamed notifications carry RenamedEventArgs, which derive from FileSystemEventArgs,
            // so one handler serves all four events.
            _fileSystemWatcher.Changed += OnChangedCallback;
            _fileSystemWatcher.Created += OnChangedCallback;
            _fileSystemWatcher.Deleted += OnChangedCallback;
            _fileSystemWatcher.Renamed += OnChangedCallback;
        }

        private void OnChangedCallback(object sender, FileSystemEventArgs e)
        {
            _logger.Trace("FileSystemWatcherService.OnChangeCallback Font files has been changed");

            // The closure captures this notification's arguments, so the Changed call the
            // dispatcher runs carries the args of whichever notification scheduled it.
            _debounceTimer.Throttle(500, p =>
            {
                _logger.Info("FileSystemWatcherService raising Changed event");

                Changed?.Invoke(this, e);
            });
        }

        public void Dispose()
        {
            _fileSystemWatcher?.Dispose();
        }
    }
}
