/*
 * Serves template images from local folders: designs, mockups and sources each have a root, design
 * configs sit under the design root and other configs under the mockup root. A request turns a
 * type and name into a file path. It then either reads the whole file into memory or reads its
 * size and write time. The resolved metadata goes into a cache keyed by path, with two
 * dictionaries linking the type-qualified name and that path, so later stream requests go straight
 * to the file. Cache and mapping lookups check that the file still exists and drop stale entries,
 * falling back to a fresh lookup.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public partial class LocalTemplateStorage : ITemplateStorage
    {
        private const string StorageName = "LocalStorage";
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Any root may be null, as the one-argument constructor passes; then a name resolves as
        /// given after cleaning, so it must locate the file itself, for example as a full path.
        /// </summary>
        private readonly string _designFolderPath;
        private readonly string _mockupFolderPath;
        private readonly string _sourceFolderPath;

        /// <summary>
        /// Adds the resolved file path to the shared metadata, so a cached entry can be checked
        /// against the disk and read again without resolving the name.
        /// </summary>
        private class LocalImageTemplateMetadata : TemplateImageMetadata
        {
            public LocalImageTemplateMetadata(string path, string name, long size, DateTime lastModified) : base(name, size, lastModified)
            {
                Path = path;
            }

            public string Path { get; }
        }

        /// <summary>
        /// Keyed by full file path; entries are added by each disk lookup in
        /// GetMetadataFromStorageByPath and removed when their file is found missing.
        /// </summary>
        private readonly ICache<LocalImageTemplateMetadata> _cache;

        /// <summary>
        /// Forward map from the type-qualified name to the last resolved path; the next field is
        /// the reverse, path to name. SetNameAndPathMapping writes both, and stale-file cleanup
        /// removes from both. Each dictionary call is thread-safe on its own.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _imagesPathsByNameDict;
        private readonly ConcurrentDictionary<string, string> _imagesNamesByPathDict;

        public LocalTemplateStorage(IMemoryCachingService memoryCachingService) : this(null, null, null, memoryCachingService)
        {
        }

        public LocalTemplateStorage(string designFolderPath, string mockupFolderPath, string sourceFolderPath, IMemoryCachingService memoryCachingService)
        {
            _designFolderPath = designFolderPath;
            _mockupFolderPath = mockupFolderPath;
            _sourceFolderPath = sourceFolderPath;

            _imagesPathsByNameDict = new ConcurrentDictionary<string, string>();
            _imagesNamesByPathDict = new ConcurrentDictionary<string, string>();
            // The cache is obtained from the caching service under this storage's name, while the
            // two dictionaries belong to this instance.
            _cache = memoryCachingService.GetCache<LocalImageTemplateMetadata>("LocalTemplateStorage");
        }

        /// <summary>
        /// Returns an in-memory copy of the file found through the name mapping or, failing that,
        /// through the disk.
        /// </summary>
        public virtual Stream GetStream(TemplateImageType type, string name)
        {
            var log = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"GetStream. Start: {log}", methodName: "GetStream");

                var stream = GetStreamByName(type, name);

                _logger.TraceExt($"GetStream. Finish: {log} size '{stream.Length}'", methodName: "GetStream");

                return stream;
            }
            catch (TemplateImageNotFoundException ex)
            {
                // Not-found exceptions raised by the path helpers carry only the path, so the
                // requested name and type are filled in here before the rethrow; other failures
                // are logged and rethrown unchanged.
                ex.Name = name;
                ex.Type = type;
                _logger.ErrorExt(ex, $"GetStream. Not found: {log} path '{ex.Path}'", methodName: "GetStream");
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetStream. Fail: {log}", methodName: "GetStream");
                throw;
            }
        }

        /// <summary>
        /// Resolves the name against the file system each time rather than reading the cache, so
        /// size and write time are current; the lookup also refreshes the cache entry and the
        /// name-path mappings.
        /// </summary>
        public TemplateImageMetadata GetMetadata(TemplateImageType type, string name)
        {
            var log = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"GetMetadata. Start: {log}", methodName: "GetMetadata");

                var metadata = GetMetadataFromStorageByName(type, name);

                _logger.TraceExt($"GetMetadata. Finish: {log} path '{metadata.Path}' size '{metadata.FileSize}' " +
                                 $"date '{metadata.LastModified:dd/MM/yyyy hh:mm:ss}'", methodName: "GetMetadata");

                return metadata;
            }
            catch (TemplateImageNotFoundException ex)
            {
                ex.Name = name;
                ex.Type = type;
                _logger.ErrorExt(ex, $"GetMetadata. Not found: {log} path '{ex.Path}'", methodName: "GetMetadata");
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetMetadata. Fail: {log}", methodName: "GetMetadata");
                throw;
            }
        }

        /// <summary>
        /// Tries the cache through the name mapping first, then resolves the path and checks the
        /// disk. A disk hit is not recorded here, so the mapping appears only after a stream or
        /// metadata request.
        /// </summary>
        public bool IsExists(TemplateImageType type, string name)
        {
            var log = $"type '{type}' name '{name}'";
            try
            {
                _logger.TraceExt($"IsExists. Start: {log}", methodName: "IsExists");

                var pathByMappingName = GetPathByMappingName(type, name);
                if (GetMetadataFromCache(pathByMappingName, type) != null)
                {
                    _logger.TraceExt($"IsExists. Found in cache: {log} path '{pathByMappingName}'",
                        methodName: "IsExists");
                    return true;
                }

                // GetFilePath returns null when no candidate matches; File.Exists returns false
                // for null, so that case reports not found.
                var actualFilePath = GetFilePath(type, name, null, null);
                if (File.Exists(actualFilePath))
                {
                    _logger.TraceExt($"IsExists. Found in file system: {log} path '{actualFilePath}'",
                        methodName: "IsExists");
                    return true;
                }

                _logger.TraceExt($"IsExists. Not found in file system: {log} path '{actualFilePath}'",
                    methodName: "IsExists");
                return false;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"IsExists. Fail: {log}", methodName: "IsExists");
                throw;
            }
        }

        #region Load a file stream

        /// <summary>
        /// A known mapping reads its path directly. Otherwise the name is resolved and the mapping
        /// recorded, so the first request for a name resolves on disk and the next one skips
        /// straight to the file. A mapping whose file was deleted is cleared by
        /// GetPathByMappingName and treated as absent.
        /// </summary>
        private Stream GetStreamByName(TemplateImageType type, string name)
        {
            var pathByMappingName = GetPathByMappingName(type, name);
            if (!string.IsNullOrEmpty(pathByMappingName))
                return GetStreamByPath(pathByMappingName);

            // With no mapping the cache step normally finds nothing, since GetMetadataFromCache
            // returns null for an empty path, so this resolves against the disk and throws
            // TemplateImageNotFoundException when no file exists.
            return GetStreamByPath(GetMetadataFromCacheOrStorage(type, name).Path);
        }

        /// <summary>
        /// Copies the whole file into a MemoryStream and rewinds it to position zero. The file
        /// handle closes before returning, the caller owns the returned stream and reads from the
        /// start, and the full file is held in memory.
        /// </summary>
        private static Stream GetStreamByPath(string path)
        {
            if (!File.Exists(path))
            {
                _logger.ErrorExt($"GetStreamByPath. Not found: path '{path}'", methodName: "GetStreamByPath");
                throw new TemplateImageNotFoundException(StorageName, path: path);
            }

            using (var fileStream = File.OpenRead(path))
            {
                var memStream = new MemoryStream();
                fileStream.CopyTo(memStream);
                memStream.Position = 0;

                _logger.TraceExt($"GetStreamByPath. Downloaded: path '{path}' size '{memStream.Length}'",
                    methodName: "GetStreamByPath");

                return memStream;
            }
        }

        #endregion

        #region Working with metadata and images caches

        private LocalImageTemplateMetadata GetMetadataFromCacheOrStorage(TemplateImageType type, string name)
        {
            var pathByMappingName = GetPathByMappingName(type, name);

            return GetMetadataFromCache(pathByMappingName, type) ?? GetMetadataFromStorageByName(type, name);
        }

        private LocalImageTemplateMetadata GetMetadataFromStorageByName(TemplateImageType type, string name)
        {
            var path = GetFilePath(type, name, null, null);

            return GetMetadataFromStorageByPath(type, name, path);
        }

        /// <summary>
        /// Builds metadata from the file's length and local last-write time. It stores the metadata
        /// under the path and maps the requested name to it, exactly as given with any extension,
        /// matching the key GetPathByMappingName later looks up.
        /// </summary>
        private LocalImageTemplateMetadata GetMetadataFromStorageByPath(TemplateImageType type, string name, string path)
        {
            var log = $"type '{type}' name '{name}' path '{path}'";

            try
            {
                // A null path from GetFilePath lands here too, so the exception then carries a
                // null path.
                if (!File.Exists(path))
                {
                    _logger.ErrorExt($"GetMetadataFromStorageByPath. Not found: {log}", methodName: "GetMetadataFromStorageByPath");
                    throw new TemplateImageNotFoundException(StorageName, path: path);
                }

                var fileInfo = new FileInfo(path);
                var lastWriteTime = File.GetLastWriteTime(path);

                var metadata = new LocalImageTemplateMetadata(path, name, fileInfo.Length, lastWriteTime);
                AddMetadataToCache(type, path, metadata);
                return metadata;
            }
            catch (Exception ex)
            {
                // Every failure, the not-found case included, is logged here and rethrown
                // unchanged.
                _logger.ErrorExt(ex, $"GetMetadataFromStorageByPath. Fail: {log}", methodName: "GetMetadataFromStorageByPath");
                throw;
            }
        }

        #endregion

        #region Working with cache

        /// <summary>
        /// Returns the recorded path for this type and name, or null when none is recorded or the
        /// recorded file is gone.
        /// </summary>
        private string GetPathByMappingName(TemplateImageType type, string name)
        {
            _imagesPathsByNameDict.TryGetValue(GetKeyForGettingPathByName(type, name), out var path);

            if (path != null && !File.Exists(path))
            {
                _logger.TraceExt($"GetPathByMappingName. Not found: path '{path}'", methodName: "GetPathByMappingName");
                // RemoveMetadataFromCache passes through GetNameByMappingPath, which sees the
                // missing file and clears both dictionaries and the cache entry for this path.
                RemoveMetadataFromCache(type, path);
                return null;
            }

            _logger.TraceExt(
                string.IsNullOrEmpty(path)
                    ? $"GetPathByMappingName. Not found: name '{name}'"
                    : $"GetPathByMappingName. Found: name '{name}' path '{path}'", methodName: "GetPathByMappingName");

            return path;
        }

        /// <summary>
        /// For a path whose file no longer exists this has side effects: it drops the path from the
        /// reverse map, removes a forward entry pointing at it, evicts its cache entry and returns
        /// null. For an existing file it only looks the name up.
        /// </summary>
        private string GetNameByMappingPath(string path, TemplateImageType type)
        {
            if (path != null && !File.Exists(path))
            {
                _logger.TraceExt($"GetNameByMappingPath. Not found: path '{path}'", methodName: "GetNameByMappingPath");

                if (_imagesNamesByPathDict.ContainsKey(path))
                    _imagesNamesByPathDict.TryRemove(path, out var dummy);

                // The forward map is keyed by name, so finding an entry by path means scanning its
                // values.
                if (_imagesPathsByNameDict.Values.Contains(path))
                {
                    var fileNameAndPath = _imagesPathsByNameDict.FirstOrDefault(kvp => kvp.Value == path);
                    _imagesPathsByNameDict.TryRemove(fileNameAndPath.Key, out var dummy);
                }

                _cache.Remove(path);

                return null;
            }

            _imagesNamesByPathDict.TryGetValue(path, out var name);

            _logger.TraceExt(
                string.IsNullOrEmpty(name)
                    ? $"GetNameByMappingPath. Not found: path '{path}'"
                    : $"GetNameByMappingPath. Found: path '{path}' name '{name}'", methodName: "GetNameByMappingPath");

            return name;
        }

        private void SetNameAndPathMapping(TemplateImageType type, string name, string path)
        {
            _logger.TraceExt($"SetNameAndPathMapping. Set: name '{name}' path '{path}'",
                methodName: "SetNameAndPathMapping");

            // AddOrUpdate overwrites in both directions, so re-resolving a name to a new path
            // replaces its forward entry and the last write wins.
            _imagesNamesByPathDict.AddOrUpdate(path, name, (key, value) => name);
            _imagesPathsByNameDict.AddOrUpdate(GetKeyForGettingPathByName(type, name), path, (key, value) => path);
        }

        private void RemoveNameAndPathMappingByPath(TemplateImageType type, string path)
        {
            // For a missing file GetNameByMappingPath has already cleared everything and returns
            // null, so the early return skips the stricter removal below.
            var name = GetNameByMappingPath(path, type);
            if (name == null)
                return;

            RemoveNameAndPathMapping(type, name, path);
        }

        private void RemoveNameAndPathMapping(TemplateImageType type, string name, string path)
        {
            var log = $"type '{type}' name '{name}' path '{path}'";

            // Expects the pair in both maps and throws a plain Exception when either removal finds
            // nothing. The forward entry goes first, so a failure on the reverse one leaves the
            // forward entry already removed.
            if (_imagesPathsByNameDict.TryRemove(GetKeyForGettingPathByName(type, name), out var removedPath))
                _logger.TraceExt($"RemoveNameAndPathMapping. Removed: name '{name}' mapped path '{removedPath}'",
                    methodName: "RemoveNameAndPathMapping");
            else
            {
                var message = $"RemoveNameAndPathMapping. Fail: {log}";
                _logger.ErrorExt(message, methodName: "RemoveNameAndPathMapping");
                throw new Exception(message);
            }

            if (_imagesNamesByPathDict.TryRemove(path, out var removedName))
                _logger.TraceExt($"RemoveNameAndPathMapping. Removed: path '{path}' mapped name '{removedName}'",
                    methodName: "RemoveNameAndPathMapping");
            else
            {
                var message = $"RemoveNameAndPathMapping. Fail: {log}";
                _logger.ErrorExt(message, methodName: "RemoveNameAndPathMapping");
                throw new Exception(message);
            }
        }

        private static string GetKeyForGettingPathByName(TemplateImageType type, string name)
        {
            // The type's string form is joined directly to the name with no separator, so one name
            // yields a separate forward entry per type.
            return $"{type}{name}";
        }

        private void AddMetadataToCache(TemplateImageType type, string path, LocalImageTemplateMetadata metadata)
        {
            // Uses the metadata's name, the name as requested, and writes the mapping before the
            // cache entry.
            SetNameAndPathMapping(type, metadata.Name, path);

            _cache.Add(path, metadata);

            _logger.TraceExt($"AddMetadataToCache. Added: path '{path}' name '{metadata.Name}' " +
                             $"size '{metadata.FileSize}' date '{metadata.LastModified:dd/MM/yyyy hh:mm:ss}'", methodName: "AddMetadataToCache");
        }

        private LocalImageTemplateMetadata GetMetadataFromCache(string path, TemplateImageType type)
        {
            // An empty path means no mapping, so there is nothing to look up.
            if (string.IsNullOrEmpty(path))
                return null;

            var imageMetadata = _cache.Get(path);

            if (imageMetadata == null)
            {
                _logger.TraceExt($"GetMetadataFromCache. Not found: path '{path}'", methodName: "GetMetadataFromCache");
                return null;
            }

            // A cached entry whose file has vanished is evicted with its mappings and reported as
            // a miss, so a deleted file is not reported as cached.
            if (imageMetadata.Path != null && !File.Exists(imageMetadata.Path))
            {
                var info = $"GetMetadataFromCache. File not found: path '{path}'";
                _logger.TraceExt(info, methodName: "GetMetadataFromCache");
                RemoveMetadataFromCache(type, imageMetadata.Path);
                return null;
            }

            _logger.TraceExt($"GetMetadataFromCache. Found: path '{path}' name '{imageMetadata.Name}' " +
                             $"size '{imageMetadata.FileSize}' date '{imageMetadata.LastModified:dd/MM/yyyy hh:mm:ss}'", methodName: "GetMetadataFromCache");

            return imageMetadata;
        }

        private void RemoveMetadataFromCache(TemplateImageType type, string path)
        {
            RemoveNameAndPathMappingByPath(type, path);

            _cache.Remove(path);

            _logger.TraceExt($"RemoveMetadataFromCache. Removed: path '{path}'", methodName: "RemoveMetadataFromCache");
        }

        #endregion

        #region Construct a template path

        /// <summary>
        /// Resolves a name to a path in the folder of its type: designs, mockups and sources each
        /// in their own folder, configs beside their design or mockup. A name that ends in an
        /// extension allowed for its type (a full path, as the editor gives it) names the file
        /// with that extension; no other extension is tried.
        /// </summary>
        private string GetFilePath(TemplateImageType type, string name, string defaultExt, string ext)
        {
            // An extension is read from the name only when none was passed. Example: if the helper
            // returns 'psd' for 'cards/front.psd', the substring drops 3 + 1 characters, the
            // extension and its dot, leaving 'cards/front' with ext 'psd'.
            var nameExt = ext == null ? TemplateStorageHelper.GetAllowedExtensionFromName(type, name) : null;
            if (nameExt != null)
            {
                name = name.Substring(0, name.Length - nameExt.Length - 1);
                ext = nameExt;
            }

            // The calls in this class pass null for both extension arguments, so a mockup, config
            // or source with no matching file gives null, while a design falls back to '.psd'. Any
            // type other than Design, Mockup and Source is treated as a config.
            switch (type)
            {
                case TemplateImageType.Design:
                    return GetDesignFilePath(name, ext);
                case TemplateImageType.Mockup:
                    return GetMockupFilePath(name, defaultExt, ext);
                case TemplateImageType.Source:
                    return GetImageSourceFilePath(name, defaultExt, ext);
                default:
                    return GetConfigFilePath(type, name, defaultExt, ext);
            }
        }

        private string GetDesignFilePath(string name, string ext = null)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            return GetTemplateFilePath(GetFullFilePath(_designFolderPath, name), TemplateStorageHelper.DesignExtensions, ext, ".psd");
        }

        private string GetFullFilePath(string rootFolderPath, string filePath)
        {
            // Path.Combine returns its second part unchanged when that part is rooted, so a
            // cleaned name that is already a full path ignores the root folder.
            var cleanedFilePath = GetCleanFilePath(filePath);

            if (!string.IsNullOrEmpty(rootFolderPath))
                return Path.Combine(rootFolderPath, cleanedFilePath);
            return cleanedFilePath;
        }

        private string GetMockupFilePath(string name, string defaultExt = null, string ext = null)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            return GetTemplateFilePath(GetFullFilePath(_mockupFolderPath, name), TemplateStorageHelper.MockupExtensions, ext, defaultExt);
        }

        private string GetConfigFilePath(TemplateImageType type, string name, string defaultExt = null, string ext = null)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // DesignConfig sits under the design root; every other config type uses the mockup
            // root.
            var rootFolder = type == TemplateImageType.DesignConfig ? _designFolderPath : _mockupFolderPath;
            return GetTemplateFilePath(GetFullFilePath(rootFolder, name), TemplateStorageHelper.ConfigExtensions, ext, defaultExt);
        }

        private string GetImageSourceFilePath(string name, string defaultExt = null, string ext = null)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            // Sources have no extension list, so a path comes only from an extension or a default.
            return GetTemplateFilePath(GetFullFilePath(_sourceFolderPath, name), null, ext, defaultExt);
        }

        private static string GetTemplateFilePath(string templatePattern, string[] validExtensions, string ext = null, string defaultExt = null)
        {
            string fullFilePath = null;
            // An explicit extension must exist, with no fallback to the list or the default.
            if (!string.IsNullOrEmpty(ext))
            {
                // Lowercased, so on a case-sensitive file system only the lowercase file name
                // matches.
                fullFilePath = templatePattern + "." + ext.ToLower();
                if (!File.Exists(fullFilePath)) return null;

                return fullFilePath;
            }

            if (validExtensions != null)
            {
                // Listed extensions are appended as they stand and tried in order; the first
                // existing file wins.
                foreach (var itExt in validExtensions)
                {
                    fullFilePath = templatePattern + itExt;
                    if (File.Exists(fullFilePath))
                        break;
                    // Reset so that a miss on the last listed extension leaves no candidate
                    // behind.
                    fullFilePath = null;
                }
            }

            // The default is appended whether or not that file exists, so the caller's File.Exists
            // check decides.
            if (fullFilePath == null && defaultExt != null)
                fullFilePath = templatePattern + defaultExt;

            return fullFilePath;
        }

        private static string GetCleanFilePath(string filePath)
        {
            // Keeps the directory part and replaces each invalid file-name character in the last
            // segment with '_'. On Windows a file name 'a?b' becomes 'a_b', and a missing or blank
            // directory leaves just that name.
            var cleanFolderName = PathUtils.CleanFolderName(filePath);
            var path = Path.GetDirectoryName(cleanFolderName);
            var clearFilePath = Path.GetInvalidFileNameChars().Aggregate(Path.GetFileName(cleanFolderName), (current, c) => current.Replace(c.ToString(), "_"));
            return string.IsNullOrWhiteSpace(path) ? clearFilePath : Path.Combine(path, clearFilePath);
        }

        #endregion
    }
}
