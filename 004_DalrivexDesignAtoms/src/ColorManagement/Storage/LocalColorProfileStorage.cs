/*
 * Keeps color profiles as files under one directory, resolved to a full path and created if
 * missing. It lists .icc and .icm files from any subdirectory, reads a profile fully into memory,
 * and writes one by creating or overwriting its file. When the watcher reports a change to a file
 * with one of those extensions, it raises ColorProfileChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignAtoms.ColorManagement.Storage
{
    public class LocalColorProfileStorage : IColorProfileStorage, IDisposable
    {
        private readonly string _colorProfilesDirectory;
        private readonly FileSystemWatcherService _fileSystemWatcherService;

        public LocalColorProfileStorage(string colorProfilesDirectory)
        {
            PathUtils.EnsureFolderExists(colorProfilesDirectory);

            // Stored as a resolved path so the same full path is used for watching, enumerating
            // and combining file names.
            _colorProfilesDirectory = new DirectoryInfo(colorProfilesDirectory).FullName;

            _fileSystemWatcherService = new FileSystemWatcherService(_colorProfilesDirectory) { EnableMonitoring = true };
            _fileSystemWatcherService.Changed += OnColorProfilesChanged;
        }

        public event EventHandler<ColorProfileEventArgs> ColorProfileChanged;

        private string[] ColorProfileExtensions => new[] { ".icc", ".icm" };

        public Task<IEnumerable<string>> ListColorProfilesAsync()
        {
            return Task.FromResult(Directory.EnumerateFiles(_colorProfilesDirectory, "*.*", SearchOption.AllDirectories)
                .Where(HasColorProfileExtension)
                .Select((fullName) => PathUtils.ExtractFilePath(_colorProfilesDirectory, fullName)));
        }

        public Task<Stream> LoadColorProfileAsync(string filename)
        {
            // The file is copied into a MemoryStream and closed before returning, so the caller
            // owns a stream at position 0; a missing file throws from the call itself rather than
            // faulting the task.
            using (var fs = File.OpenRead(Path.Combine(_colorProfilesDirectory, filename)))
            {
                var ms = new MemoryStream();
                fs.CopyTo(ms);
                ms.Position = 0;

                return Task.FromResult((Stream)ms);
            }
        }

        public Task SaveColorProfileAsync(string filename, Stream content)
        {
            PathUtils.EnsureFolderExists(_colorProfilesDirectory);
            using (var fs = File.Create(Path.Combine(_colorProfilesDirectory, filename)))
            {
                // Copies from content's current position; an existing file with the same name is
                // overwritten.
                content.CopyTo(fs);
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _fileSystemWatcherService.Changed -= OnColorProfilesChanged;
        }

        private void OnColorProfilesChanged(object sender, FileSystemEventArgs args)
        {
            if (!HasColorProfileExtension(args.Name))
                return;
            
            ColorProfileChanged?.Invoke(this, new ColorProfileEventArgs(args.Name));
        }

        private bool HasColorProfileExtension(string filename)
        {
            // The comparison ignores case, so Profile.ICC qualifies while a file with no extension
            // does not.
            return ColorProfileExtensions.Contains(Path.GetExtension(filename), StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
