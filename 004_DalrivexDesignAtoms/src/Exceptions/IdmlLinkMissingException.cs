using System;
using Dalrivex.DesignAtoms.Convert;

namespace Dalrivex.DesignAtoms.Exceptions
{
    /// <summary>
    /// Carries the missing link name and a collection that callers may fill.
    /// </summary>
    public class IdmlLinkMissingException: Exception
    {
        /// <summary>
        /// item name
        /// </summary>
        public string ItemName;

        /// <summary>
        /// Gets or sets the colletion of missing links
        /// </summary>
        public MissingLinkImagesCollection MissingLinks { get; set; } = new MissingLinkImagesCollection();

        /// <summary>
        /// The parameterless form leaves ItemName null and uses the default message.
        /// </summary>
        public IdmlLinkMissingException() { }
        public IdmlLinkMissingException(string itemName) : base($"The following image link is missing: {itemName}")
        {
            ItemName = itemName;
        }
    }
}
