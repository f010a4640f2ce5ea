using System.IO;
using System.Web.Http;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// The gallery dialog's API: file lists, previews, uploads and design items made from gallery
    /// files. The modes tell how a file of each kind becomes an item.
    /// </summary>
    public partial class ImagePickerController : ApiController
    {
        /// <summary>
        /// How a PSD file is used: as a design (its layers become items) or as the merged image.
        /// </summary>
        public enum PsdActionMode
        {
            Design,
            Merged
        }

        /// <summary>
        /// How an SVG file is used: as a vector image, one shape, a group of shapes, or a clipart
        /// group.
        /// </summary>
        public enum SvgActionMode
        {
            Vector,
            Shape,
            Group,
            Clipart
        }

        /// <summary>
        /// How a PDF page is used: as a vector image or a group of shapes.
        /// </summary>
        public enum PdfActionMode
        {
            Vector,
            Group
        }

        /// <summary>
        /// The path in the folder for the file name, changed to "name (n).ext" with the lowest n
        /// that names no existing file when the name is taken.
        /// </summary>
        public static string GetUniqueFilePath(string folderPath, string fileName)
        {
            var filePath = Path.Combine(folderPath, fileName);
            var name = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);
            for (var i = 1; File.Exists(filePath) || Directory.Exists(filePath); i++)
            {
                filePath = Path.Combine(folderPath, $"{name} ({i}){extension}");
            }
            return filePath;
        }
    }
}
