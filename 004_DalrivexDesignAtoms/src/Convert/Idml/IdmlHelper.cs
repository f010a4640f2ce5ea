/*
 * Collects the image files linked from an IDML document and builds a print area from an IDML page.
 * GetLinksFromId walks every spread item breadth-first through a queue and turns each graphic's
 * file name into a path relative to the document's folder. CreatePrintAreaFromPage turns the page
 * bounds, bleed box and slug box into two margins for a PrintArea.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;

namespace Dalrivex.DesignAtoms.Convert.Idml
{
    public class IdmlHelper
    {
        public static List<string> GetLinksFromId(string filePath)
        {
            // The extension check uses ordinal string equality, so only the exact lower-case
            // ".idml" is accepted; "doc.IDML" returns null.
            if (filePath == null || !Equals(Path.GetExtension(filePath), ".idml"))
            {
                return null;
            }

            using (var idmlReader = new IdmlReader(filePath))
            {
                var result = new List<string>();

                string documentUrl = Path.GetDirectoryName(filePath);
                // A bare file name such as "doc.idml" has an empty directory part, so there is no
                // base folder to make links relative to, and null is returned.
                if (string.IsNullOrEmpty(documentUrl))
                    return null;
                // Items are processed in breadth-first order: top-level items of all spreads
                // first, then their children as they are dequeued, so graphics nested in groups
                // are also found.
                Queue<SpreadItem> queue = new Queue<SpreadItem>(idmlReader.Spreads.SelectMany(x => x.Items));
                while (queue.Count != 0)
                {
                    var item = queue.Dequeue();

                    string linkedImage = (item as GraphicItem)?.GetFileName();
                    if (linkedImage != null)
                    {
                        // The Uri constructor below needs an absolute path or URI and throws on a
                        // relative one.
                        linkedImage = linkedImage.Replace("//", "/");
                        Uri itemUri = new Uri(linkedImage);
                        // The trailing separator makes the base a folder. For example,
                        // "C:\docs\Links\a%20b.jpg" against "C:\docs\" gives "Links/a b.jpg",
                        // because UnescapeDataString turns escapes such as %20 back into
                        // characters.
                        string itemRelativeUri = Uri.UnescapeDataString(new Uri(documentUrl + Path.DirectorySeparatorChar).MakeRelativeUri(itemUri).ToString());
                        // Each link is kept once, in the order it is first met.
                        if (!result.Contains(itemRelativeUri))
                            result.Add(itemRelativeUri);
                    }

                    foreach (var child in item.Items)
                    {
                        queue.Enqueue(child);
                    }
                }



                return result;
            }
        }



        public static PrintArea CreatePrintAreaFromPage(Page page)
        {
            // A null page gives a PrintArea built from two nulls instead of throwing.
            if (page == null)
                return new PrintArea(null, null);

            var rect = page.Bounds;
            Margin out_bridge = Margin.GetMargin(rect, page.BleedBox);
            // The inner margin is the slug-box margin minus the bleed-box margin.
            Margin in_bridge = Margin.GetMargin(rect, page.SlugBox) - out_bridge;

            // Negative parts are clamped to zero. For example, a slug left of 5 and a bleed left
            // of 9 give -4, which is stored as 0.
            in_bridge.Left = Math.Max(0, in_bridge.Left);
            in_bridge.Top = Math.Max(0, in_bridge.Top);
            in_bridge.Right = Math.Max(0, in_bridge.Right);
            in_bridge.Bottom = Math.Max(0, in_bridge.Bottom);

            var printArea = new PrintArea(rect, null, null, out_bridge, in_bridge);
            return printArea;
        }
    }
}
