/*
 * Settings for listing public gallery categories: where to look, which file extensions count, and
 * flags for an "all" category, the root category, and leaving out empty categories.
 */
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignEditor.Code.Services.PublicGallery
{
    public class GetCategoriesRequest
    {
        public GetCategoriesRequest()
        {
        }

        public bool AllowAllCategory { get; set; }

        public bool AllowRootCategory { get; set; }

        public string RootFolder { get; set; }

        public string Subfolder { get; set; }

        public string[] AllowedExtensions { get; set; }

        public bool FilterEmptyCategory { get; set; }
    }
}
