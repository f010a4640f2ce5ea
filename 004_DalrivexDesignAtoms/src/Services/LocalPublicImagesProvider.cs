/*
 * Serves public images from a folder on local disk: it opens them as streams, tests whether they
 * exist and fetches their image metadata through the shared metadata service. Every entry point
 * resolves the source string the same way. A public-image prefix is stripped, a user-image prefix
 * is rejected, and the rest is joined to the root folder and must resolve to a location inside it.
 * GetMetadata passes the metadata service a validator that compares a stored entry with the file's
 * write time, size and source, plus GetStream as the way to read the image. MetadataInfo and
 * GetMetadataParams are the plain records exchanged with that service.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Services
{
    public class MetadataInfo
    {
        public ImageMetaData Metadata { get; set; }
        public long FileSize { get; set; }
        public System.DateTime LastModified { get; set; }
        public string UserId { get; set; }
        public string Source { get; set; }

        public MetadataInfo()
        {
        }
    }

    public class GetMetadataParams
    {
        public System.DateTime Date { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        public string UserId { get; set; }

        public GetMetadataParams()
        {
        }
    }

    public class LocalPublicImagesProvider : IPublicImagesProvider
    {
        private readonly string _rootPath;
        private readonly IMetadataService _metadataService;

        public LocalPublicImagesProvider(IMetadataService metadataService, string rootPath = null)
        {
            _rootPath = rootPath;
            _metadataService = metadataService;
        }

        public async Task<ImageMetaData> GetMetadata(string source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source), "Image source cannot be null");
            }

            // Resolving the file first means a source outside the root, or one with the user-image
            // prefix, fails before the metadata service is called.
            var fileInfo = GetFileInfo(source);

            // The key uses the raw source string, so the same file requested with and without the
            // public prefix gets two separate metadata entries.
            var metadataKey = "public-" + source;
            var fixedSetteings = new GetMetadataParams()
            {
                Date = fileInfo.LastWriteTime,
                Source = source,
                Name = source
            };

            // The service receives a validator that checks stored metadata against the current
            // file and a factory that opens the image through GetStream.
            return await _metadataService.GetMetadata(metadataKey, fixedSetteings,
                (checkedMetadata) =>
                {
                    return CheckMetadata(checkedMetadata, fileInfo, source);
                },
                async () =>
                {
                    return await GetStream(source).ConfigureAwait(false);
                }).ConfigureAwait(false);
        }

        public async Task<Stream> GetStream(string source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source), "Image source cannot be null");
            }

            var filePath = GetPathBySource(source);

            // The whole file is copied into memory and rewound to position 0. The caller gets a
            // seekable stream, and the file handle is closed before the method returns.
            using (var fileStream = File.OpenRead(filePath))
            {
                var ms = new MemoryStream();
                await fileStream.CopyToAsync(ms).ConfigureAwait(false);
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
        }

        public Task<bool> IsExists(string source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source), "Image source cannot be null");
            }

            // A source that escapes the root folder still throws here instead of returning false.
            var filePath = GetPathBySource(source);
            var result = File.Exists(filePath);

            return Task.FromResult(result);
        }

        /// <summary>
        /// A stored entry counts as current only when all three fields equal the file's present
        /// state; a rewritten file of unchanged size is still caught by its write time.
        /// </summary>
        private bool CheckMetadata(MetadataInfo checkedMetadata, FileInfo fileInfo, string source)
        {
            if (checkedMetadata.LastModified != fileInfo.LastWriteTime)
                return false;

            if (checkedMetadata.FileSize != fileInfo.Length)
                return false;

            if (checkedMetadata.Source != source)
                return false;

            return true;
        }

        private string GetPathBySource(string source)
        {
            source = NormalizeSource(source);
            // Path.Combine returns a rooted second argument unchanged, so an absolute source lands
            // outside the root and is rejected by the check below. A null root makes Path.Combine
            // throw.
            var filePath = System.IO.Path.Combine(_rootPath, source);

            // Combining with "." and resolving it through GetFullPath yields the root's own full
            // path.
            if (!IsPathInsideFolder(filePath, System.IO.Path.Combine(_rootPath, ".")))
            {
                throw new System.InvalidOperationException("Invalid source path: " + source);
            }

            return filePath;
        }

        private static bool IsPathInsideFolder(string path, string folder)
        {
            // Trailing separators are trimmed so the prefix test can add exactly one. With folder
            // C:\img, the path C:\img2\a.png fails, while C:\img\a.png and C:\img itself pass.
            // Case is ignored.
            var fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            var fullPath = System.IO.Path.GetFullPath(path);

            return string.Equals(fullPath, fullFolder, System.StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullFolder + System.IO.Path.DirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase);
        }

        private FileInfo GetFileInfo(string source)
        {
            return new FileInfo(GetPathBySource(source));
        }

        private string NormalizeSource(string source)
        {
            // Sources with the user-image prefix are refused. Only the public prefix is stripped,
            // and a source with neither prefix is used as is.
            if (source.StartsWith(Const.UserImageKeyword))
            {
                throw new System.InvalidOperationException("Invalid source type: " + source);
            }

            if (source.StartsWith(Const.PublicImageKeyword))
            {
                return source.Substring(Const.PublicImageKeyword.Length);
            }

            return source;
        }
    }
}
