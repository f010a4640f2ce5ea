using Dalrivex.DesignEditor.Code.ImagePicker;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// A gallery category as the gallery dialog lists it.
    /// </summary>
    public class GalleryCategory
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int FileCount { get; set; }

        /// <summary>
        /// True for the category of the gallery's root folder.
        /// </summary>
        public bool IsRoot { get; set; }

        /// <summary>
        /// True for the synthetic category that lists the files of every category.
        /// </summary>
        public bool IsAll { get; set; }
    }

    /// <summary>
    /// A file (one page of it for multi-page files) found in a gallery category.
    /// </summary>
    public class CategoryFileInfo
    {
        public string FileName { get; set; }
        public int PageIndex { get; set; }

        /// <summary>
        /// The delete URL of the category the file belongs to; files are grouped by it.
        /// </summary>
        public string CategoryDeleteUrl { get; set; }

        public MetaData MetaData { get; set; }
    }

    /// <summary>
    /// A gallery file (or one page of it) as the gallery dialog shows it.
    /// </summary>
    public class GalleryItem
    {
        public string StorageId { get; set; }
        public string Name { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public string DateCreated { get; set; }
        public string DeleteUrl { get; set; }
        public string OriginalUrl { get; set; }
        public bool EditingEnabled { get; set; }
        public bool IsUserImage { get; set; }
        public bool IsVector { get; set; }
        public int PageIndex { get; set; }

        /// <summary>
        /// The names of the other pages of the same file.
        /// </summary>
        public string[] LinkedPages { get; set; }

        public string Path { get; set; }
    }

    /// <summary>
    /// One page of a user's gallery files.
    /// </summary>
    public class GetFilesResponse
    {
        public bool Success { get; set; }
        public int Total { get; set; }
        public int Page { get; set; }

        /// <summary>
        /// The next page's index, or -1 on the last page.
        /// </summary>
        public int NextPage { get; set; }

        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public GalleryItem[] Items { get; set; }
    }
}
