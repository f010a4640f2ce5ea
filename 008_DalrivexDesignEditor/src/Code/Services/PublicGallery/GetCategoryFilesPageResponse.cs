/*
 * Holds one page of category files together with the total file count and total page count.
 */
using System.Collections.Generic;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    public class GetCategoryFilesPageResponse
    {
        public IEnumerable<CategoryFileInfo> PageFiles { get; set; }

        public int TotalFiles { get; set; }

        public int TotalPages { get; set; }
    }
}
