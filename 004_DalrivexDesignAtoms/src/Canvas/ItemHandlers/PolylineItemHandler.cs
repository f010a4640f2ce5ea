/*
 * Edits and draws an open polyline whose points are stored untransformed alongside a Transform.
 * Points are read by applying the Transform about a center. InsertPoint and SetPoint bake the
 * current transform into the stored points and reset Transform, so their point arguments are in
 * the space the points are currently seen in. The stroke is drawn along the path from
 * GetDrawingPath, using a pen width that under FixedWidth is converted from pixels against the
 * device resolution, and a color converted from the item's model color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using GmPath = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using GmColor = Dalrivex.GraphicsMill.Color;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Pen = Dalrivex.GraphicsMill.AdvancedDrawing.Pen;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class PolylineItemHandler : BaseRectangleItemHandler
    {
        private readonly IGmColorConverter _gmColorConverter;

        public PolylineItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, DesignAtoms.Services.Logger.ILogger logger, IGmColorConverter gmColorConverter, PolylineItem item)
            :base(configuration, fileCache, colorManagement, logger, gmColorConverter, item)
        {
            _gmColorConverter = gmColorConverter;
        }

        public PolylineItem Item
        {
            get { return base.Item as PolylineItem; }
        }

        public float Width
        {
            get { return this.Item.Width; }
            set { this.Item.Width = value; }
        }
        
        public bool FixedWidth
        {
            get { return this.Item.FixedWidth; }
            set { this.Item.FixedWidth = value; }
        }

        /// <summary>
        /// Converts the item's model color to a GraphicsMill color using the given profile
        /// provider.
        /// </summary>
        public GmColor GetColor(IColorProfilesProvider profilesProvider)
        {
            return _gmColorConverter.ToGmColor(Item.Color, profilesProvider);
        }

        /// <summary>
        /// The plain ItemHandlerData object returned here and the type name from
        /// GetItemHandlerDataType describe the same type, so the two must change together.
        /// </summary>
        public override ItemHandlerData GetItemHandlerData()
        {
            return new ItemHandlerData();
        }

        public override string GetItemHandlerDataType()
        {
            return "ItemHandlerData";
        }

        /// <summary>
        /// Bounds of the transformed centerline via GDI+; stroke width is not included, so a
        /// horizontal line has zero height.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                return GetPath().ToGdiPlusGraphicsPath().GetBounds();
            }
        }

        /// <summary>
        /// index may equal the point count, which appends. The list is built from transformed
        /// points, and Transform is then reset because its effect is now baked into SourcePoints.
        /// </summary>
        public void InsertPoint(PointF point, int index)
        {
            if (index < 0 || index > Item.SourcePoints.Count)
                throw ExceptionFactory.ArgumentOutOfRangeException("index");

            List<PointF> points = new List<PointF>(GetPoints());
            points.Insert(index, point);

            this.Item.SourcePoints = points.ToArray();
            Transform = new Transform();
        }

        /// <summary>
        /// Transforms about ControlCenter, while GetPoint and GetPath transform about the center of
        /// the source points' bounding box.
        /// </summary>
        public IEnumerable<PointF> GetPoints()
        {
            PointF center = this.ControlCenter.ToPointF();

            return Item.SourcePoints.Select(p => this.GetActualPoint(p, center));
        }       
        
        public void AddPoint(PointF point)
        {
            InsertPoint(point, Item.SourcePoints.Count);
        }

        /// <summary>
        /// Bakes the transform in the same way as InsertPoint, then raises OnChanged.
        /// </summary>
        public void SetPoint(PointF point, int index)
        {
            if (index < 0 || index >= Item.SourcePoints.Count)
                throw ExceptionFactory.ArgumentOutOfRangeException("index");

            List<PointF> points = new List<PointF>(GetPoints());
            points[index] = point;

            Item.SourcePoints = points.ToArray();
            Transform = new Transform();

            OnChanged();
        }

        public PointF GetPoint(int index)
        {
            if (index < 0 || index >= Item.SourcePoints.Count)
                throw ExceptionFactory.ArgumentOutOfRangeException("index");

            return GetActualPoint(Item.SourcePoints[index]);
        }

        /// <summary>
        /// Removes by copying the elements before and after index into an array one shorter; the
        /// Transform is left in place. Example: with four points and index 1, element 0 is copied,
        /// then elements 2 and 3 go to positions 1 and 2.
        /// </summary>
        public void RemovePoint(int index)
        {
            if (index < 0 || index >= Item.SourcePoints.Count)
                throw ExceptionFactory.ArgumentOutOfRangeException("index");

            PointF[] points = new PointF[Item.SourcePoints.Count - 1];
            PointF[] itemPoint = Item.SourcePoints.ToArray();

            Array.Copy(itemPoint, points, index);
            Array.Copy(itemPoint, index + 1, points, index, Item.SourcePoints.Count - index - 1);

            Item.SourcePoints = points;
        }

        public int PointsCount
        {
            get { return Item.SourcePoints.Count; }
        }

        private PointF GetActualPoint(PointF point)
        {
            PointF center = GetDrawingCenter();

            return this.GetActualPoint(point,center);
        }

        /// <summary>
        /// Center of the source points' bounding box, or empty when there are no points. Example:
        /// (0,0), (10,4) and (6,8) give the box (0,0)-(10,8) and center (5,4).
        /// </summary>
        private PointF GetDrawingCenter()
        {
            if (Item.SourcePoints == null || this.Item.SourcePoints.Count == 0)
                return PointF.Empty;

            float minX = float.MaxValue, minY = minX, maxX = float.MinValue, maxY = maxX;
            foreach (PointF point in Item.SourcePoints)
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);

                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }

            return new PointF((minX + maxX) / 2, (minY + maxY) / 2);
        }

        /// <summary>
        /// Applies the whole Transform about center to a copy of the point.
        /// </summary>
        private PointF GetActualPoint(PointF point, PointF center)
        {
            var result = new Model.Math.PointF(point);

            result.Transform(Transform, new Model.Math.PointF(center));



            return result.ToPointF();
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics, GraphicsMill.IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, Boolean rasterizeVectorLayers, Configuration.RenderingConfig.CompressionType? pdfCompression, Boolean isPreview, Boolean isSingleColorTargetContainer, Boolean isPdfRenderDeviceProfileEnabled)
        {
            // Do not draw if no points available
            if (Item.SourcePoints == null || Item.SourcePoints.Count == 0)
                return;

            // Drawing is skipped only when both width and height are zero or less, so a horizontal
            // or vertical line with one zero dimension is still drawn.
            var bounds = this.Bounds;

            if (bounds.Width <= 0 && bounds.Height <= 0)
                return;

            var dpi = graphics.DpiX;
            // The DPI is multiplied by the first element of the graphics matrix to get the
            // effective resolution; Abs keeps the pen width positive when that element is
            // negative.
            var width = Math.Abs(GetWidth(dpi * graphics.Transform.Elements[0]));

            // Do not draw if 0 width
            if (Model.Math.Utils.EqualsOfFloatNumbers(0, width))
                return;

            // generateOpacity is true only when a PDF compression value is given.
            bool generateOpacity = pdfCompression.HasValue;
            var color = GetDestinationColor(this.GetColor(profilesProvider), profilesProvider, colorSettings, GmConverters.PixelFormatConverter.ToModel(destImageParams.PixelFormat), this.Opacity, generateOpacity);
            using (var pen = new Pen(color, width))
            {
                using (var path = this.GetDrawingPath(dpi))
                {
                    graphics.DrawPath(pen, path);
                }
            }
        }

        /// <summary>
        /// Builds an open path: a move to the first transformed point and straight segments to each
        /// following one.
        /// </summary>
        protected internal override GmPath GetPath()
        {
            GmPath path = new GmPath();
                       
            // With no points the path stays empty.
            if (this.Item.SourcePoints.Count == 0)
                return path;

            path.MoveTo(this.GetActualPoint(this.Item.SourcePoints[0]));

            for (int i = 1; i < this.Item.SourcePoints.Count; i++)
                path.LineTo(this.GetActualPoint(this.Item.SourcePoints[i]));

            return path;
        }

        /// <summary>
        /// With FixedWidth, Width is converted from pixels to points at dpi; otherwise it is
        /// returned as stored.
        /// </summary>
        protected internal float GetWidth(float dpi = 72)
        {
            return FixedWidth ? Model.Math.Utils.ConvertPixelsToPoints(dpi, Width) : Width;
        }
    }
}
