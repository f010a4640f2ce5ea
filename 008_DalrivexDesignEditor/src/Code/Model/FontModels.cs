using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// One font of a batch preview: the font and the text drawn with it.
    /// </summary>
    public class FontPreviewItem
    {
        public string PostscriptName { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// A request for one image with a preview line for each item. Its hash code depends only on
    /// its values, so equal requests find the same cached response.
    /// </summary>
    public class BatchFontsPreviewRequest
    {
        public float Scale { get; set; } = 1;
        public float FontSize { get; set; }
        public List<FontPreviewItem> Items { get; set; } = new List<FontPreviewItem>();

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Scale.GetHashCode();
                hash = hash * 397 ^ FontSize.GetHashCode();
                foreach (var item in Items ?? Enumerable.Empty<FontPreviewItem>())
                {
                    hash = hash * 397 ^ (item?.PostscriptName?.GetHashCode() ?? 0);
                    hash = hash * 397 ^ (item?.Text?.GetHashCode() ?? 0);
                }
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is BatchFontsPreviewRequest other
                   && other.Scale == Scale && other.FontSize == FontSize
                   && (other.Items ?? new List<FontPreviewItem>()).Select(i => (i?.PostscriptName, i?.Text))
                       .SequenceEqual((Items ?? new List<FontPreviewItem>()).Select(i => (i?.PostscriptName, i?.Text)));
        }

        public override string ToString()
        {
            return $"scale: {Scale} fontSize: {FontSize} items: " +
                   string.Join(", ", (Items ?? new List<FontPreviewItem>()).Select(i => $"{i?.PostscriptName} \"{i?.Text}\""));
        }
    }

    /// <summary>
    /// The preview image (a file cache id) and the size of each item's cell in it.
    /// </summary>
    public class BatchFontsPreviewResponse
    {
        public string FileId { get; set; }
        public int ItemWidth { get; set; }
        public int ItemHeight { get; set; }
    }

    public class FontItemResponse
    {
        public string PostScriptName { get; set; }
        public string Family { get; set; }
        public string FullName { get; set; }
        public string Style { get; set; }
        public string Path { get; set; }
    }

    public class FontFolderResponse
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public IEnumerable<FontFolderResponse> Folders { get; set; }
        public IEnumerable<FontItemResponse> Items { get; set; }
    }
}
