using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs
{
    /// <summary>
    /// One page of designs. Items.Count can be smaller than Total; for example skip 20, take 10 of
    /// 25 designs gives 5 items and a Total of 25.
    /// </summary>
    public class PagedOfDesignDto
    {
        /// <summary>
        /// Provides the list of designs.
        /// </summary>
        public ICollection<DesignDto> Items { get; set; }

        /// <summary>
        /// Provides the total number of items in the folder, not the number of items actually returned in this request.
        /// </summary>
        public int Total { get; set; }
    }
}
