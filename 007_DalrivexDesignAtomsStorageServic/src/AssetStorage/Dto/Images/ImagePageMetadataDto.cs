namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images
{
    /// <summary>
    /// Image page metadata.
    /// </summary>
    public class ImagePageMetadataDto
    {
        /// <summary>
        /// Gets image width.
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Gets image height.
        /// </summary>
        public int? Height { get; set; }
    }
}
