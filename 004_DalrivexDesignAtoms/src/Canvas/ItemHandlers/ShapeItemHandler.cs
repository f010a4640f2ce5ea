/*
 * Wraps a ShapeItem for canvas rendering. It exposes the item's path and border settings and
 * measures bounds from the transformed source path, padded by the border width. Draw runs the
 * shape inside the clipping path, and DrawShape then picks one of two routes. The vector route
 * fills and then strokes. The raster route renders the handler again into a transparent bitmap and
 * draws that bitmap in place. Control points follow the untransformed path bounds and are rebuilt
 * in the constructor and whenever SourcePath changes.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using System;
using RectangleF = System.Drawing.RectangleF;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System.ComponentModel;
using Utils = Dalrivex.DesignAtoms.Model.Math.Utils;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using Dalrivex.DesignAtoms.ExtensionMethods;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using Color = Dalrivex.GraphicsMill.Color;
using ShapeItem = Dalrivex.DesignAtoms.Model.Items.ShapeItem;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class ShapeItemHandler : BaseRectangleItemHandler
    {
        public ShapeItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, ShapeItem item)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {
            // Seeds ControlPoints from the initial path. Later rebuilds come only from the
            // SourcePath property-change handler.
            this.UpdateControlPoints();
        }

        /// <summary>
        /// The as cast gives null when the base item is not a ShapeItem, and every member below
        /// then dereferences that null.
        /// </summary>
        public new ShapeItem Item
        {
            get { return base.Item as ShapeItem; }
        }

        protected override void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            base.ItemOnPropertyChanged(sender, propertyChangedEventArgs);

            // Only SourcePath changes rebuild control points, because they come from the
            // untransformed path; changes to the transform leave them alone.
            if (propertyChangedEventArgs.PropertyName == nameof(Item.SourcePath))
                UpdateControlPoints();
        }

        public virtual Path Path
        {
            get { return Item.SourcePath; }
           
            set
            {
                // A null assignment becomes an empty Path. This keeps SourcePath non-null for
                // GetTransformedPath, which clones it without checking.
                Item.SourcePath = value ?? new Path();
            }
        }

        public float[] Dash
        {
            get { return Item.Dash; }
            set
            {
                Item.Dash = value;
            }
        }

        public float BorderWidth
        {
            get { return Item.BorderWidth; }
            set
            {
                Item.BorderWidth = value;
            }
        }

        public bool FixedBorderWidth
        {
            get { return Item.FixedBorderWidth; }
            set
            {
                Item.FixedBorderWidth = value;
            }
        }

        /// <summary>
        /// Half the border width is added on every side. Example: path bounds (10, 10, 100, 50)
        /// with BorderWidth 4 become (8, 8, 104, 54). A zero-area path, such as a horizontal line,
        /// still gets a height equal to the border width.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                var bounds = GetTransformedPath().CalculateBounds();

                bounds.X -= BorderWidth / 2;
                bounds.Y -= BorderWidth / 2;
                bounds.Width += BorderWidth;
                bounds.Height += BorderWidth;

                return bounds;
            }
        }

        public Color GetBorderColor(IColorProfilesProvider profilesProvider)
        {
            return ColorExtensionMethods.ToGmColor(Item.BorderColor, profilesProvider);
        }

        public Color GetAltBorderColor(IColorProfilesProvider profilesProvider)
        {
            return ColorExtensionMethods.ToGmColor(Item.AltBorderColor, profilesProvider);
        }

        public Color GetFillColor(IColorProfilesProvider profilesProvider)
        {
            return ColorExtensionMethods.ToGmColor(Item.FillColor, profilesProvider);
        }

        public Path GetTransformedPath()
        {
            // Cloning keeps the item's own SourcePath untouched while the handler's Transform is
            // applied around ControlCenter.
            var tPath = (Path)Item.SourcePath.Clone();
            tPath.Transform(Transform, ControlCenter);

            return tPath;
        }

        public override ItemHandlerData GetItemHandlerData()
        {
            return new ShapeHandlerData(this);
        }

        public override string GetItemHandlerDataType()
        {
            return "ShapeHandlerData";
        }
        /// <summary>
        /// Control points are the top-left and bottom-right corners of the untransformed path's
        /// bounds. The temporary AdvancedPath is disposed right after it is measured.
        /// </summary>
        protected void UpdateControlPoints()
        {
            if (Path == null)
                return;
            using (var advancedPath = Path.ToAdvancedPath())
            {
                var bounds = advancedPath.GetBounds();
                ControlPoints = new PointF[] {new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Bottom)};
            }
        }

        /// <summary>
        /// The value goes through ConvertPixelsToPoints when FixedBorderWidth is set or dpi equals
        /// 72; otherwise BorderWidth is returned unchanged. With the default dpi of 72, the
        /// conversion branch is always taken, whatever FixedBorderWidth is.
        /// </summary>
        protected internal float GetBorderWidth(float dpi = 72)
        {
            return FixedBorderWidth || Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72)
                ? Model.Math.Utils.ConvertPixelsToPoints(dpi, BorderWidth)
                : BorderWidth;
        }

        /// <summary>
        /// Returns a Drawer whose Draw handler translates by offset and scales when scale is not 1.
        /// It then fills before stroking, so the border lies on top, and it always passes
        /// renderOnPdf as false.
        /// </summary>
        protected internal Drawer GetShapeDrawer(IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, float scale,
            PointF offset, IColorProfilesProvider profilesProvider)
        {
            var drawer = new Drawer();
            drawer.Draw += DelegatesUtils.CreateAutoUnsubscribeEventHandler(drawer, new Action<object, DrawEventArgs>((sender, e) =>
            {
                e.Graphics.Transform.Translate(offset.X, offset.Y);
                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                    e.Graphics.Transform.Scale(scale, scale);

                FillShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider, false);
                StrokeShape(e.Graphics, colorSettings, destinationPixelFormat, profilesProvider, false);

                // Undoes the scale applied before filling, using the same check against 1.
                if (!Model.Math.Utils.EqualsOfFloatNumbers(scale, 1.0f))
                    e.Graphics.Transform.Scale(1 / scale, 1 / scale);
            }));

            return drawer;
        }

        protected internal override Dalrivex.GraphicsMill.AdvancedDrawing.Path GetPath()
        {
            // Returns the transformed path, not the source path, converted to the GraphicsMill
            // AdvancedDrawing form.
            return GetTransformedPath().ToAdvancedPath();
        }
        
        /// <summary>
        /// Returns a copy, or null when there is no fill colour. FillShape disposes whatever this
        /// returns, so an override must return an object the caller may dispose.
        /// </summary>
        protected internal virtual Color GetDrawingFillColor(PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider)
        {
            var fillColor = GetFillColor(profilesProvider);
            return fillColor?.GetCopy();
        }

        protected internal virtual void FillShape(Graphics graphics, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, IColorProfilesProvider profilesProvider, bool renderOnPdf = false)
        {
            // Bounds already include the border width, so only a shape with no border and zero
            // area in one direction stops here.
            var bounds = this.Bounds;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // We need a color copy here, because the destination color object inside the function below
            // can be disposed during save (jpeg/png/whatever), but the dpi auto-determine mechanism
            // calls save and the destination color will also be disposed during this call.
            using (var fillColor = GetDrawingFillColor(destinationPixelFormat, profilesProvider))
            {
                // A missing or transparent fill is skipped entirely, and no path or destination
                // colour is created.
                if (fillColor == null || fillColor.IsTransparent)
                    return;

                // The path is built for the target's DpiX. The destination colour is converted
                // with the handler's Opacity and the PDF flag.
                using (var path = GetDrawingPath(graphics.DpiX))
                using (var destColor = GetDestinationColor(fillColor, profilesProvider, colorSettings, destinationPixelFormat, Opacity, renderOnPdf))
                {
                    // Overprint is turned on only for this fill and reset to false, so later
                    // drawing on the same Graphics is not overprinted.
                    graphics.Overprint = Item.OverprintFill;
                    graphics.FillPath(new SolidBrush(destColor), path);
                    graphics.Overprint = false;
                }
            }
        }

        protected internal void StrokeShape(Graphics graphics, IRenderingColorSettings colorSettings, PixelFormat destinationPixelFormat, 
            IColorProfilesProvider profilesProvider, bool renderOnPdf = false)
        {
            var bounds = Bounds;
            if (bounds.Width > 0 && bounds.Height > 0)
            {
                var dpiX = graphics.DpiX;

                // The effective resolution is DpiX multiplied by the transform's first matrix
                // element. Example: DpiX 72 under a scale of 2 gives 144. The Abs keeps the width
                // positive under a mirroring transform.
                var borderWidth = Math.Abs(GetBorderWidth(dpiX * graphics.Transform.Elements[0]));

                // A border width that compares equal to zero skips the stroke entirely; nothing is
                // built and no pen is created.
                if (!Model.Math.Utils.EqualsOfFloatNumbers(0, borderWidth))
                {
                    using (var path = GetDrawingPath(dpiX))
                    {
                        // The dash is normalized first and then adjusted for FixedBorderWidth at
                        // the same effective resolution used for the width.
                        var dash = GraphicsUtils.NormalizeDash(Item.Dash);

                        dash = GetActualDash(dash, Item.FixedBorderWidth, Math.Abs(dpiX * graphics.Transform.Elements[0]));
                        // When the dash is non-empty and an alternate border colour exists, a pen
                        // in that colour first draws the pattern from GetAltDash. The main stroke
                        // is drawn over it afterwards.
                        if ((dash != null) && (dash.Length != 0) && (GetAltBorderColor(profilesProvider) != null))
                            using (var backgroundPen = new Pen(GetDestinationColor(GetAltBorderColor(profilesProvider), profilesProvider, colorSettings,
                                destinationPixelFormat, Opacity, renderOnPdf), borderWidth))
                            {
                                backgroundPen.DashPattern = GraphicsUtils.GetAltDash(dash);

                                graphics.Overprint = Item.OverprintStroke;
                                graphics.DrawPath(backgroundPen, path);
                                graphics.Overprint = false;
                            }

                        using (var strokePen = new Pen(GetDestinationColor(GetBorderColor(profilesProvider), profilesProvider, colorSettings,
                            destinationPixelFormat, Opacity, renderOnPdf), borderWidth))
                        {
                            // A null dash leaves the pen solid. An empty array is assigned as it
                            // is.
                            if (dash != null)
                                strokePen.DashPattern = dash;

                            graphics.Overprint = Item.OverprintStroke;
                            graphics.DrawPath(strokePen, path);
                            graphics.Overprint = false;
                        }
                    }
                }
            }
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            // PDF output is recognised only by a non-null compression value.
            var renderOnPdf = pdfCompression != null;

            // All shape drawing happens inside the DrawClippingPath callback, so the fill, stroke
            // or rasterized bitmap is clipped.
            this.DrawClippingPath(graphics,
                () => DrawShape(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, rasterizeVectorLayers, renderOnPdf, isPreview, isSingleColorTargetContainer));
        }

        protected internal void DrawShape(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, bool renderOnPdf, bool isPreview, bool isSingleColorTargetContainer)
        {
            var destinationPixelFormat = destImageParams.PixelFormat.ToModel();

            // On the vector route the fill is drawn before the stroke, so the border lies on top
            // of the fill.
            if (!rasterizeVectorLayers)
            {
                FillShape(graphics, colorSettings, destinationPixelFormat, profilesProvider, renderOnPdf);
                StrokeShape(graphics, colorSettings, destinationPixelFormat, profilesProvider, renderOnPdf);
            }
            else
            {
                DrawRasterized(renderingContext, graphics, destImageParams, colorSettings, profilesProvider, isPreview, isSingleColorTargetContainer);
            }
        }

        /// <summary>
        /// Both coordinates and sizes are converted using DpiX only. Width and height go through
        /// Convert.ToInt32, which rounds to the nearest integer, with halves going to even: 72.5
        /// becomes 72 and 73.5 becomes 74.
        /// </summary>
        private void DrawRasterized(RenderingContext renderingContext, Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool isPreview, bool isSingleColorTargetContainer)
        {
            var x = Model.Math.Utils.ConvertPointsToPixelsFloat(graphics.DpiX, this.Bounds.X);
            var y = Model.Math.Utils.ConvertPointsToPixelsFloat(graphics.DpiX, this.Bounds.Y);
            var width = System.Convert.ToInt32(Model.Math.Utils.ConvertPointsToPixelsFloat(graphics.DpiX, this.Bounds.Width));
            var height = System.Convert.ToInt32(Model.Math.Utils.ConvertPointsToPixelsFloat(graphics.DpiX, this.Bounds.Height));

            var destinationPixelFormat =
                _colorManagement.GetPixelFormat(destImageParams.PixelFormat.ColorSpace.ToModel(), true);

            // The bitmap starts filled with the transparent colour of the chosen format and takes
            // its resolution from the destination parameters.
            using (var rasterizedPart = new Bitmap(width, height, destinationPixelFormat.ToGm(),
                _colorManagement.GetTransparentColor(destinationPixelFormat)))
            {
                rasterizedPart.DpiX = destImageParams.DpiX;
                rasterizedPart.DpiY = destImageParams.DpiY;

                using (var rasterizedPartGraphics = rasterizedPart.GetAdvancedGraphics())
                {
                    // The shift by -x, -y puts the shape's top-left at the bitmap origin. Draw is
                    // then called again with rasterizeVectorLayers false, so it takes the vector
                    // route and does not recurse. The null compression means the inner pass is not
                    // treated as PDF. The shift is reversed afterwards.
                    rasterizedPartGraphics.Transform.Translate(-x, -y);
                    Draw(renderingContext, rasterizedPartGraphics, destImageParams, colorSettings, profilesProvider, false, null, isPreview, isSingleColorTargetContainer, false);
                    rasterizedPartGraphics.Transform.Translate(x, y);
                }

                // The finished bitmap is placed at the shape's pixel position. It uses the fill's
                // overprint setting, which is reset to false afterwards.
                graphics.Overprint = Item.OverprintFill;
                graphics.DrawImage(rasterizedPart, x, y);
                graphics.Overprint = false;
            }
        }
    }
}
