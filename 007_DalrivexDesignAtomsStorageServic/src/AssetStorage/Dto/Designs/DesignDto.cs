using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Designs
{
    /// <summary>
    /// Represent a design in Asset Storage.
    /// </summary>
    public class DesignDto
    {
        /// <summary>
        /// Provide the unique identifier of the design.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Provides the unique identifier of an owner of the design.
        /// </summary>
        public string OwnerId { get; set; }
        /// <summary>
        /// Provides the unique identifier of the folder containing the current design.
        /// </summary>
        public string FolderId { get; set; }
        /// <summary>
        /// Provides the unique identifier of a tenant of the design.
        /// </summary>
        public int TenantId { get; set; }
        /// <summary>
        /// Provides the name of the design.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Provides a Boolean value indicating whether the design belongs to a private or public folder.
        /// </summary>
        public bool Private { get; set; }
        /// <summary>
        /// Provides the size of the design.
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// Provides the custom fields of the design.
        /// </summary>
        public IDictionary<string, object> CustomFields { get; set; }
        /// <summary>
        /// Indicates when the design was last modified.
        /// </summary>
        public DateTimeOffset LastModified { get; set; }
    }
}
