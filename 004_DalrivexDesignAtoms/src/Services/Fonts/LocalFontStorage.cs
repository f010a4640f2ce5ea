/*
 * Keeps font files on local disk under one root directory and lets callers add, remove, check,
 * open and list them by paths relative to that root. Every relative path goes through
 * CombineWithFontDirectory, which rejects any path that resolves outside the root. When a root is
 * given, the constructor creates it if it is missing and starts a FileSystemWatcherService. That
 * service's Changed event is relayed as FontCollectionChanged, and Dispose detaches and disposes
 * the watcher. Listings are converted back with PathUtils.ExtractFilePath against the root before
 * they are returned.
 */
using NLog;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Services.Fonts
{
    public class LocalFontStorage : IManagedFontStorage
    {
        private readonly FileSystemWatcherService _fileSystemWatcherService;
        private readonly string _fontDirectory;
        private readonly string[] _fontFileExtensions = { ".ttf", ".otf", ".woff" };
        /// <summary>
        /// Only RemoveFontDirectory writes to this logger.
        /// </summary>
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public LocalFontStorage(IConfiguration configuration)
            : this(configuration.FontDirectory)
        {
        }

        public LocalFontStorage(string fontDirectory)
        {
            _fontDirectory = fontDirectory;

            // With an empty root no watcher is created, so the field stays null. Dispose guards
            // against that null.
            if (!string.IsNullOrEmpty(_fontDirectory))
            {
                if (!Directory.Exists(_fontDirectory))
                {
                    Directory.CreateDirectory(_fontDirectory);
                }

                // Monitoring is switched on right away, so file changes start raising Changed as
                // soon as construction finishes.
                _fileSystemWatcherService = new FileSystemWatcherService(_fontDirectory)
                                                {
                                                    EnableMonitoring = true
                                                };
                _fileSystemWatcherService.Changed += OnFontFilesChanged;
            }
        }

        /// <summary>
        /// Raised once for each Changed notification from the watcher, through OnFontFilesChanged.
        /// </summary>
        public event EventHandler<EventArgs> FontCollectionChanged;

        public void AddFontFile(string path, string fileName, Stream stream, bool overwrite)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // An empty name also raises ArgumentNullException, not only null.
                throw new ArgumentNullException("fileName", "Filename must be provided.");
            }

            string filePathWithoutName = CombineWithFontDirectory(path);
            // The file name is combined before the containment check, so a name such as "..\x.ttf"
            // cannot escape the root either.
            var fullFilePath = CombineWithFontDirectory(Path.Combine(path, fileName));

            if (!Directory.Exists(filePathWithoutName))
            {
                Directory.CreateDirectory(filePathWithoutName);
            }

            // With overwrite false an existing file is an error. With overwrite true the old file
            // is deleted and then created fresh.
            if (File.Exists(fullFilePath) && !overwrite)
            {
                throw new IOException("File " + fileName + " already exists");
            }

            if (File.Exists(fullFilePath))
            {
                File.Delete(fullFilePath);
            }

            using (var file = File.Create(fullFilePath))
            {
                // Copies from the stream's current position. The stream is not disposed here, so
                // the caller keeps ownership of it.
                stream.CopyTo(file);
            }
        }

        public bool RemoveFontFile(string filePath)
        {
            string fullPath = CombineWithFontDirectory(filePath);

            // A missing file gives false rather than an exception.
            if (File.Exists(fullPath) == false)
            {
                return false;
            }

            File.Delete(fullPath);
            return true;
        }

        public bool RemoveFontDirectory(string directoryPath)
        {
            string fullPath = CombineWithFontDirectory(directoryPath);

            // The path check above is outside the try, so an ArgumentException for an escaping
            // path is thrown without being logged. Failures inside the try are logged and rethrown
            // with their original stack.
            try
            {
                if (Directory.Exists(fullPath) == false)
                {
                    return false;
                }

                FsUtils.DeleteDirectory(fullPath);

                _logger.Info($"{nameof(LocalFontStorage)}.{nameof(RemoveFontDirectory)}: font directory {fullPath} was deleted");
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, $"{nameof(LocalFontStorage)}.{nameof(RemoveFontDirectory)}: exception occured, directory {fullPath}");
                throw;
            }
        }

        /// <summary>
        /// Check if specific font file exists in the local folder.
        /// </summary>
        public bool IsFontFileExists(string filePath)
        {
            return File.Exists(CombineWithFontDirectory(filePath));
        }

        /// <summary>
        /// Check if specific folder exists in the local folder.
        /// </summary>
        public bool IsFontDirectoryExists(string folderPath)
        {
            return Directory.Exists(CombineWithFontDirectory(folderPath));
        }

        /// <summary>
        /// Returns stream of the store font file.
        /// </summary>
        /// <param name="filePath">The path to the font file.</param>
        public async Task<Stream> GetFontStreamByPath(string filePath)
        {
            // FileShare.ReadWrite lets other handles keep reading or writing the file while this
            // stream is open. The caller must dispose the stream. Because the method is async, an
            // open failure such as a missing file surfaces through the returned task.
            return new FileStream(CombineWithFontDirectory(filePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Gets list of font folders by relative path.
        /// </summary>
        /// <param name="folderPath">The relative path of the desired font folders.</param>
        /// <param name="includeSubfolders">The indicator specifies whether subfolders should be included.</param>
        /// <returns>List of paths to font folders.</returns>
        public IEnumerable<string> GetFontFoldersByPath(string folderPath, bool includeSubfolders)
        {
            string pathToFonts = CombineWithFontDirectory(folderPath);

            SearchOption searchOption = includeSubfolders
                                            ? SearchOption.AllDirectories
                                            : SearchOption.TopDirectoryOnly;

            // Each full folder path is converted back with ExtractFilePath against the root.
            // Folders come in the order the file system enumerates them; no sorting is applied.
            return Directory
                    .EnumerateDirectories(pathToFonts, "*", searchOption)
                    .Select(folder => PathUtils.ExtractFilePath(_fontDirectory, folder));
        }

        /// <summary>
        /// Gets list of font files by relative path.
        /// </summary>
        /// <param name="path">The relative path of the desired font files.</param>
        /// <param name="includeSubfolders">The indicator specifies whether subfolders should be included.</param>
        /// <returns>List of paths to font files.</returns>
        public async Task<IEnumerable<string>> GetFontFilesByPathAsync(string path, bool includeSubfolders)
        {
            // This call throws for a path outside the root even when the root is missing, a case
            // in which GetFontFilesAsync would simply return an empty list.
            string pathToFonts = CombineWithFontDirectory(path);

            return await GetFontFilesAsync(path, includeSubfolders).ConfigureAwait(false);
        }

        public Task<IEnumerable<string>> GetFontFilesAsync(string path, bool includeSubfolders)
        {
            // An empty or missing root yields an empty sequence instead of a directory-not-found
            // error.
            if (string.IsNullOrEmpty(_fontDirectory) || Directory.Exists(_fontDirectory) == false)
            {
                return Task.FromResult(Enumerable.Empty<string>());
            }

            string pathToFonts = CombineWithFontDirectory(path);

            SearchOption searchOption = includeSubfolders
                                            ? SearchOption.AllDirectories
                                            : SearchOption.TopDirectoryOnly;

            IEnumerable<string> fileItems = Enumerable.Empty<string>();

            // Turns ".ttf" into "*.ttf", and likewise for the other extensions, giving one search
            // mask each.
            string[] masks = _fontFileExtensions.Select(e => "*" + e).ToArray();

            foreach (string mask in masks)
            {
                // Runs one search per mask and concatenates the results, so files are grouped by
                // extension until they are sorted below.
                fileItems = fileItems.Concat(Directory.EnumerateFiles(pathToFonts, mask, searchOption));
            }

            // Sorting uses the full paths before conversion, so "a\x.woff" comes before "b\y.ttf"
            // despite the grouping by extension.
            fileItems = fileItems
                .OrderBy(x => x)
                .Select(x => PathUtils.ExtractFilePath(_fontDirectory, x));

            // OrderBy and Select are deferred, so sorting and conversion happen when the caller
            // enumerates the result.
            return Task.FromResult(fileItems);
        }

        public void Dispose()
        {
            if (_fileSystemWatcherService != null)
            {
                _fileSystemWatcherService.Changed -= OnFontFilesChanged;
                _fileSystemWatcherService.Dispose();
            }
        }

        private void OnFontFilesChanged(object sender, EventArgs e)
        {
            // The watcher's event arguments are not passed on. Subscribers get this storage as
            // sender and EventArgs.Empty.
            FontCollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the combined path, not the normalized full path. For root "C:\Fonts",
        /// "sub\a.ttf" resolves to "C:\Fonts\sub\a.ttf" and passes, while "..\a.ttf" resolves to
        /// "C:\a.ttf" and throws. An absolute argument replaces the root in Path.Combine, and the
        /// check rejects it the same way.
        /// </summary>
        private string CombineWithFontDirectory(string relativePath)
        {
            string combinedPath = Path.Combine(_fontDirectory, relativePath);
            // An empty root is treated as the current directory, which is the same base
            // GetFullPath uses to resolve the relative combined path. Trimming separators makes
            // "C:\Fonts\" and "C:\Fonts" compare as equal.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(_fontDirectory) ? "." : _fontDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(combinedPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // The root itself is accepted, for example "" or ".". Requiring a separator after the
            // base keeps "C:\FontsOld" from passing as a prefix match of "C:\Fonts". The
            // comparison ignores case.
            if (!string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Path must be located inside the font directory.", nameof(relativePath));
            }

            return combinedPath;
        }
    }
}
