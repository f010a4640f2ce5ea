/*
 * Reads image parameters of a cached file, from page 0 unless another page is given, and cache
 * info by storage id.
 */
namespace Dalrivex.DesignAtoms.Storage.FileCache
{
    public interface IFileCacheImageParamsReader
    {
        SourceImageParams GetSourceImageParams(string fileId, int pageIndex = 0);

        CacheFileInfo GetInfo(string storageId);
    }
}
