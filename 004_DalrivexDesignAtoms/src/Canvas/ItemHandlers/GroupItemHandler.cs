/*
 * Treats a list of child item handlers as one item. Its bounds are the union of the children's
 * bounds, and drawing and disposal are passed on to the children. Moving, rotating or resizing the
 * group is done by moving and resizing each child. Nested groups are walked depth-first with an
 * explicit stack, and nested containers are reached through UpdateNestedItemHandlers, so callers
 * can flatten or update the whole tree. ItemHandlers must be set before Bounds, the Rectangle
 * setter or the nested walks are used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Newtonsoft.Json;

using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class GroupItemHandler : BaseRectangleItemHandler, IContainerItemHandler
    {
        /// <summary>
        /// Holds direct children only; deeper descendants are reached through nested group or
        /// container handlers.
        /// </summary>
        public List<ItemHandler> ItemHandlers;

        public GroupItemHandler(
            IConfiguration configuration,
            IFileCache fileCache,
            IColorManagement colorManagement,
            ILogger ccLogger,
            IGmColorConverter gmColorConverter,
            GroupItem item
        )
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item) { }

        public GroupItem Item => base.Item as GroupItem;

        public override RectangleF Bounds
        {
            get
            {
                RectangleF rect = new RectangleF();

                // The first child's bounds are taken as they are, not unioned with the zero
                // rectangle, so the origin is never pulled into the result; with no children the
                // result stays all zero.
                for (int i = 0; i < ItemHandlers.Count; i++)
                {
                    RectangleF iRect = ItemHandlers[i].Bounds;
                    if (i == 0)
                    {
                        rect = iRect;
                    }
                    else
                    {
                        rect = RectangleF.Union(rect, iRect);
                    }
                }

                return rect;
            }
        }

        public override ItemHandlerData GetItemHandlerData()
        {
            // The group keeps no handler data of its own, so an empty plain ItemHandlerData is
            // returned, matching the type name below.
            return new ItemHandlerData();
        }

        public override string GetItemHandlerDataType()
        {
            return "ItemHandlerData";
        }

        internal override void Draw(
            RenderingContext renderingContext,
            Graphics graphics,
            IImageParams destImageParams,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            bool rasterizeVectorLayers,
            RenderingConfig.CompressionType? pdfCompression,
            bool isPreview,
            bool isSingleColorTargetContainer,
            bool isPdfRenderDeviceProfileEnabled
        )
        {
            // The group draws nothing itself; each child draws in list order onto the same
            // graphics with the same settings, and a null list draws nothing.
            ItemHandlers?.ForEach(itemHandler =>
                itemHandler.Draw(
                    renderingContext,
                    graphics,
                    destImageParams,
                    colorSettings,
                    profilesProvider,
                    rasterizeVectorLayers,
                    pdfCompression,
                    isPreview,
                    isSingleColorTargetContainer,
                    isPdfRenderDeviceProfileEnabled
                )
            );
        }

        public virtual List<ItemHandler> GetNestedItemHandlers(
            bool excludeGroupItems = false,
            bool reversedZOrder = false,
            bool onlyVisible = false
        )
        {
            var result = new List<ItemHandler>();
            // The Stack constructor pushes in enumeration order, so the last element pops first:
            // children [A, B, C] come out C, B, A, while reversedZOrder gives A, B, C.
            var iemsToProcess =
                new Stack<ItemHandler>(reversedZOrder ? ItemHandlers.ToArray().Reverse() : ItemHandlers);
            while (!iemsToProcess.Empty())
            {
                var itemHandler = iemsToProcess.Pop();
                if (itemHandler is GroupItemHandler groupItemHandler)
                {
                    // Skipping a hidden or no-print group here also skips its whole subtree,
                    // because its children are never pushed.
                    if (onlyVisible && (!groupItemHandler.Visible || groupItemHandler.Permissions.NoPrint))
                        continue;
                    foreach (var nestedItemHandlers in (reversedZOrder ? groupItemHandler.ItemHandlers.ToArray().Reverse()
                                 : groupItemHandler.ItemHandlers))
                        iemsToProcess.Push(nestedItemHandlers);
                    // The group itself is added before any of its pushed children are popped, so
                    // it comes ahead of them in the result.
                    if (excludeGroupItems)
                        continue;
                }

                if (onlyVisible && (!itemHandler.Visible || itemHandler.Permissions.NoPrint))
                    continue;
                result.Add(itemHandler);
            }

            return result.ToList();
        }

        public bool UpdateNestedItemHandlers(Func<ItemHandler, bool> updateFunc)
        {
            var result = false;
            foreach (var itemHandler in ItemHandlers)
            {
                // The non-short-circuit |= makes updateFunc run on every descendant; the result is
                // true if any call returned true.
                result |= updateFunc(itemHandler);
                if (itemHandler is IContainerItemHandler containerItemHandler)
                {
                    result |= containerItemHandler.UpdateNestedItemHandlers(updateFunc);
                }
            }

            return result;
        }

        public override RotatedRectangleF Rectangle
        {
            get => base.Rectangle;
            set
            {
                var newItemRect = value;
                // Translation, scale and rotation are taken from the change from the current
                // ControlBounds to the requested rectangle and are applied to every child in two
                // passes.
                var traansform = GetTransform(ControlBounds, newItemRect);
                var translateX = (float)traansform.TranslateX;
                var translateY = (float)traansform.TranslateY;
                var scaleX = traansform.ScaleX;
                var scaleY = traansform.ScaleY;
                var angle = traansform.Angle;

                // Declared as null first so the lambda can call itself for placeholder children.
                Func<ItemHandler, bool> positioning = null;
                positioning = inputItemHandler =>
                {
                    var itemHandler = (BaseRectangleItemHandler)inputItemHandler;
                    var itemRect = itemHandler.Rectangle;
                    itemRect.Translate(translateX, translateY);
                    // Each child is shifted by the same offset and then rotated about the new
                    // group centre, so the children keep their layout relative to one another.
                    itemRect.RotateAt(angle, newItemRect.Center);

                    // An unchanged child returns false and is not reassigned, so no update is
                    // triggered for it.
                    if (RotatedRectangleF.AreEqual(itemHandler.Rectangle, itemRect, 0))
                        return false;

                    itemHandler.Rectangle = itemRect;
                    if ((itemHandler as PlaceholderItemHandler) != null)
                        (itemHandler as PlaceholderItemHandler).UpdateNestedItemHandlers(positioning);
                    return true;
                };

                ItemHandlers.ForEach(h => positioning(h));
                // Read after positioning so scaling is measured from the moved group centre.
                var positionedRectangle = this.Rectangle;

                Func<ItemHandler, bool> scaling = null;
                scaling = inputItemHandler =>
                {
                    var itemHandler = (BaseRectangleItemHandler)inputItemHandler;
                    var itemRect = itemHandler.Rectangle;

                    //Get Vector From Center Of Group Item
                    var vectorX = itemRect.CenterX - positionedRectangle.CenterX;
                    var vectorY = itemRect.CenterY - positionedRectangle.CenterY;

                    // The translation vector*(scale-1) scales each child's offset from the group
                    // centre: a child 10 units right of centre with scaleX 2 shifts a further 10
                    // and ends 20 units away.
                    itemRect.Transform(
                        new Dalrivex.DesignAtoms.Model.Math.Transform(scaleX, scaleY, vectorX * (scaleX - 1), vectorY * (scaleY - 1), 0),
                        null
                    );

                    if (RotatedRectangleF.AreEqual(itemHandler.Rectangle, itemRect, 0))
                        return false;

                    itemHandler.Rectangle = itemRect;
                    if ((itemHandler as PlaceholderItemHandler) != null)
                        (itemHandler as PlaceholderItemHandler).UpdateNestedItemHandlers(scaling);
                    return true;
                };

                ItemHandlers.ForEach(h => scaling(h));

                // The group's own rectangle is stored only after its children have been updated.
                base.Rectangle = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;
            // Only on explicit disposal: every descendant in the flattened tree, groups included,
            // is disposed.
            GetNestedItemHandlers().ForEach(h => h.Dispose());
        }
    }
}
