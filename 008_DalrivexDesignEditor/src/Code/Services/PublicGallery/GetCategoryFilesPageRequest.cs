/*
 * Settings for fetching one page of files from a gallery category, covering its folders, page
 * number and size, allowed extensions, a text filter, a FileOrderBy sort and an optional reversed
 * order.
 */
using Dalrivex.DesignEditor.Code.Controllers;

namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    public class GetCategoryFilesPageRequest
    {
        public string CategoryId { get; set; }

        public string RootFolder { get; set; }
        
        public string Subfolder { get; set; }

        public int PageSize { get; set; }

        public int Page { get; set; }

        public string[] AllowedExtensions { get; set; }

        public string Filter { get; set; }

        public FileOrderBy FileOrderBy { get; set; }

        public bool Reversed { get; set; }
    }
}
