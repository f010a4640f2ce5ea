using System;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Color = Dalrivex.GraphicsMill.Color;
using CompressionType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Handler of a straight line between two points: the control points are the box of the two
    /// source points, and the transform moves, scales and turns the line about the box centre.
    /// </summary>
    public class LineItemHandler : BaseRectangleItemHandler
    {
        public LineItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger logger, IGmColorConverter gmColorConverter, LineItem lineItem)
            : base(configuration, fileCache, colorManagement, logger, gmColorConverter, lineItem)
        {
            var p0 = lineItem.SourcePoint0;
            var p1 = lineItem.SourcePoint1;
            ControlPoints = new[]
            {
                new PointF(Math.Min(p0.X, p1.X), Math.Min(p0.Y, p1.Y)),
                new PointF(Math.Max(p0.X, p1.X), Math.Max(p0.Y, p1.Y))
            };
        }

        public new LineItem Item => base.Item as LineItem;

        /// <summary>
        /// Start of the line with the transform applied.
        /// </summary>
        public PointF Point0 => new PointF(Item.SourcePoint0).Transform(Transform, ControlCenter);

        /// <summary>
        /// End of the line with the transform applied.
        /// </summary>
        public PointF Point1 => new PointF(Item.SourcePoint1).Transform(Transform, ControlCenter);

        public float Width
        {
            get => Item.Width;
            set => Item.Width = value;
        }

        public bool FixedWidth
        {
            get => Item.FixedWidth;
            set => Item.FixedWidth = value;
        }

        /// <summary>
        /// Box of the two end points, grown by half the line width on each side.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                var p0 = Point0;
                var p1 = Point1;
                var half = Width / 2;
                return RectangleF.FromLTRB(Math.Min(p0.X, p1.X) - half, Math.Min(p0.Y, p1.Y) - half,
                    Math.Max(p0.X, p1.X) + half, Math.Max(p0.Y, p1.Y) + half);
            }
        }

        public Color GetColor(IColorProfilesProvider profilesProvider)
        {
            return _gmColorConverter.ToGmColor(Item.Color, profilesProvider);
        }

        /// <summary>
        /// The width is converted from pixels to points when it is fixed or the dpi is 72;
        /// otherwise the stored value is used as is.
        /// </summary>
        protected internal float GetWidth(float dpi = 72)
        {
            return FixedWidth || Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72)
                ? Model.Math.Utils.ConvertPixelsToPoints(dpi, Width)
                : Width;
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics,
            IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview,
            bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            var dpi = graphics.DpiX;
            var lineWidth = Math.Abs(GetWidth(dpi * graphics.Transform.Elements[0]));
            if (Model.Math.Utils.EqualsOfFloatNumbers(0, lineWidth))
                return;

            var color = GetColor(profilesProvider);
            if (color == null || color.IsTransparent)
                return;

            var scale = dpi / 72f;
            var p0 = Point0;
            var p1 = Point1;
            using (var path = new Path())
            using (var pen = new Pen(GetDestinationColor(color, profilesProvider, colorSettings,
                PixelFormatConverter.ToModel(destImageParams.PixelFormat), Opacity, pdfCompression != null), lineWidth))
            {
                path.MoveTo(new System.Drawing.PointF(p0.X * scale, p0.Y * scale));
                path.LineTo(new System.Drawing.PointF(p1.X * scale, p1.Y * scale));

                graphics.Overprint = Item.OverprintStroke;
                graphics.DrawPath(pen, path);
                graphics.Overprint = false;
            }
        }
    }
}
