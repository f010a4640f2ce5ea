/*
 * Immutable record of an image's name, size and last-modified time, set once in the constructor;
 * the storages here fill it from a copied stream or from file cache info.
 */
using System;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    /// <summary>
    /// Template image metadata
    /// </summary>
    public class TemplateImageMetadata
    {
        public TemplateImageMetadata(string name, long size, DateTime lastModified)
        {
            Name = name;
            FileSize = size;
            LastModified = lastModified;
        }

        public string Name { get; }
        public long FileSize { get; }
        public DateTime LastModified { get; }
    }
}
