/*
 * Lays out the children of a layout item one after another along a row or a column, and hides the
 * layout when all its text children are empty. Init makes sure a child order exists in the item's
 * "$layoutItemsOrder" tag. If the tag is missing, it sorts the children by position along the main
 * axis in the layout's unrotated frame. ApplyLayout then fills the source rectangle from the
 * children's union if it is empty. Next it places each non-hidden child at a cursor that moves by
 * the child's far edge plus the margin, shifts the whole run for the anchor, rotates positions
 * back by the layout angle and rebuilds the source rectangle. The resolved order is cached in
 * _sortedItemHandlers and reused by every later pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Templates;
using Newtonsoft.Json.Linq;
using RectangleF = System.Drawing.RectangleF;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Group handler that positions its children only when the item carries AutoLayoutSettings; the
    /// emptiness, visibility, nesting and drawing rules below apply whatever the settings are.
    /// </summary>
    public class LayoutItemHandler : GroupItemHandler
    {
        public LayoutItemHandler(
            IConfiguration configuration, 
            IFileCache fileCache, 
            IColorManagement colorManagement, 
            ILogger ccLogger,
            IGmColorConverter gmColorConverter,
            LayoutItem item)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {}

        /// <summary>
        /// The as-cast yields null if the base item is not a LayoutItem; the constructor is typed
        /// to receive a LayoutItem.
        /// </summary>
        public LayoutItem Item => base.Item as LayoutItem;

        public override bool IsEmpty
        {
            get
            {
                // The candidates are unlocked text handlers of either kind, plus nested layouts
                // whether locked or not: && binds tighter than ||, so the Locked test applies only
                // to the text checks.
                var containsText = ItemHandlers
                    .Where(
                        x => (x is BaseTextItemHandler || x is NewBaseTextItemHandler) && x.Item.Locked == false ||
                             x is LayoutItemHandler);
                // With no candidates, for example only images or only locked text, the layout
                // never counts as empty.
                if (!containsText.Any())
                {
                    return false;
                }

                // Empty only if every candidate is empty. Example: two unlocked texts, one blank
                // and one with content, gives false.
                return !containsText.Any(x => x.IsEmpty == false);
            }
        }

        public override bool Visible
        {
            // The getter folds in IsEmpty, but the setter stores only the base flag, so setting
            // true can still read back false while the layout is empty.
            get => base.Visible && !IsEmpty;
            set => base.Visible = value;
        }

        /// <summary>
        /// Empty text handlers of either kind are dropped from the base result whatever their
        /// Locked state, and base order is kept; nested layouts stay even when empty.
        /// </summary>
        public override List<ItemHandler> GetNestedItemHandlers(bool excludeGroupItems = false, bool reversedZOrder = false, bool onlyVisible = false)
        {
            var result = base.GetNestedItemHandlers(excludeGroupItems, reversedZOrder, onlyVisible);
            var finalResult = new List<ItemHandler>();
            foreach (var ih in result)
            {
                switch (ih)
                {
                    // Both case labels share the continue, so an empty text handler of either kind
                    // is skipped.
                    case BaseTextItemHandler handlerText when handlerText.IsEmpty:
                    case NewBaseTextItemHandler handlerNewText when handlerNewText.IsEmpty:
                        continue;
                }

                finalResult.Add(ih);
            }

            return finalResult;
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            // An empty layout draws none of its children; otherwise each direct child draws itself
            // in list order with the same arguments.
            if (IsEmpty)
            {
                return;
            }
            ItemHandlers?.ForEach(itemHandler => itemHandler.Draw(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, pdfCompression, isPreview, isSingleColorTargetContainer, isPdfRenderDeviceProfileEnabled));
        }

        public void ApplyLayout()
        {
            // Order matters: the source rectangle is filled only if still empty, so the first pass
            // starts from the children's union; ApplyLayoutImpl then moves children and rebuilds
            // it with reset.
            InitSourceRectangle();
            ApplyLayoutImpl();
        }

        /// <summary>
        /// Keeps an existing source rectangle unless reset is set. Otherwise it becomes the union
        /// of the non-empty children, and the angle is taken from the union. If every child is
        /// empty, the source rectangle is left as it is.
        /// </summary>
        private void InitSourceRectangle(bool reset = false)
        {
            if (!Item.SourceRectangle.IsEmpty && !reset)
            {
                return;
            }

            RotatedRectangleF sourceRectangle = null;
            // Every child must be a BaseRectangleItemHandler, or Cast throws while the list is
            // built; empty children take no part in the union.
            var baseRectangleItemHandlers =
                ItemHandlers.Cast<BaseRectangleItemHandler>().Where(x => !x.IsEmpty).ToList();
            foreach (var itemHandler in baseRectangleItemHandlers)
            {
                // Text sizes are refreshed first so the union uses each text's current extent.
                if (itemHandler is BaseTextItemHandler)
                {
                    (itemHandler as BaseTextItemHandler).UpdateSize();
                }
                var itemHandlerRect = itemHandler.Rectangle;
                // The first child's rectangle seeds the union, and each later child widens it.
                sourceRectangle = sourceRectangle != null
                    ? RotatedRectangleF.Union(sourceRectangle, itemHandlerRect)
                    : itemHandlerRect;
            }

            if (sourceRectangle == null)
            {
                return;
            }

            // The item keeps the union as an axis-aligned rectangle, and its transform is rebuilt
            // from the union's angle alone with the other arguments fixed.
            Item.SourceRectangle = sourceRectangle.ToRectangleF();
            Item.Transform = new Transform(1, 1, 0, 0, sourceRectangle.Angle);
        }

        /// <summary>
        /// Control bounds follow the stored source rectangle, not the children's live extent.
        /// </summary>
        internal override RectangleF ControlBounds => Item.SourceRectangle;

        public override RotatedRectangleF Rectangle
        {
            get => base.Rectangle;
            // Assigning a rectangle keeps the item's source rectangle and transform angle in step
            // with it; nested layouts are moved through this setter by
            // _setItemHandlerPositionRectangle.
            set
            {
                base.Rectangle = value;
                Item.SourceRectangle = value.ToRectangleF();
                Item.Transform = new Transform(1, 1, 0, 0, value.Angle);
            }
        }

        public void Init()
        {
            // An existing order tag is never regenerated here, even when it no longer matches the
            // children.
            if (GetItemsOrder() == null)
            {
                UpdateItemsOrder();
            }

            ApplyLayout();
        }

        /// <summary>
        /// Infers settings from a set of rectangles, filling only the arguments left null.
        /// Inferring orientation or alignment needs at least one rectangle, and inferring margin
        /// needs at least two, because Max and Min throw on empty sequences.
        /// </summary>
        public static AutoLayoutSettings GenerateAutoLayoutSettings(List<System.Drawing.RectangleF> rectangles,
            AutoLayoutSettings.AutoLayoutAlignItems? alignItems = null,
            AutoLayoutSettings.AutoLayoutOrientation? orientation = null,
            int? margin = null,
            AutoLayoutSettings.AutoLayoutAnchorPoint? anchorPoint = null)
        {
            var layoutSettings = new AutoLayoutSettings();
            var lefts = rectangles.Select(rectangle => rectangle.Left).ToList();
            var rights = rectangles.Select(rectangle => rectangle.Right).ToList();
            var tops = rectangles.Select(rectangle => rectangle.Top).ToList();
            var bottoms = rectangles.Select(rectangle => rectangle.Bottom).ToList();
            var centers = rectangles.Select(rectangle => new PointF(rectangle.X + rectangle.Width / 2,
                rectangle.Y + rectangle.Height / 2)).ToList();

            var horizontalCenters = centers.Select(center => center.X).ToList();
            var verticalCenters = centers.Select(center => center.Y).ToList();
            if (orientation == null)
            {
                // The axis along which the centres spread more becomes the main axis. Example:
                // centre x 10, 60, 110 (range 100) and y 20, 25, 20 (range 5) give Horizontal; a
                // tie gives Vertical.
                var horizontalRangeCentersSize = horizontalCenters.Max() - horizontalCenters.Min();
                var verticalRangeCentersSize = verticalCenters.Max() - verticalCenters.Min();
                orientation = horizontalRangeCentersSize > verticalRangeCentersSize
                    ? AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                    : AutoLayoutSettings.AutoLayoutOrientation.Vertical;
            }
            layoutSettings.Orientation = orientation.Value;
            // Anchor defaults to Start, which leaves positions untouched in _applyAnchor.
            layoutSettings.AnchorPoint = anchorPoint ?? AutoLayoutSettings.AutoLayoutAnchorPoint.Start;
            
            // Cases are tried in order: a shared edge or centre along the cross axis picks that
            // alignment, and None is used only when none line up. Edge is checked before
            // centre, then the far edge.
            if (alignItems == null)
            {
                switch (layoutSettings.Orientation)
                {
                    // For a row the cross axis is vertical. Example: tops 10, 10, 10 give Start
                    // even if the bottoms differ; the float comparison goes through
                    // EqualsOfFloatNumbers.
                    case AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                        when Model.Math.Utils.EqualsOfFloatNumbers(tops.Max(), tops.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.Start;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                        when Model.Math.Utils.EqualsOfFloatNumbers(verticalCenters.Max(), verticalCenters.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.Center;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                        when Model.Math.Utils.EqualsOfFloatNumbers(bottoms.Max(), bottoms.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.End;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Horizontal:
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.None;
                        break;
                    // For a column the cross axis is horizontal, so lefts, horizontal centres and
                    // rights are tested in that order.
                    case AutoLayoutSettings.AutoLayoutOrientation.Vertical
                        when Model.Math.Utils.EqualsOfFloatNumbers(lefts.Max(), lefts.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.Start;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Vertical
                        when Model.Math.Utils.EqualsOfFloatNumbers(horizontalCenters.Max(), horizontalCenters.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.Center;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Vertical
                        when Model.Math.Utils.EqualsOfFloatNumbers(rights.Max(), rights.Min()):
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.End;
                        break;
                    case AutoLayoutSettings.AutoLayoutOrientation.Vertical:
                        alignItems = AutoLayoutSettings.AutoLayoutAlignItems.None;
                        break;
                }
            }
            layoutSettings.AlignItems = alignItems.Value;
            
            // Gaps are measured in leading-edge order along the main axis, whatever order the
            // input list has.
            var alignedRectangles = layoutSettings.Orientation == AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                ? rectangles.OrderBy(rectangle => rectangle.Left).ToList()
                : rectangles.OrderBy(rectangle => rectangle.Top).ToList();
            
            var margins = new List<int>();
            // Each gap is the next rectangle's leading edge minus the previous one's trailing
            // edge; overlaps give negatives and the int cast truncates toward zero. Example: spans
            // 0–40 and 50–90 give 10, 30.7–40 then 43.2 gives 3.
            for (int i = 1; i < alignedRectangles.Count; i++)
            {
                var prevRectangle = alignedRectangles[i-1];
                var curRectangle = alignedRectangles[i];
                margins.Add((int)(layoutSettings.Orientation == AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                    ? curRectangle.Left - prevRectangle.Right
                    : curRectangle.Top - prevRectangle.Bottom));
            }
            if (margin == null)
            {
                // The smallest gap wins, clamped at zero. Example: gaps 10, 15 and -3 give a
                // margin of 0.
                margin = Math.Max(0, margins.Min());
            }
            layoutSettings.Margin = margin.Value;
            return layoutSettings;
        }

        /// <summary>
        /// The created handler is not returned; only what Init writes to the item, such as the
        /// order tag and source rectangle, remains. The cast throws if the factory builds another
        /// handler type.
        /// </summary>
        public static void InitLayoutItem(IItemHandlerFactory itemHandlerFactory, LayoutItem layoutItem)
        {
           ((LayoutItemHandler)itemHandlerFactory.CreateItemHandler(layoutItem)).Init();
        }

        #region LayoutItemsOrder

        /// <summary>
        /// Static field shared by all instances; the key under which the ordered child ids are kept
        /// in the item's tags.
        /// </summary>
        static string _layoutItemsOrderTagKey = "$layoutItemsOrder";

        /// <summary>
        /// Returns null when the tag is absent, null or of an unexpected type; the unexpected type
        /// is also logged as a warning.
        /// </summary>
        private string[] GetItemsOrder()
        {
            if (!Item.Tags.ContainsKey(_layoutItemsOrderTagKey))
            {
                return null;
            }

            string[] stringOrder = null;
            var keysVal = Item.Tags[_layoutItemsOrderTagKey];
            if (keysVal == null)
            {
                return null;
            }

            // A JArray appears when the tags were read from JSON; a string[] is what SetItemsOrder
            // writes.
            if (keysVal is JArray)
            {
                stringOrder = (keysVal as JArray).ToObject<string[]>();
            }
            else if (keysVal is string[])
            {
                stringOrder = (string[])keysVal;
            }
            else
            {
                _logger.WarnExt(string.Format("Unexpected type of {0} tag: {1}", _layoutItemsOrderTagKey,
                    keysVal.GetType()));
            }

            return stringOrder;
        }

        private void UpdateItemsOrder()
        {
            // Only auto-layout items keep an order tag.
            if (!(Item.LayoutSettings is AutoLayoutSettings))
            {
                return;
            }

            // A tag whose count and ids match the children is left alone.
            if (ValidateItemsOrder())
            {
                return;
            }

            // A new order is written only when no tag exists, so a tag that fails validation stays
            // as it is.
            if (GetItemsOrder() == null)
            {
                // InitSortedItemHandlers also fills the cache, so the next GetSortedItemHandlers
                // returns this list without reading the tag.
                var newOrder = InitSortedItemHandlers().Select(x => x.Item.Id).ToArray();
                SetItemsOrder(newOrder);
            }
        }

        public List<Model.Items.Item> GetSortedItems()
        {
            // Null when there is neither a cached order nor an order tag.
            return GetSortedItemHandlers()?.Select(h => h.Item).ToList();
        }

        /// <summary>
        /// Orders children by their leading edge along the main axis after both are rotated back by
        /// the layout angle around the layout centre, so a rotated layout sorts in its own frame.
        /// </summary>
        private class ItemHandlerComparer : IComparer<BaseRectangleItemHandler>
        {
            private readonly AutoLayoutSettings.AutoLayoutOrientation _orientation;
            private readonly PointF _center;
            private readonly double _angle;

            public ItemHandlerComparer(AutoLayoutSettings.AutoLayoutOrientation orientation,PointF center, double angle)
            {
                _orientation = orientation;
                _center = center;
                _angle = angle;
            }

            /// <summary>
            /// Static NLog logger, used only when a comparison throws.
            /// </summary>
            private static readonly NLog.ILogger _logger = NLog.LogManager.GetLogger("LayoutItemHandler");
            public int Compare(BaseRectangleItemHandler aHandler, BaseRectangleItemHandler bHandler)
            {
                try
                {
                    var a = aHandler.Rectangle.Clone();
                    a.RotateAt(-_angle, _center);
                    var b = bHandler.Rectangle.Clone();
                    b.RotateAt(-_angle, _center);
                    // Convert.ToInt32 rounds the float difference to the nearest integer, so edges
                    // less than half a unit apart compare as equal, and List.Sort may then put
                    // those children in either order.
                    return _orientation == AutoLayoutSettings.AutoLayoutOrientation.Horizontal
                        ? System.Convert.ToInt32(a.Bounds.Left - b.Bounds.Left)
                        : System.Convert.ToInt32(a.Bounds.Top - b.Bounds.Top);
                }
                catch (global::System.Exception ex)
                {
                    // Builds a description of each handler that survives a null handler or a null
                    // rectangle, so the log line itself cannot throw.
                    var handlerDescriptor = new Func<BaseRectangleItemHandler, string>(handler =>
                    {
                        if (handler == null) return "<null>";
                        var sb = new StringBuilder();
                        sb.Append("[" + handler.GetType().Name + "#" + handler.Name + "]");
                        sb.Append("(rect: ");
                        if (handler.Rectangle == null) sb.Append("null");
                        else sb.Append(handler.Rectangle.ToString());
                        sb.Append(")");
                        return sb.ToString();
                    });
                    var message = "Exception in compare: " +
                                  "handlerA: {" + handlerDescriptor.Invoke(aHandler) + "} " +
                                  "handlerB: {" + handlerDescriptor.Invoke(bHandler) + "}" + 
                                  ex.Message;
                    _logger.ErrorExt(ex, message);
                    // The bare throw rethrows the original exception after logging; List.Sort
                    // wraps it in an InvalidOperationException.
                    throw;
                }
            }
        }
        
        private List<ItemHandler> InitSortedItemHandlers()
        {
            // The centre comes from the stored source rectangle treated as unrotated, and the
            // angle from the item's transform, so the sort uses whatever frame the item holds at
            // call time.
            var centerPoint = new RotatedRectangleF(Item.SourceRectangle, 0f).Center;
            var angle = Item.Transform.Angle;
            var comparer = new ItemHandlerComparer(
                (Item.LayoutSettings as AutoLayoutSettings).Orientation,
                centerPoint,
                angle);
            
            // A new list is sorted, so the ItemHandlers list keeps its own order.
            var sortedItems = ItemHandlers.Cast<BaseRectangleItemHandler>().ToList();
            try
            {
                sortedItems.Sort(comparer);
            }
            catch (InvalidOperationException e)
            {
                // Unwraps the comparer's exception that List.Sort wrapped, so callers see the
                // original error type.
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }

                throw;
            }

            // Caches the sorted list for GetSortedItemHandlers.
            _sortedItemHandlers = sortedItems.Cast<ItemHandler>().ToList();
            return _sortedItemHandlers;
        }

        private bool ValidateItemsOrder()
        {
            var order = GetItemsOrder();
            if (order == null)
            {
                return false;
            }

            // A count mismatch means children were added or removed since the tag was written.
            if (order.Length != Item.Items.Count)
            {
                return false;
            }

            var itemIds = Item.Items.Select(x => x.Id).ToList();
            // Only count and membership are compared, so duplicate ids can pass. Example: tag A, A
            // for children A, B returns true.
            return order.All(x => itemIds.Contains(x));
        }

        private void SetItemsOrder(string[] ids)
        {
            // Stores a string[], which GetItemsOrder reads back without conversion.
            Item.Tags[_layoutItemsOrderTagKey] = ids;
        }

        /// <summary>
        /// Once set, this cache is never cleared by this class, so later tag or child changes are
        /// not seen by GetSortedItemHandlers.
        /// </summary>
        List<ItemHandler> _sortedItemHandlers = null;

        private List<ItemHandler> GetSortedItemHandlers()
        {
            if (_sortedItemHandlers != null)
            {
                return _sortedItemHandlers;
            }
            
            var order = GetItemsOrder();
            if (order == null)
            {
                return null;
            }


            var result = new List<ItemHandler>();
            var itemHandlers = ItemHandlers;
            // Throws when child and tag counts differ; an id without a matching child makes First
            // throw, and a repeated id adds the same handler twice.
            if (itemHandlers.Count != order.Length)
            {
                throw new global::System.Exception("itemsOrder length does not match itemHandlers length");
            }

            foreach (var itemsOrderElement in order)
            {
                var itemHandler = itemHandlers.First(x => x.Item.Id == itemsOrderElement);
                result.Add(itemHandler);
            }

            _sortedItemHandlers = result;
            return _sortedItemHandlers;
        }

        #endregion
        
        /// <summary>
        /// Keeps a handler unless it is an empty text handler of either kind or an empty nested
        /// layout; every other handler type is kept, and unlike IsEmpty the Locked flag is ignored.
        /// </summary>
        private readonly Func<ItemHandler, bool> _filterHiddenItems = itemHandler =>
            !(itemHandler is BaseTextItemHandler
               ? ((BaseTextItemHandler) itemHandler).IsEmpty
               : (!(itemHandler is NewBaseTextItemHandler) ? itemHandler is LayoutItemHandler && ((LayoutItemHandler) itemHandler).IsEmpty : ((NewBaseTextItemHandler) itemHandler).IsEmpty));

        /// <summary>
        /// Returns whether any child actually moved; false when the item has no auto-layout
        /// settings or no resolved order.
        /// </summary>
        private bool ApplyLayoutImpl()
        {
            if (!(Item.LayoutSettings is AutoLayoutSettings))
            {
                return false;
            }

            var itemHandlers = GetSortedItemHandlers();
            if (itemHandlers == null || itemHandlers.Count == 0)
            {
                return false;
            }

            // The layout's rotated rectangle; positions are worked out in its axis-aligned form
            // and rotated back by _setItemHandlerPosition.
            var layoutRectangle = Rectangle;
            var layoutSettings = Item.LayoutSettings as AutoLayoutSettings;
            var layoutAngle = Item.Transform.Angle;

            var layoutRect = layoutRectangle.ToRectangleF();
            // The cursor starts at the alignment point on the layout's leading edge.
            var currentPoint = _getOriginalPoint(layoutRect, layoutSettings.AlignItems, layoutSettings.Orientation);
            var itemHandlersFiltered = itemHandlers.Where(itemHandler => _filterHiddenItems(itemHandler)).ToList();
            var elementsPositionRects = new List<System.Drawing.RectangleF>();
            foreach (var itemHandler in itemHandlersFiltered.Cast<BaseRectangleItemHandler>())
            {
                var elementPositionRect = _getItemHandlerPositionRect(itemHandler, layoutRectangle, currentPoint,
                    layoutSettings.AlignItems, layoutSettings.Orientation);
                // The offset runs from the layout's leading edge to the child's far edge, plus the
                // margin. Example: column with top 100, margin 10, first child placed at top 100
                // with height 30 gives offset 40, so the next cursor sits at y 140.
                var offset = _getPositionRectOffset(layoutSettings.Orientation, layoutRect, elementPositionRect) +
                             layoutSettings.Margin;
                currentPoint = _getOriginalPoint(layoutRect, layoutSettings.AlignItems, layoutSettings.Orientation,
                    offset);
                elementsPositionRects.Add( elementPositionRect);
            }

            // The anchor shift is applied once to the whole run, after every position is known.
            elementsPositionRects =
                _applyAnchor(elementsPositionRects, layoutRect, layoutSettings.AnchorPoint, layoutSettings.Orientation);

            var hasChanges = false;
            var i = 0;
            // The same filtered list is walked again, so index i pairs each child with the
            // rectangle computed for it.
            foreach (var itemHandler in itemHandlersFiltered.Cast<BaseRectangleItemHandler>())
            {
                var elementsPositionRect = elementsPositionRects[i++];
                var hasChanges1 = _setItemHandlerPosition(itemHandler, layoutRectangle, elementsPositionRect);
                hasChanges |= hasChanges1;
            }

            // With reset set, the source rectangle is rebuilt from the moved children; when every
            // child is hidden it is kept.
            if (itemHandlersFiltered.Any())
            {
                InitSourceRectangle(true);
            }

            return hasChanges;
        }

        /// <summary>
        /// Shifts all computed rectangles by one offset so the union of the run lines up with the
        /// layout's centre or its right or bottom edge along the main axis. Start returns the
        /// list unchanged, because the positions already start at the left or top. Example: run
        /// union centre x 80, layout centre x 100, Center anchor gives dx = -20, so every rectangle
        /// moves 20 to the right.
        /// </summary>
        private List<System.Drawing.RectangleF> _applyAnchor(List<System.Drawing.RectangleF> inputRects, System.Drawing.RectangleF layoutRect, AutoLayoutSettings.AutoLayoutAnchorPoint anchorPoint, AutoLayoutSettings.AutoLayoutOrientation orientation)
        {
            // Aggregate without a seed throws on an empty list, so empty input is returned first.
            if (inputRects.Count == 0)
            {
                return inputRects;
            }
            if (anchorPoint == AutoLayoutSettings.AutoLayoutAnchorPoint.Start)
            {
                return inputRects;
            }

            Func<List<System.Drawing.RectangleF>, PointF> getDiff = (rects) =>
            {
                float dx = 0;
                float dy = 0;
                // The union of the run is compared with the layout along the main axis only; the
                // cross offset stays 0.
                var boundsRect = rects.Aggregate(System.Drawing.RectangleF.Union);
                if (orientation == AutoLayoutSettings.AutoLayoutOrientation.Horizontal)
                {
                    if (anchorPoint == AutoLayoutSettings.AutoLayoutAnchorPoint.Center)
                    {
                        dx = boundsRect.GetCenter().X - layoutRect.GetCenter().X;
                    }
                    else if (anchorPoint == AutoLayoutSettings.AutoLayoutAnchorPoint.End)
                    {
                        // Example: run right 150, layout right 200 gives dx = -50, so every
                        // rectangle moves 50 to the right.
                        dx = boundsRect.Right - layoutRect.Right;
                    }
                    else
                    {
                        // Only Center and End reach this point, because Start already
                        // returned earlier.
                        throw new global::System.Exception(
                            $"Invalid _applyAnchor operation. Orientation: '{orientation}' AnchorPoint: '{anchorPoint}'");
                    }
                }
                else
                {
                    if (anchorPoint == AutoLayoutSettings.AutoLayoutAnchorPoint.Center)
                    {
                        dy = boundsRect.GetCenter().Y - layoutRect.GetCenter().Y;
                    }
                    else if (anchorPoint == AutoLayoutSettings.AutoLayoutAnchorPoint.End)
                    {
                        // Same rule for a column: a negative dy moves the run down until its
                        // bottom meets the layout bottom.
                        dy = boundsRect.Bottom - layoutRect.Bottom;
                    }
                    else
                    {
                        throw new global::System.Exception(
                            $"Invalid _applyAnchor operation. Orientation: '{orientation}' AnchorPoint: '{anchorPoint}'");
                    }
                }

                return new PointF(dx, dy);
            };
            
            var diff = getDiff(inputRects);
            // The diff is subtracted, so a run left or above its target moves toward it.
            var outputRects =
                inputRects.Select(x => new System.Drawing.RectangleF(x.Left - diff.X, x.Top - diff.Y, x.Width, x.Height))
                    .ToList();
            return outputRects;
        }
        
        private bool _setItemHandlerPosition(BaseRectangleItemHandler mainItemHandler, RotatedRectangleF originalRectangle, System.Drawing.RectangleF elementPositionRect)
        {
            // Declared before assignment so the lambda can refer to itself and be handed to
            // containers for their nested handlers.
            Func<ItemHandler, bool> setRectangle = null; 
            setRectangle = (inputItemHandler) => { 
                var itemHandler = (BaseRectangleItemHandler) inputItemHandler; 
                var itemHandlerRect = itemHandler.Rectangle; 
                var originalItemHandlerRect = itemHandlerRect.Clone(); 
                // Rotates back around the layout centre so the child's bounds can be compared with
                // the target in the unrotated frame.
                itemHandlerRect.RotateAt(-originalRectangle.Angle, originalRectangle.Center); 
                var itemHandlerRectF = itemHandlerRect.Bounds; 
                // Moves the bounds' top-left onto the target's top-left. Example: bounds left 20,
                // target left 35 gives dx = 15; the rectangle is then rotated back by the layout
                // angle.
                var dx = elementPositionRect.Left - itemHandlerRectF.Left; 
                var dy = elementPositionRect.Top - itemHandlerRectF.Top; 
                itemHandlerRect.Translate(dx, dy); 
                itemHandlerRect.RotateAt(originalRectangle.Angle, originalRectangle.Center); 
                // An unchanged rectangle is not written back, and false tells ApplyLayoutImpl
                // nothing moved.
                if (RotatedRectangleF.AreEqual(originalItemHandlerRect, itemHandlerRect)) 
                    return false; 
                _setItemHandlerPositionRectangle(itemHandler, itemHandlerRect, setRectangle); 
                return true;
            }; 
            return setRectangle(mainItemHandler);
        }

        void _setItemHandlerPositionRectangle(BaseRectangleItemHandler itemHandler, RotatedRectangleF itemHandlerRect, Func<ItemHandler, bool> setRectangle)
        {
            // A nested layout only gets its rectangle assigned, and its setter also resets its
            // source rectangle and transform.
            if (itemHandler is LayoutItemHandler)
            {
                itemHandler.Rectangle = itemHandlerRect;
            }
            else
            {
                itemHandler.Rectangle = itemHandlerRect;
                // Containers get the same delegate for their nested handlers; text handlers resize
                // after the move.
                if (itemHandler is IContainerItemHandler)
                {
                    (itemHandler as IContainerItemHandler)?.UpdateNestedItemHandlers(setRectangle);
                }
                else if (itemHandler is BaseTextItemHandler)
                {
                    (itemHandler as BaseTextItemHandler).UpdateSize();    
                }
            }
        }

        /// <summary>
        /// Returns the child's axis-aligned bounds, relative to the layout angle, moved so that its
        /// alignment point lands on currentPoint. With None alignment only the main axis
        /// moves, so the cross-axis position the child already had is kept.
        /// </summary>
        private RectangleF _getItemHandlerPositionRect(BaseRectangleItemHandler element,
            RotatedRectangleF layoutRectangle, PointF currentPoint, AutoLayoutSettings.AutoLayoutAlignItems alignItems,
            AutoLayoutSettings.AutoLayoutOrientation orientation)
        {
            var elementRect = element.Rectangle;
            // Subtracting the layout angle expresses the child in the layout's frame before its
            // bounds are taken.
            elementRect.Angle -= layoutRectangle.Angle;
            var elementPositionRect = elementRect.Bounds;
            var originPoint = _getOriginalPoint(elementPositionRect, alignItems, orientation);
            // The shift carries the child's own alignment point onto the cursor. Example: column
            // with Center alignment, cursor x 100 and child bounds 60–100 (centre 80) give dx =
            // 20, so x becomes 80–120.
            var dPoint = currentPoint - originPoint;
            // With None, a row moves only X and a column moves only Y.
            if (alignItems != AutoLayoutSettings.AutoLayoutAlignItems.None ||
                orientation == AutoLayoutSettings.AutoLayoutOrientation.Horizontal)
            {
                elementPositionRect.X += dPoint.X;
            }
            if (alignItems != AutoLayoutSettings.AutoLayoutAlignItems.None ||
                orientation == AutoLayoutSettings.AutoLayoutOrientation.Vertical)
            {
                elementPositionRect.Y += dPoint.Y;
            }

            return elementPositionRect;
        }

        private float _getPositionRectOffset(AutoLayoutSettings.AutoLayoutOrientation orientation,
            RectangleF layoutRect, RectangleF elementPositionRect)
        {
            // Distance from the layout's leading edge to the child's far edge along the main axis,
            // which ApplyLayoutImpl turns into the next cursor position.
            return orientation == AutoLayoutSettings.AutoLayoutOrientation.Vertical
                ? elementPositionRect.Bottom - layoutRect.Top
                : elementPositionRect.Right - layoutRect.Left;
        }

        /// <summary>
        /// Returns the point that children align to: the top edge at left, centre or right for a
        /// column, or the left edge at top, centre or bottom for a row. It is pushed along the main
        /// axis by offset. None uses the same corner as Start.
        /// </summary>
        private PointF _getOriginalPoint(RectangleF layoutRect,
            AutoLayoutSettings.AutoLayoutAlignItems alignItems, AutoLayoutSettings.AutoLayoutOrientation orientation, float offset = 0)
        {
            PointF originPoint;
            if (orientation == AutoLayoutSettings.AutoLayoutOrientation.Vertical)
            {
                if (alignItems == AutoLayoutSettings.AutoLayoutAlignItems.Start ||
                    alignItems == AutoLayoutSettings.AutoLayoutAlignItems.None)
                {
                    originPoint = new PointF(layoutRect.Left, layoutRect.Top);
                }
                else if (alignItems == AutoLayoutSettings.AutoLayoutAlignItems.Center)
                {
                    originPoint = new PointF(layoutRect.GetCenter().X, layoutRect.Top);
                }
                else // right
                {
                    originPoint = new PointF(layoutRect.Right, layoutRect.Top);
                }

                // In a column the offset moves the point down only, so the cross-axis alignment
                // stays fixed.
                originPoint.Y += offset;
            }
            else
            {
                if (alignItems == AutoLayoutSettings.AutoLayoutAlignItems.Start ||
                    alignItems == AutoLayoutSettings.AutoLayoutAlignItems.None)
                {
                    originPoint = new PointF(layoutRect.Left, layoutRect.Top);
                }
                else if (alignItems == AutoLayoutSettings.AutoLayoutAlignItems.Center)
                {
                    originPoint = new PointF(layoutRect.Left, layoutRect.GetCenter().Y);
                }
                else // bottom
                {
                    originPoint = new PointF(layoutRect.Left, layoutRect.Bottom);
                }

                // Example: row with Center alignment and layout y 0–50 gives (left, 25), and
                // offset 70 moves it to (left + 70, 25).
                originPoint.X += offset;
            }

            return originPoint;
        }
    }
}
