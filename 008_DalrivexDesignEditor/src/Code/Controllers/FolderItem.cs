/*
 * Plain data holder for one folder: name, path, file count, and a date kept as a string rather
 * than a date type.
 */
namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class FolderItem
    {
        public string Name { get; set; }

        public string Date { get; set; }
        public string Path { get; set; }
        public int FileCount { get; set; }
    }
}
