/*
 * Holds a gallery category's id, name, file count and creation date as public fields.
 */
using System.Web.Script.Serialization;

namespace Dalrivex.DesignEditor.Code.ImagePicker
{
    public class DateGalleryCategory
    {
        public string Id;
        public string Name;
        public int FileCount;
        public string DateCreated;
    }
}
