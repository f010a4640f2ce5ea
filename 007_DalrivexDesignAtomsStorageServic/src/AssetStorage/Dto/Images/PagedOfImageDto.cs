using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images
{
    /// <summary>
    /// Represents paged of image.
    /// </summary>
    public class PagedOfImageDto
    {
        /// <summary>
        /// Gets total number of images.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Gets list of images.
        /// </summary>
        public ICollection<ImageDto> Items { get; set; }
    }
}
