/*
 * Builds image metadata for a stored file. It asks ImageUtils for the image size of the given page
 * through the file-cache reader, then fills an ImageMetaData with that size and the caller's id,
 * name, page index and vector flag.
 */
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class ImageMetadataFactory
    {
        public static ImageMetaData Create(
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            string storageId,
            string fileName = "tmp",
            int pageIndex = 0,
            bool isVector = false)
        {
            // Only the size output is kept; the other two outputs are discarded.
            ImageUtils.GetImageSize(fileCacheImageParamsReader, storageId, pageIndex, out var size, out _, out _);

            return new ImageMetaData
            {
                StorageId = storageId,
                Size = new ImageMetaData.ImageSize(size),
                Name = fileName,
                PageIndex = pageIndex,
                IsVector = isVector
            };
        }
    }
}
