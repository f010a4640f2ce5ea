using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts
{
    /// <summary>
    /// Represents paged of font.
    /// </summary>
    public class PagedOfFontDto
    {
        /// <summary>
        /// Gets total number of fonts.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Gets list of fonts.
        /// </summary>
        public ICollection<FontDto> Items { get; set; }
    }
}
