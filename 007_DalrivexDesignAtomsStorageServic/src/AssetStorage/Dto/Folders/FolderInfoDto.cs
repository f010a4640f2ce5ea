using System;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Folders
{
    /// <summary>
    /// Represents folder information.
    /// </summary>
    public class FolderInfoDto
    {
        /// <summary>
        /// Gets folder identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets folder name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets path to folder.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets a value indicating whether folder is private.
        /// </summary>
        public bool IsPrivate { get; set; }

        /// <summary>
        /// Gets a value indicating whether folder has children.
        /// </summary>
        public bool? HasChildren { get; set; }

        /// <summary>
        /// Gets folder last modified date.
        /// </summary>
        public DateTimeOffset LastModified { get; set; }
    }
}
