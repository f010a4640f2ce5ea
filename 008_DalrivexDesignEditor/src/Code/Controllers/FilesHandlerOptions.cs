/*
 * Carries the settings FilesHandler reads: extensions to keep, a name substring filter, the sort
 * key and the sort direction. Defaults keep every file, filter nothing and sort by date ascending.
 */
namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class FilesHandlerOptions
    {
        public FilesHandlerOptions(string[] allowedExtensions = null, string filter = "", FileOrderBy fileOrderBy = FileOrderBy.Date, bool reversed = false)
        {
            AllowedExtensions = allowedExtensions;
            Filter = filter;
            FileOrderBy = fileOrderBy;
            Reversed = reversed;
        }
        
        public string[] AllowedExtensions { get; set; }

        public string Filter { get; set; }
        
        public FileOrderBy FileOrderBy { get; set; }
        
        public bool Reversed { get; set; }
    }
}
