/*
 * Carries a list of CategoryFileInfo items together with three integer values that callers set
 * when filling a page of results.
 */
using System.Collections.Generic;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class PageFilesResult
    {
        public int FirstFileStartIndex { get; set; }
        public int LastFileEndIndex { get; set; }
        public int TotalFiles { get; set; }
        public List<CategoryFileInfo> Files { get; set; }

        public PageFilesResult()
        {
            Files = new List<CategoryFileInfo>();
            // Starts at -1 rather than the default 0, so a result that is never filled in does not
            // report an end at index 0.
            LastFileEndIndex = -1;
        }
    }
}
