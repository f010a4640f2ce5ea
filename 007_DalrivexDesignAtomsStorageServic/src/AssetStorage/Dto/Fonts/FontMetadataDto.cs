namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts
{
    /// <summary>
    /// Font metadata.
    /// </summary>
    public class FontMetadataDto
    {
        /// <summary>
        /// Gets font PostScript name.
        /// </summary>
        public string PostscriptName { get; set; }

        /// <summary>
        /// Gets font family.
        /// </summary>
        public string Family { get; set; }

        /// <summary>
        /// Gets font style.
        /// </summary>
        public string Style { get; set; }
    }
}
