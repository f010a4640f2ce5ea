/*
 * Caches and serves image metadata for local files and web URLs, with both a Task-based variant
 * and a blocking variant for web images. It also deletes files, metadata or a whole user
 * directory, refreshes metadata through UpdateMetadata, reads a stored file by storage id and
 * inspects one page of a stream by index. CleanUp takes an int timeout whose unit the contract
 * leaves open.
 */
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignEditor.Code.Configuration.SourceConfig;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public interface IMetaDataCache
    {
        void CleanUp(int timeout);

        Task<ImageMetaData> GetWebImageMetaAsync(string url, string assetSourceName = null, AssetSourceParams assetSourceParams = null);

        ImageMetaData GetWebImageMeta(string url, string assetSourceName = null, AssetSourceParams assetSourceParams = null);

        void DeleteUserDirectory(string userId);

        Stream GetFile(string storageId);

        void DeleteFile(string filePath);

        void DeleteMetadata(string filePath);

        MetaData UpdateMetadata(string filePath);

        ImageMetaData GetImageMetaData(string filePath);

        MetaData GetStreamMetaData(Stream stream, int pageIndex);
    }
}
