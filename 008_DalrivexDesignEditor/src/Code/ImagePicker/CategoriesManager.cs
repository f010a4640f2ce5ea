/*
 * Keeps an in-memory catalogue of image folders under the public gallery root, one category per
 * folder, with each category listing the file names directly inside that folder. Categories are
 * keyed by a hex string derived from the folder's path relative to the root, and all access to
 * that dictionary goes through a single lock. The catalogue is filled at construction, either for
 * the whole tree or, in first-level mode, for the root and its direct children, with deeper
 * folders loaded the first time they are requested. A file system watcher then keeps the catalogue
 * current as files and folders are created, deleted, renamed or changed. Callers receive clones,
 * so the filtering and alias trimming done for a request never alter the stored categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Logger;
using IO = System.IO;
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public class CategoriesManager : ICategoriesManager, IDisposable
    {
        #region construct

        /// <summary>
        /// If the gallery root is null or does not exist, the catalogue stays empty and no watcher
        /// is created, so no file system events are handled afterwards.
        /// </summary>
        public CategoriesManager(string ignoreDirectoryName,
            IMetaDataCache metaDataCache,
            ISpConfiguration spConfiguration)
        {
            _onlyFirstLevelSubfoldersInitialization = spConfiguration.OnlyFirstLevelSubfoldersInitialization;
            _rootPath = spConfiguration.PublicGalleryFolderPath;
            _ignoreDirectoryName = ignoreDirectoryName;
            _metaDataCache = metaDataCache;
            _spConfiguration = spConfiguration;
            if (_rootPath != null && IO.Directory.Exists(_rootPath))
            {
                InitCategories();
                InitFileSystemWatcher();
            }
        }

        #endregion

        #region fields

        /// <summary>
        /// Marker text that hides a category when it appears anywhere in the folder's relative
        /// path. Such categories are dropped from the unfiltered listing and ignored when the
        /// folder path is resolved.
        /// </summary>
        private const string _hiddenFolderPrefix = "[hidden]";
        /// <summary>
        /// Created only when the root exists. Its handlers run on watcher threads, which is why
        /// every read or write of the dictionary takes the lock.
        /// </summary>
        private IO.FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Keyed by Category.HashCodeString of the folder path relative to the root. The root
        /// itself is stored under the hash of the empty string.
        /// </summary>
        protected Dictionary<string, Category> _categories = new Dictionary<string, Category>();
        private readonly object _categoriesLock = new object();
        private readonly string _rootPath;
        private readonly string _ignoreDirectoryName;
        private readonly IMetaDataCache _metaDataCache;
        private readonly ISpConfiguration _spConfiguration;
        /// <summary>
        /// When true, folders below the first level are loaded lazily by GetCategoriesCopy instead
        /// of all at start-up.
        /// </summary>
        private readonly bool _onlyFirstLevelSubfoldersInitialization;
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region nested classes

        /// <summary>
        /// Equality and the dictionary key both come from a SHA-256 hash of ParentDirPath, so two
        /// instances describing the same relative path are interchangeable as keys.
        /// </summary>
        public class Category
        {
            private string _parentDirPath;
            private string _parentDirAlias;
            private byte[] _byteHashCode;
            public bool IsInitialized { get; set; }
            /// <summary>
            /// Makes a shallow copy that shares the cached hash bytes and the current file
            /// sequence. Filtering or adding files on the copy replaces only the copy's own
            /// reference and leaves the stored category unchanged. Setting private fields in the
            /// object initializer is allowed because the code runs inside Category.
            /// </summary>
            public Category Clone()
            {
                var newObj = new Category(null)
                {
                    IsInitialized = IsInitialized,
                    _parentDirAlias = _parentDirAlias,
                    _parentDirPath = _parentDirPath,
                    _byteHashCode = _byteHashCode,
                    _files = _files
                };
                return newObj;
            }

            public string ParentDirPath
            {
                get { return _parentDirPath ?? ""; }
                // Clearing the cached hash forces HashCodeString to be recomputed from the new
                // path. For this reason a caller that changes the path of a stored category must
                // first remove it under its old key.
                set
                {
                    _parentDirPath = value;
                    ByteHashCode = null;
                }
            }

            public string ParentDirAlias
            {
                // When no alias has been set, the relative path itself is used.
                get { return _parentDirAlias ?? ParentDirPath; }
                set { _parentDirAlias = value; }
            }

            private IEnumerable<string> _files = Enumerable.Empty<string>();


            public Category(string parentDirPath, string parentDirAlias, IEnumerable<string> files)
            {
                ParentDirPath = parentDirPath;
                ParentDirAlias = parentDirAlias;
                _files = files;
            }

            public Category(string parentDirPath)
            {
                ParentDirPath = parentDirPath;
            }

            public IEnumerable<string> Files
            {
                get
                {
                    _files = _files ?? (_files = Enumerable.Empty<string>());
                    // Thumbs.db and .DS_Store are left out regardless of case, so a folder holding
                    // only those files counts as empty wherever Files.Any() is checked.
                    return _files.Where(f => f.ToLower() != "thumbs.db" && f.ToLower() != ".ds_store");
                }
            }

            public void FilterByExtensions(string[] allowedExtensions)
            {
                // The extension is compared without its dot and with exact case: "a.JPG" gives
                // "JPG" and passes only if "JPG" is in the list. A file with no extension gives ""
                // and passes only if "" is listed.
                _files = _files.Where(file => Array.IndexOf(allowedExtensions, IO.Path.GetExtension(file)?.Replace(".", "")) != -1);
            }

            public void AddFile(string file)
            {
                // Duplicates are not checked here. UpdateFilesList calls HasFile first.
                _files = _files.Concat(new[] { file });
            }

            public void RemoveFile(string file)
            {
                _files = _files.Where(x => x != file);
            }

            public bool HasFile(string fileName)
            {
                // The name is compared ignoring case, so "A.png" counts as present when "a.png" is
                // stored.
                return _files.Any(x => x.ToLower() == fileName.ToLower());
            }

            public string HashCodeString
            {
                // SHA-256 gives 32 bytes. BitConverter yields "AB-CD-…" and removing the dashes
                // leaves 64 uppercase hex characters, which is the dictionary key.
                get { return BitConverter.ToString(ByteHashCode).Replace("-", ""); }
            }

            private byte[] ByteHashCode
            {
                get { return _byteHashCode ?? (_byteHashCode = CreateByteHashCode(ParentDirPath)); }
                set { _byteHashCode = value; }
            }

            private byte[] CreateByteHashCode(string data)
            {
                var md5 = SHA256.Create();
                return md5.ComputeHash(Encoding.UTF8.GetBytes(data ?? ""));
            }

            /// <summary>
            /// Uses the first four bytes of the path hash as the integer. Equals compares these
            /// integers, so equality rests on those four bytes.
            /// </summary>
            public override int GetHashCode()
            {
                return BitConverter.ToInt32(ByteHashCode, 0);
            }

            private bool Equals(Category other)
            {
                return GetHashCode() == other.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj.GetType() != GetType())
                    return false;
                return Equals((Category)obj);
            }

            /// <summary>
            /// The static object.Equals handles null on either side before calling the override.
            /// </summary>
            public static bool operator ==(Category left, Category right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(Category left, Category right)
            {
                return !Equals(left, right);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns the live stored instance, not a clone, or null when the key is absent.
        /// </summary>
        public Category GetTreeItemByHash(string parentDirHash)
        {
            lock (_categoriesLock)
            {
                return _categories.ContainsKey(parentDirHash) ? _categories[parentDirHash] : null;
            }
        }

        /// <summary>
        /// Filters a snapshot of clones. With no subfolder, it returns the visible categories
        /// inside rootSubfolderPath. With a subfolder, it returns that folder plus its direct
        /// children inside rootSubfolderPath. It then optionally applies the extension filter,
        /// drops empty categories, and trims the root prefix from the aliases.
        /// </summary>
        public IEnumerable<Category> GetCategories(string subfolderPath = null, string rootSubfolderPath = null, string[] allowedExtensions = null, bool filterEmptyCategory = true)
        {
            var categories = GetCategoriesCopy(rootSubfolderPath, subfolderPath);
            IEnumerable<Category> result;
            if (subfolderPath == null)
                result = categories.Where(category => !IsHidden(category) && IsIncludedInRootFolder(category, rootSubfolderPath));
            else
            {
                // The subfolder is taken as the path given, while category folders are rebuilt
                // from the gallery root. The parent comparison is what admits direct children
                // only.
                var subfolder = new IO.DirectoryInfo(subfolderPath);
                result =
                    categories.Where(category =>
                    {
                        var categoryFolder = GetFolderInfo(category);
                        bool match = PathUtils.AreFoldersMatch(categoryFolder, subfolder);
                        bool isSubfolder = PathUtils.AreFoldersMatch(categoryFolder.Parent, subfolder) &&
                            IsIncludedInRootFolder(category, rootSubfolderPath);
                        return match || isSubfolder;
                    });
            }

            if (allowedExtensions != null)
                result.ForEach(c => c.FilterByExtensions(allowedExtensions));

            // Applied after the extension filter, so a folder whose files all have other
            // extensions is dropped too.
            if (filterEmptyCategory)
                result = result.Where(category => category.Files.Any());

            if (string.IsNullOrEmpty(rootSubfolderPath))
                return result;

            // Example with a root subfolder of "Clipart" plus separator plus "Animals":
            // "Clipart/Animals/" is removed from the alias "Clipart/Animals/Cats", leaving "Cats".
            // The match ignores case.
            return result.Select(category =>
            {
                category.ParentDirAlias = CaseSensitiveReplace(category.ParentDirAlias,
                    rootSubfolderPath.Replace(IO.Path.DirectorySeparatorChar, '/') + "/", "");
                return category;
            });
        }

        /// <summary>
        /// Only in first-level mode, each requested folder that is not yet marked initialized gets
        /// its own level loaded before the snapshot is returned. The snapshot is retaken after each
        /// load so the new children are visible.
        /// </summary>
        private IEnumerable<Category> GetCategoriesCopy(string rootSubfolderPath, string subfolderPath)
        {
            var categories = GetCategoriesCopy();
            if (!_onlyFirstLevelSubfoldersInitialization)
                return categories;

            if (rootSubfolderPath == null && subfolderPath == null)
                return categories;
            
            if (rootSubfolderPath != null)
            {
                // rootSubfolderPath is relative and is resolved against the gallery root.
                // subfolderPath below is used as given.
                var subfolder = GetFolderInfo(rootSubfolderPath);
                if (!IsFolderInitialized(subfolder, categories))
                {
                    InitCategory(subfolder.FullName, true);
                    categories = GetCategoriesCopy();
                }
            }

            if (subfolderPath != null)
            {
                var subfolder = new IO.DirectoryInfo(subfolderPath);
                if (!IsFolderInitialized(subfolder, categories))
                {
                    InitCategory(subfolder.FullName, true);
                    categories = GetCategoriesCopy();
                }
            }

            return categories;
        }

        private IEnumerable<Category> GetCategoriesCopy()
        {
            lock (_categoriesLock)
            {
                // ToList runs the clone step while the lock is held, so later enumeration no
                // longer touches the live dictionary.
                return _categories.Values.Select(c => c.Clone()).ToList();
            }
        }

        private static bool IsHidden(Category category)
        {
            return category.ParentDirPath.Contains(_hiddenFolderPrefix);
        }

        #endregion

        /// <summary>
        /// Discards everything and reloads from the root. In first-level mode this brings back only
        /// the root and its direct children.
        /// </summary>
        protected virtual void InitCategories()
        {
            ClearCategories();
            InitCategory(_rootPath, _onlyFirstLevelSubfoldersInitialization);
        }

        #region private methods

        /// <summary>
        /// Runs entirely under the lock. Any failure is logged with the path and rethrown to the
        /// caller.
        /// </summary>
        private void InitCategory(string directoryPath, bool onlyFirstSubfoldersLevel = false)
        {
            lock (_categoriesLock)
            {
                try
                {
                    Func<string, Category> getCategory = folderPath =>
                    {
                        // The key is rebuilt from the relative path, with the root mapped to "" to
                        // match how the root's category is stored.
                        var pathAlias = folderPath.Equals(_rootPath) ? "" : RemoveBasePath(folderPath);
                        var item = new Category(pathAlias, "", Enumerable.Empty<string>());
                        string hashCode = item.HashCodeString;
                        return _categories.ContainsKey(hashCode) ? _categories[hashCode] : null;
                    };

                    Func<string, bool> checkIfExists = folderPath => getCategory(folderPath) != null;

                    Func<string, Category> createCategory = folderPath =>
                    {
                        // Ignored folders get no category, and tryAddCategory reports false for
                        // them.
                        if (IsIgnorePath(folderPath)) return null;

                        var isRootFolder = folderPath.Equals(_rootPath);
                        var pathAlias = isRootFolder ? "" : RemoveBasePath(folderPath);
                        // The root shows the configured root category name. Other folders show
                        // their relative path with '/' separators.
                        var parentDirAlias = isRootFolder ? _spConfiguration.RootCategoryName : ConvertDirPathToAlias(pathAlias);
                        var files = IO.Directory.EnumerateFiles(folderPath).Select(x => IO.Path.GetFileName(x));

                        return new Category(pathAlias, parentDirAlias, files);
                    };

                    Func<string, bool> tryAddCategory = folderPath =>
                    {
                        var category = createCategory(folderPath);
                        if (category == null) return false;

                        // Dictionary.Add throws if the key already exists. In first-level mode the
                        // existence checks prevent that, and in full mode the dictionary was
                        // cleared first.
                        _categories.Add(category.HashCodeString, category);
                        return true;
                    };

                    bool isRoot = PathUtils.AreFoldersMatch(directoryPath, _rootPath);
                    if (onlyFirstSubfoldersLevel)
                    {
                        // A requested folder that has vanished is skipped silently rather than
                        // throwing from the directory enumeration.
                        if (!IO.Directory.Exists(directoryPath))
                            return;

                        // Adds the requested folder itself, since enumeration below yields only
                        // its children.
                        if (!isRoot && !checkIfExists(directoryPath))
                            tryAddCategory(directoryPath);
                    }

                    var searchOptions = onlyFirstSubfoldersLevel ? IO.SearchOption.TopDirectoryOnly : IO.SearchOption.AllDirectories;
                    var subfolders = IO.Directory.EnumerateDirectories(directoryPath, "*", searchOptions);
                    // The root is prepended because EnumerateDirectories does not return the
                    // folder it starts from.
                    foreach (var folderPath in isRoot ? (new List<string>() { _rootPath }).AsEnumerable().Concat(subfolders) : subfolders)
                    {
                        if (onlyFirstSubfoldersLevel && checkIfExists(folderPath)) continue;

                        tryAddCategory(folderPath);
                    }

                    // Marks the requested folder so that IsFolderInitialized stops
                    // GetCategoriesCopy from loading it again. This flag is set only in
                    // first-level mode.
                    if (onlyFirstSubfoldersLevel)
                        getCategory(directoryPath).IsInitialized = true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"Failed to initialize category with path '{directoryPath}'");
                    throw;
                }
            }
        }

        /// <summary>
        /// Example, if the ignore name were tmp: "…\tmp\a.png" and "…\tmp" are ignored, but
        /// "…\mytmp" is not, because the name must be bounded by separators.
        /// </summary>
        private bool IsIgnorePath(string path)
        {
            return string.IsNullOrEmpty(path) ||
                   path.Contains(IO.Path.DirectorySeparatorChar + _ignoreDirectoryName + IO.Path.DirectorySeparatorChar) ||
                   path.EndsWith(IO.Path.DirectorySeparatorChar + _ignoreDirectoryName);
        }

        /// <summary>
        /// Watches the whole tree under the root for file names, directory names and last-write
        /// changes.
        /// </summary>
        protected virtual void InitFileSystemWatcher()
        {
            _fileSystemWatcher = new IO.FileSystemWatcher
            {
                Path = _rootPath,
                Filter = "*.*",
                NotifyFilter = IO.NotifyFilters.FileName | IO.NotifyFilters.DirectoryName | IO.NotifyFilters.LastWrite,
                IncludeSubdirectories = true
            };

            _fileSystemWatcher.Created += FileSystemOnCreated;
            _fileSystemWatcher.Deleted += FileSystemOnDeleted;
            _fileSystemWatcher.Renamed += FileSystemOnRenamed;
            _fileSystemWatcher.Changed += FileSystemOnChanged;

            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void FileSystemOnChanged(object sender, IO.FileSystemEventArgs e)
        {
            // Only files are handled here. A change to a file invalidates its cached metadata, so
            // the metadata is read again on the next request.
            if (IsIgnorePath(e.FullPath) || IO.Directory.Exists(e.FullPath)) return;
            _metaDataCache.DeleteMetadata(e.FullPath);
        }

        private void FileSystemOnCreated(object sender, IO.FileSystemEventArgs e)
        {
            // New folders are skipped, so an empty new folder appears only after the next rebuild.
            if (IsIgnorePath(e.FullPath) || IO.Directory.Exists(e.FullPath))
            {
                return;
            }

            try
            {
                UpdateFilesList(e.FullPath);
                // After adding the file directly, the whole catalogue is rebuilt from disk.
                // Exceptions are logged and swallowed so they do not escape the watcher thread.
                InitCategories();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// After deletion the path cannot be checked as a file or a folder, so both interpretations
        /// are applied under one lock hold. The lock is reentrant, which lets UpdateFilesList take
        /// it again.
        /// </summary>
        private void FileSystemOnDeleted(object sender, IO.FileSystemEventArgs e)
        {
            if (IsIgnorePath(e.FullPath))
            {
                return;
            }

            lock (_categoriesLock)
            {
                try
                {
                    UpdateFilesList(e.FullPath, true);
                    string delDdirPath = RemoveBasePath(e.FullPath);
                    var category = new Category(delDdirPath);
                    _categories.Remove(category.HashCodeString);
                    // Removes the folder's own category and every category nested under it, but
                    // never one aliased as the root category. The separator check keeps
                    // "AnimalsOld" when "Animals" is deleted.
                    foreach (var delCategory in _categories.Values.Where(i =>
                        (i.ParentDirPath == delDdirPath || i.ParentDirPath.StartsWith(delDdirPath + IO.Path.DirectorySeparatorChar)) && !i.ParentDirAlias.Equals(_spConfiguration.RootCategoryName)).ToList())
                    {
                        _categories.Remove(delCategory.HashCodeString);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, ex.Message);
                }
            }
        }

        private void FileSystemOnRenamed(object sender, IO.RenamedEventArgs e)
        {
            if (IsIgnorePath(e.FullPath))
            {
                return;
            }

            try
            {
                // A renamed folder re-keys every category at or below the old path. Example:
                // renaming "Animals" to "Pets" turns "Animals\Cats" into "Pets\Cats" with the
                // alias "Pets/Cats".
                if (IO.Directory.Exists(e.FullPath))
                {
                    var renamedFrom = RemoveBasePath(e.OldFullPath);
                    IEnumerable<Category> renamedCategories;
                    var renamedTo = RemoveBasePath(e.FullPath);
                    lock (_categoriesLock)
                    {
                        renamedCategories = _categories.Values.Where(i =>
                            (i.ParentDirPath == renamedFrom || i.ParentDirPath.StartsWith(renamedFrom + IO.Path.DirectorySeparatorChar)) && !i.ParentDirAlias.Equals(_spConfiguration.RootCategoryName)).ToList();

                        foreach (var category in renamedCategories)
                        {
                            // Removal must happen before ParentDirPath changes, because the setter
                            // discards the hash that forms the old key.
                            _categories.Remove(category.HashCodeString);
                            category.ParentDirPath =
                                category.ParentDirPath.ReplaceFirst(renamedFrom, renamedTo);
                            category.ParentDirAlias =
                                ConvertDirPathToAlias(category.ParentDirPath);
                            _categories[category.HashCodeString] = category;
                        }
                    }
                }
                else
                {
                    // Adding the new name before removing the old one means that when a folder's
                    // only file is renamed, the folder keeps its category instead of it being
                    // dropped and recreated.
                    UpdateFilesList(e.FullPath);
                    UpdateFilesList(e.OldFullPath, true);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Turns a relative folder path into the '/'-separated alias form. Null or empty input
        /// gives "".
        /// </summary>
        private static string ConvertDirPathToAlias(string path)
        {
            return !string.IsNullOrEmpty(path) ? path.Replace(IO.Path.DirectorySeparatorChar, '/') : string.Empty;
        }

        private string RemoveBasePath(string path)
        {
            // The trim removes any separator left at either end, so the result matches the
            // relative form stored in ParentDirPath.
            return path.ReplaceFirst(_rootPath, "").Trim(IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Adds a file name to, or removes it from, the category of the file's parent folder. The
        /// category is created if missing on add, and dropped once no visible files remain on
        /// remove.
        /// </summary>
        private void UpdateFilesList(string path, bool remove = false)
        {
            lock (_categoriesLock)
            {
                var directoryName = IO.Path.GetDirectoryName(path);
                // The root's parent directory is compared with the root as an exact string, so
                // only an exact match maps to the root's "" key.
                bool isRootFolder = directoryName == _rootPath;
                var pathAlias = isRootFolder ? "" : RemoveBasePath(directoryName);
                var category = new Category(pathAlias);
                var categoryHashCode = category.HashCodeString;
                var fileName = IO.Path.GetFileName(path);

                var categoryExists = _categories.ContainsKey(categoryHashCode);
                if (categoryExists)
                    category = _categories[categoryHashCode];

                // Removing from a folder that has no category does nothing.
                if (remove && categoryExists == false) return;

                if (remove)
                {
                    if (category.HasFile(fileName))
                    {
                        category.RemoveFile(fileName);
                        if (!category.Files.Any())
                            _categories.Remove(categoryHashCode);
                    }
                }
                else
                {
                    if (!categoryExists)
                    {
                        // A category created here receives its alias immediately, using the same
                        // rule as InitCategory.
                        category.ParentDirAlias = isRootFolder ? _spConfiguration.RootCategoryName : ConvertDirPathToAlias(pathAlias);
                        _categories.Add(categoryHashCode, category);
                    }

                    if (!category.HasFile(fileName))
                        category.AddFile(fileName);
                }
            }
        }

        private void ClearCategories()
        {
            lock (_categoriesLock)
            {
                _categories.Clear();
            }
        }

        private IO.DirectoryInfo GetFolderInfo(Category category)
        {
            // The hidden marker is stripped from the path before it is combined with the root.
            var dirPath = category.ParentDirPath.Replace(_hiddenFolderPrefix, "");
            return new IO.DirectoryInfo(IO.Path.Combine(_rootPath, dirPath));
        }

        private IO.DirectoryInfo GetFolderInfo(string relativePath)
        {
            return new IO.DirectoryInfo(IO.Path.Combine(_rootPath, relativePath));
        }

        private static bool IsIncludedInRootFolder(Category category, string rootFolder)
        {
            // An empty root folder admits every category.
            return string.IsNullOrEmpty(rootFolder) ||
                PathUtils.IsIncludedInRootFolder(category.ParentDirPath, rootFolder);
        }

        private bool IsFolderInitialized(IO.DirectoryInfo folder, IEnumerable<Category> categories)
        {
            // SingleOrDefault throws if more than one category resolves to the folder. A folder
            // with no category counts as not initialized.
            var folderInitialized = categories.SingleOrDefault(x => PathUtils.AreFoldersMatch(GetFolderInfo(x), folder));
            return folderInitialized != null && folderInitialized.IsInitialized;
        }

        private static string CaseSensitiveReplace(string input, string search, string replace)
        {
            // Both strings are escaped, so the search text is matched literally, ignoring case.
            return Regex.Replace(input, Regex.Escape(search), Regex.Escape(replace), RegexOptions.IgnoreCase);
        }

        #endregion

        public void Dispose()
        {
            // Disposing the watcher stops further file system events. The catalogue itself is left
            // as it is.
            if (_fileSystemWatcher != null)
                _fileSystemWatcher.Dispose();
        }
    }
}
