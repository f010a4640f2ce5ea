using System;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images
{
    /// <summary>
    /// Represents image.
    /// </summary>
    public class ImageDto
    {
        /// <summary>
        /// Gets or sets image identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets image name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets image metadata.
        /// </summary>
        public ImageMetadataDto Metadata { get; set; }

        /// <summary>
        /// Gets or sets size in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets tenant identifier of image owner.
        /// </summary>
        public int TenantId { get; set; }
        
        /// <summary>
        /// Gets or sets image last modified date.
        /// </summary>
        public DateTimeOffset LastModified { get; set; }
    }
}
