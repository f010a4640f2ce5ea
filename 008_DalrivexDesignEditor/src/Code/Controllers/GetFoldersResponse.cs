/*
 * Plain data holder that pairs a FolderItem array with integer Total, Page and PageSize values,
 * with no logic linking them.
 */
namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class GetFoldersResponse
    {
        public int Total { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public FolderItem[] Folders { get; set; }
    }
}
