/*
 * Returns image metadata for an external key, reusing a JSON record kept in the file cache when
 * one is still valid. The key is hashed into a ".metadata" cache name. A cached record is reused
 * only when the image file it points to still exists and the caller's callback accepts it.
 * Otherwise the caller-supplied stream is read with ImageReader, and its content is stored in the
 * same cache under the detected extension. The resulting MetadataInfo is serialized and written
 * under the hashed key before its ImageMetaData is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Services
{
    /// <summary>
    /// Provides methods to obtain metadata for images, SVGs, and PDFs, caching results to optimize repeated requests.
    /// </summary>
    public class MetadataService : IMetadataService
    {
        /// <summary>
        /// Holds both the image files and the metadata records; GetMetadataFromCache casts it to
        /// ISerializableStorage, so the injected cache must implement that interface as well.
        /// </summary>
        private readonly IFileCache _fileCache;

        public MetadataService(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public async Task<ImageMetaData> GetMetadata(
            string key,
            GetMetadataParams metadataParams,
            Func<MetadataInfo, bool> validateMetadataCallback,
            Func<Task<Stream>> requestStreamCallback)
        {
            var cachedMetadata = GetMetadataFromCache(key);
            if (cachedMetadata != null && CheckMetadata(cachedMetadata, validateMetadataCallback))
            {
                return cachedMetadata.Metadata;
            }

            // Reached on a cache miss or a rejected record; the rebuilt record is written under
            // the same hashed key.
            var metadata = await GetMetadata(requestStreamCallback, metadataParams).ConfigureAwait(false);

            AddMetadataToCache(key, metadata);

            return metadata.Metadata;
        }

        private bool CheckMetadata(MetadataInfo cachedMetadata, Func<MetadataInfo, bool> validateMetadataCallback)
        {
            // An empty StorageId skips the existence check, leaving the decision to the callback
            // alone.
            if (!string.IsNullOrEmpty(cachedMetadata.Metadata.StorageId)
                && !_fileCache.FileExists(cachedMetadata.Metadata.StorageId))
            {
                return false;
            }

            return validateMetadataCallback.Invoke(cachedMetadata);
        }

        private void AddMetadataToCache(string key, MetadataInfo metadata)
        {
            var fileCacheKey = GetFileCacheKey(key);

            _fileCache.WriteToStream(fileCacheKey, stream =>
            {
                // Disposing the writer flushes the serialized JSON before WriteToStream returns.
                using (var sw = new StreamWriter(stream))
                {
                    var data = JsonConvert.SerializeObject(metadata);
                    sw.Write(data);
                }
            }, false);
        }

        private async Task<MetadataInfo> GetMetadata(Func<Task<Stream>> requestStreamCallback,
            GetMetadataParams metadataParams)
        {
            using (var stream = await requestStreamCallback.Invoke().ConfigureAwait(false))
            {
                using (var reader = ImageReader.Create(stream))
                {
                    var imageExtension = ImageUtils.GetImageExtension(FileFormatConverter.ToModel(reader.FileFormat));

                    // Creating the reader reads from the stream to detect the format, so the
                    // stream is repositioned at zero before AddFile receives it.
                    stream.EnsureStreamAtZeroPosition();

                    var storageId = _fileCache.AddFile(imageExtension, stream, true);

                    var imagedata = new ImageMetaData
                    {
                        StorageId = storageId,
                        Name = Path.GetFileNameWithoutExtension(metadataParams.Name),
                        Size = new ImageMetaData.ImageSize(new System.Drawing.Size(reader.Width, reader.Height)),
                        IsVector = reader.FileFormat == FileFormat.Svg || reader.FileFormat == FileFormat.Pdf
                    };

                    return new MetadataInfo
                    {
                        FileSize = stream.Length,
                        Metadata = imagedata,
                        Source = metadataParams.Source,
                        UserId = metadataParams.UserId,
                        LastModified = metadataParams.Date
                    };
                }
            }
        }

        private MetadataInfo GetMetadataFromCache(string key)
        {
            var fileCacheKey = GetFileCacheKey(key);

            if (!_fileCache.FileExists(fileCacheKey))
            {
                return null;
            }

            using (var stream = ((ISerializableStorage)_fileCache).GetReadStream(fileCacheKey, false))
            using (var streamReader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<MetadataInfo>(streamReader.ReadToEnd());
            }
        }

        private string GetFileCacheKey(string externalKey)
        {
            // Hashing maps arbitrary external keys to cache names, and the ".metadata" suffix
            // separates these records from stored image files.
            return $"{Md5Utils.ComputeStringId(externalKey)}.metadata";
        }
    }
}
