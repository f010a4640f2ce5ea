using System.Collections.Generic;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Folders;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Images
{
    /// <summary>
    /// Represents folder content of image.
    /// </summary>
    public class FolderContentOfImageDto
    {
        /// <summary>
        /// Gets folder identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets list of folders.
        /// </summary>
        public ICollection<FolderInfoDto> Folders { get; set; }

        /// <summary>
        /// Gets list of images.
        /// </summary>
        public ICollection<ImageDto> Entities { get; set; }
    }
}
