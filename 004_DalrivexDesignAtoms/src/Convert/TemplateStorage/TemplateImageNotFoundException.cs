using System;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    /// <summary>
    /// Exception for the case when image is not found by its type and name/path/id
    /// </summary>
    public class TemplateImageNotFoundException : Exception
    {
        /// <summary>
        /// Storage name (for diagnostics)
        /// </summary>
        public string Storage { get; set; }

        /// <summary>
        /// Image type
        /// </summary>
        public TemplateImageType? Type { get; set; }

        /// <summary>
        /// Image Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Image Path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Image Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The message shows only storage, type and name; path and id are kept on properties for
        /// callers to read.
        /// </summary>
        public TemplateImageNotFoundException(
            string storageName,
            TemplateImageType? type = null,
            string name = null, 
            string path = null,
            string id = null)
            : base($"Template image not found in {storageName}: type '{type}' name '{name}'") 
        {
            // All properties are settable, so a handler may enrich the exception before
            // rethrowing.
            Storage = storageName;
            Type = type;
            Name = name;
            Path = path;
            Id = id;
        }
    }
}
