using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images
{
    /// <summary>
    /// Image metadata.
    /// </summary>
    public class ImageMetadataDto
    {
        /// <summary>
        /// Gets if image is vector
        /// </summary>
        public bool? IsVector { get; set; }

        /// <summary>
        /// Gets image width.
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Gets image height.
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// Gets image format.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Gets DPI X.
        /// </summary>
        public string DpiX { get; set; }

        /// <summary>
        /// Gets DPI Y.
        /// </summary>
        public string DpiY { get; set; }

        /// <summary>
        /// Gets page size for each page.
        /// </summary>
        public ICollection<ImagePageMetadataDto> Pages { get; set; }
    }
}
