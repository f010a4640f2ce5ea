/*
 * Serves a user's uploaded images from a per-user folder on local disk: streams, existence checks
 * and image metadata. Each public method checks its arguments, resolves the path through
 * GetImagePath, logs its start and outcome at trace level, and logs and rethrows any failure. A
 * path is built from the root, the cleaned user id, the images folder and the source with any
 * user-image prefix removed; public-image sources are refused. GetMetadata gives the shared
 * metadata service a per-user key, a validator that also compares the user id, and GetStream as
 * the way to read the image.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NLog;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Services
{
    public class LocalUserImagesProvider : IUserImagesProvider
    {
        private const string _imageFolder = "images";
        private readonly string _rootPath;

        private readonly IMetadataService _metadataService;

        private readonly IApplicationEnvironment _appEnv;

        private static readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        public LocalUserImagesProvider(IMetadataService metadataService, IApplicationEnvironment applicationEnvironment, string rootPath = null)
        {
            _rootPath = rootPath;
            _metadataService = metadataService;
            _appEnv = applicationEnvironment;
        }

        public async Task<Stream> GetStream(string source, string userId)
        {
            _logger.TraceExt($"GetStream Start: source '{source}' user '{userId}'");
            // The path starts empty so the failure logs can print it even when the exception comes
            // before the path is resolved.
            string path = string.Empty;
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }

                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }

                path = GetImagePath(source, userId);

                // The explicit check raises a not-found error whose message names the path, source
                // and user.
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException($"GetStream Not found: path '{path}' source '{source}' userId '{userId}'");
                }

                // The file is copied fully into a rewound memory stream, so the handle closes
                // before the caller reads.
                using (var stream = File.OpenRead(path))
                {
                    var ms = new MemoryStream();
                    await stream.CopyToAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;
                    _logger.TraceExt($"GetStream Download: source '{source}' userId '{userId}' size '{ms.Length}'");
                    return ms;
                }
            }
            catch (FileNotFoundException e)
            {
                // Not-found failures are logged separately from other errors; both are rethrown
                // unchanged.
                _logger.ErrorExt(e, $"GetStream Not found: path '{path}' source '{source}' userId '{userId}'");
                throw;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"GetStream Fail: path '{path}' source '{source}' user '{userId}'");
                throw;
            }
        }

        public async Task<ImageMetaData> GetMetadata(string source, string userId)
        {
            _logger.TraceExt($"GetMetadata Start: source '{source}' user '{userId}'");
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }

                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }

                // Building the FileInfo first means a blank user id or a source outside the user's
                // folder fails before the metadata service is called.
                var fileInfo = GetFileInfo(source, userId);

                var metadataKey = GetMetadataKey(source, userId);
                var fixedParams = new GetMetadataParams()
                {
                    Date = fileInfo.LastWriteTime,
                    Name = source,
                    UserId = userId,
                    Source = source
                };

                return await _metadataService.GetMetadata(metadataKey, fixedParams,
                    (checkedMetadata) =>
                    {
                        // The validator closes over this call's FileInfo, so stored metadata is
                        // compared with the file as it was when the request began.
                        return CheckMetadata(checkedMetadata, fileInfo, source, userId);
                    },
                    async () =>
                    {
                        return await GetStream(source, userId).ConfigureAwait(false);
                    }).ConfigureAwait(false);
            }
            catch (FileNotFoundException e)
            {
                _logger.ErrorExt(e, $"GetMetadata Not found: source '{source}' userId '{userId}'");
                throw;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"GetMetadata Fail: source '{source}' user '{userId}'");
                throw;
            }
        }

        public async Task<bool> IsExists(string source, string userId)
        {
            _logger.TraceExt($"IsExists Start: source '{source}' user '{userId}'");
            var path = string.Empty;
            try
            {
                if (userId == null)
                {
                    throw new ArgumentNullException(nameof(userId), "User ID cannot be null");
                }

                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source), "Image source cannot be null");
                }

                // A source outside the user's images folder throws here instead of returning
                // false.
                path = GetImagePath(source, userId);

                // File.Exists runs on a worker thread, and its result is awaited.
                if (await Task.Run(() => File.Exists(path)))
                {
                    _logger.TraceExt($"IsExists Found: path '{path}' source '{source}' user '{userId}'");
                    return true;
                }

                _logger.TraceExt($"IsExists Not found: path '{path}' source '{source}' user '{userId}'");
                return false;
            }
            catch (Exception e)
            {
                _logger.ErrorExt(e, $"IsExists Fail: path '{path}' source '{source}' user '{userId}'");
                throw;
            }
        }

        /// <summary>
        /// Adds a user id comparison to the write time, size and source checks, so stored metadata
        /// recorded for one user is rejected for any other user.
        /// </summary>
        private bool CheckMetadata(MetadataInfo checkedMetadata, FileInfo fileInfo, string source, string userId)
        {
            if (checkedMetadata.LastModified != fileInfo.LastWriteTime)
                return false;

            if (checkedMetadata.FileSize != fileInfo.Length)
                return false;

            if (checkedMetadata.Source != source)
                return false;

            if (checkedMetadata.UserId != userId)
                return false;

            return true;
        }

        private FileInfo GetFileInfo(string source, string userId)
        {
            return new FileInfo(GetImagePath(source, userId));
        }

        private static string GetMetadataKey(string source, string userId)
        {
            // For source a.png and user u1 the key is LocalUserImagesProvider$a.png-u1. The raw
            // source is used, so prefixed and unprefixed spellings of one image get separate
            // entries.
            return $"{nameof(LocalUserImagesProvider)}${source}-{userId}";
        }

        private string GetImagePath(string source, string userId)
        {
            // Whitespace-only ids are refused as well as null and empty ones.
            if (String.IsNullOrWhiteSpace(userId))
                throw new ArgumentException("Parameter userId cannot be null or an empty string.");

            source = NormalizeSource(source);

            // CleanFolderName is applied to the user id before it becomes a path segment under the
            // root.
            var rawUserImagesFolder = System.IO.Path.Combine(_rootPath, PathUtils.CleanFolderName(userId));
            var rawImagesFolder = System.IO.Path.Combine(rawUserImagesFolder, _imageFolder);

            // The check is against the images folder, not the user folder. A source such as
            // ../other.png, which only climbs into the user's own folder, is rejected just like
            // one that leaves the root.
            if (!IsPathInsideFolder(System.IO.Path.Combine(rawImagesFolder, source), rawImagesFolder))
            {
                throw new InvalidOperationException("Invalid source path: " + source);
            }

            // The root must be absolute, since new Uri throws on a relative path. A UNC root gets
            // no long-path prefix; any other root gets the one the application environment
            // supplies.
            var userImagesFolder = new Uri(rawUserImagesFolder).IsUnc ? "" : _appEnv.GetLongPathPrefix();
            userImagesFolder += rawUserImagesFolder;

            var imagePath = System.IO.Path.Combine(System.IO.Path.Combine(userImagesFolder, _imageFolder), source);
            // Every backslash becomes a forward slash in the returned path, including those inside
            // the prefix.
            return imagePath.Replace("\\", "/");
        }

        private static bool IsPathInsideFolder(string path, string folder)
        {
            // Same containment rule as the public provider: the folder itself or anything under it
            // passes, compared case-insensitively after full-path resolution.
            var fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            var fullPath = System.IO.Path.GetFullPath(path);

            return string.Equals(fullPath, fullFolder, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullFolder + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private string NormalizeSource(string source)
        {
            // Public-image sources are refused. A user-image prefix is stripped, and any other
            // source is taken as relative to the user's images folder.
            if (source.StartsWith(Const.PublicImageKeyword))
            {
                throw new InvalidOperationException("Invalid source type: " + source);
            }

            if (source.StartsWith(Const.UserImageKeyword))
            {
                return source.Substring(Const.UserImageKeyword.Length);
            }

            return source;
        }
    }
}
