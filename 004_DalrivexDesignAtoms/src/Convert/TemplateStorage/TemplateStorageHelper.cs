/*
 * Maps each template image type to the file extensions it accepts and checks a file name against
 * that list. Designs accept every mockup extension plus .idml, and both config types accept only
 * .json. Source and any other type have no list, so GetAllowedExtensionFromName rejects every name
 * for them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    public static class TemplateStorageHelper
    {
        public static readonly string[] ConfigExtensions = {".json"};
        public static readonly string[] CommonExtensions = {
            ".psd", ".ai", ".bmp", ".eps", ".gif",
            ".jpeg", ".jpg", ".pdf", ".png", ".svg", ".tif", ".tiff"
        };
        /// <summary>
        /// This is the same array instance as CommonExtensions, and readonly does not stop element
        /// writes, so changing an element through one name changes the other.
        /// </summary>
        public static readonly string[] MockupExtensions = CommonExtensions;
        /// <summary>
        /// The order is .idml first, then the common list, with duplicates removed.
        /// </summary>
        public static readonly string[] DesignExtensions = new[] {".idml"}.Union(CommonExtensions).ToArray();

        public static IEnumerable<string> GetAllowedExtensions(TemplateImageType type, bool withoutDot = false)
        {
            string[] extensions;
            switch (type)
            {
                case TemplateImageType.Design:
                    extensions = DesignExtensions;
                    break;
                case TemplateImageType.Mockup:
                    extensions = MockupExtensions;
                    break;
                case TemplateImageType.DesignConfig:
                    extensions = ConfigExtensions;
                    break;
                case TemplateImageType.MockupConfig:
                    extensions = ConfigExtensions;
                    break;
                case TemplateImageType.Source:
                    // Returns null rather than an empty list, so callers must check for null
                    // before using the result.
                    return null;
                default:
                    return null;
            }
            if (withoutDot)
            {
                // Removes every dot, so ".tiff" becomes "tiff".
                return extensions.Select(x => x.Replace(".", ""));
            }
            return extensions;
        } 
        public static string GetAllowedExtensionFromName(TemplateImageType type, string name)
        {
            // For example, "Photo.JPG" gives ".JPG", then "JPG", then "jpg". A name with no
            // extension gives an empty string, and a null name gives null; both are rejected just
            // below.
            var extension = Path.GetExtension(name)?.Replace(".", "").ToLower();
            var allowedExtensions = GetAllowedExtensions(type, true);
            if (string.IsNullOrEmpty(extension)||
                allowedExtensions == null)
            {
                return null;
            }
            // This is an exact match against the lowercase dotless list, so "jpeg" passes while
            // "jfif" returns null.
            if (!allowedExtensions.Contains(extension))
            {
                return null;
            }
            return extension;

        }
    }
}
