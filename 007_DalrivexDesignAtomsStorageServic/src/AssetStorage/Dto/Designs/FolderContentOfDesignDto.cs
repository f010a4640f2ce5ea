using System.Collections.Generic;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Folders;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs
{
    /// <summary>
    /// Folder listing for designs. Entities may hold only part of the folder while EntitiesCount
    /// gives the full count, so compare the two when paging.
    /// </summary>
    public class FolderContentOfDesignDto
    {
        /// <summary>
        /// Provide the identifier of the folder.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Provides the list of subfolders in this folder.
        /// </summary>
        public ICollection<FolderInfoDto> Folders { get; set; }

        /// <summary>
        /// Provides the list of designs in this folder.
        /// </summary>
        public ICollection<DesignDto> Entities { get; set; }

        /// <summary>
        /// Provides the total count of designs in this folder.
        /// </summary>
        public int EntitiesCount { get; set; }
    }
}
