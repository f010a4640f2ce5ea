using System;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts
{
    /// <summary>
    /// Represents font.
    /// </summary>
    public class FontDto
    {
        /// <summary>
        /// Get font metadata 
        /// </summary>
        public FontMetadataDto Metadata { get; set; }

        /// <summary>
        /// Gets size in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets folder identifier.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets tenant identifier of font owner.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// Gets font identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets owner identifier.
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// Gets font name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets font last modified date.
        /// </summary>
        public DateTimeOffset LastModified { get; set; }
    }
}
