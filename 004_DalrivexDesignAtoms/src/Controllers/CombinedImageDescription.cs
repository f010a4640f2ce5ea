/*
 * Plain data holder for a file cache id, rectangles keyed by string, and a list of large image
 * ids; only the dictionary starts non-null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Dalrivex.DesignAtoms.Controllers
{
    public class CombinedImageDescription
    {
        public string FileCacheId { get; set; }
        public Dictionary<string, Rectangle> ItemsRectangles { get; set; } = new Dictionary<string, Rectangle>();
        public List<string> LargeImagesIds { get; set; }
    }
}
