/*
 * Computes layout geometry for a surface and runs its layout items. GetOffset negates the top-left
 * corner of either one print area's bleed bounds or the union of all print areas' bleed bounds.
 * Content moved by that offset therefore starts at the origin. GetBoundsData unions the bounds of
 * clones of the non-background items, clips the union to the first print area and makes it
 * relative to that area. ApplyLayout creates a handler for each layout item that is not inside a
 * group, and applies nested layout handlers before the outer one. Every handler comes from the
 * injected factory and is disposed right after use.
 */
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using System;
using System.Drawing;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Provides methods for processing surface meta data
    /// </summary>
    public class SurfaceHandler : ISurfaceHandler
    {
        private readonly IItemHandlerFactory _handlerFactory;

        public SurfaceHandler(IItemHandlerFactory itemHandlerFactory)
        {
            _handlerFactory = itemHandlerFactory;
        }
        
        /// <summary>
        /// Calculates data layout offset
        /// </summary>
        public PointF GetOffset(Surface surface, PrintArea printArea)
        {
            // A null printArea selects the union of all print areas. Example: a rect at left 10,
            // top 20 gives the offset (-10, -20).
            var rect = printArea != null ? GetPrintAreaRect(printArea) : GetPrintAreasRect(surface);
            return new PointF(-rect.Left, -rect.Top);
        }

        /// <summary>
        /// Calculate maximum suitable area for data
        /// </summary>
        public RectangleF GetBoundsData(Surface surface)
        {
            // Items in the container named Const.BgContainerName are skipped, and only Item
            // instances are measured.
            var items = surface.Containers.Where(c => c.Name != Const.BgContainerName)
                .SelectMany(x => x.Items.OfType<Item>()).ToList();

            // Returning early keeps the Min and Max calls below away from an empty sequence, where
            // LINQ would throw.
            if (!items.Any())
                return RectangleF.Empty;

            //find bounds                
            var boundsList = items.Select(item => item.DeepClone<Item>()).Select(itemClone =>
            {
                // Bounds are read from handlers built over deep clones rather than the surface's
                // own items, and each handler is disposed as soon as its Bounds is read.
                using (var itemHandler = _handlerFactory.CreateItemHandler(itemClone))
                    return itemHandler.Bounds;
            }).ToList();

            //union rectangles
            var bounds = RectangleF.FromLTRB(boundsList.Min(x => x.Left), boundsList.Min(x => x.Top),
                boundsList.Max(x => x.Right),
                boundsList.Max(x => x.Bottom));

            // First() throws if the surface has no print areas, and only the first area is used
            // for clipping.
            var printArea = surface.PrintAreas.First().Bounds;

            //calc intersection with printArea
            var result = RectangleF.Intersect(printArea, bounds);
            // Without any overlap, Intersect returns an empty rect, which is returned unshifted.
            // Example: a print area at (100,100) sized 500x500 and bounds from (150,120) to
            // (300,200) give (50,20) with size 150x80.
            if (result.Width > 0 || result.Height > 0)
            {
                result.X = result.X - printArea.Left;
                result.Y = result.Y - printArea.Top;
            }

            return result;
        }

        /// <summary>
        /// Applies layout to all layout-items
        /// </summary>
        public void ApplyLayout(Surface surface)
        {
            // Group children are excluded, so layouts inside groups are only reached as nested
            // handlers of an enclosing layout.
            var layouts = surface.GetAllItems(new GetAllItemsOptions {IncludeGroupItemChildren = false})
                .OfType<LayoutItem>().ToList();

            if (!layouts.Any())
                return;

            foreach (var layout in layouts)
            {
                // The cast throws if the factory returns a handler that is not a
                // LayoutItemHandler.
                using (var layoutHandler = (LayoutItemHandler) _handlerFactory.CreateItemHandler(layout))
                    ApplyLayout(layoutHandler);
            }
        }

        /// <summary>
        /// Get union of printArea bounds as rect
        /// </summary>
        private RectangleF GetPrintAreasRect(Surface surface, bool withMargin = true)
        {
            var printAreaCollection = surface.PrintAreas;

            // The first area's rect seeds Aggregate, and Aggregate then visits that area again,
            // which leaves the union unchanged.
            var firstPrintAreaRect = GetPrintAreaRect(printAreaCollection.First(), withMargin);
            return printAreaCollection.Aggregate(firstPrintAreaRect,
                (result, next) =>
                    RectangleF.Union(result, GetPrintAreaRect(next, withMargin)));
        }

        /// <summary>
        /// withMargin true takes the NotExpandedBleed bounds, and false takes the plain Bounds.
        /// </summary>
        private RectangleF GetPrintAreaRect(PrintArea printArea, bool withMargin = true)
        {
            if (!withMargin)
                return printArea.Bounds;
            return printArea.GetBounds(PrintAreaBoundsType.NotExpandedBleed);
        }

        private void ApplyLayout(LayoutItemHandler layoutItemHandler)
        {
            // Nested layout handlers run in reverse of the order GetNestedItemHandlers returns
            // them, and the outer handler runs last.
            foreach (var itemHandler in layoutItemHandler.GetNestedItemHandlers().OfType<LayoutItemHandler>().Reverse())
            {
                itemHandler.ApplyLayout();
            }

            layoutItemHandler.ApplyLayout();
        }
    }
}
