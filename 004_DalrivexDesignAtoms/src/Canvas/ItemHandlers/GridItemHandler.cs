/*
 * Renders a grid of Cols by Rows cells, each StepX by StepY, starting at Item.Location. GetPaths
 * builds two paths, one of vertical lines and one of horizontal lines, in 72-dpi units. Each end
 * point goes through Item.Transform about the grid center, and every line reaches half a line
 * width past the outer edges so the corners close. Draw scales both paths to the device dpi and
 * strokes each in its own color with the item's opacity. Bounds and GetPath use the same
 * dimensions for the box and outline.
 */
using System.Drawing.Drawing2D;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Color = Dalrivex.GraphicsMill.Color;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using RectangleF = System.Drawing.RectangleF;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using CompressionType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class GridItemHandler : BaseRectangleItemHandler
    {
        /// <summary>
        /// Kept here for the two line-color getters.
        /// </summary>
        private readonly IGmColorConverter _gmColorConverter;
        /// <summary>
        /// Инициализация новый экземпляр класса
        /// </summary>
        /// <param name="configuration">Конфигурация.</param>
        /// <param name="fileCache">Объект для работы с кэшем.</param>
        /// <param name="colorManagement">Работа с цветовыми профилями.</param>
        /// <param name="logger">Используемый логгер.</param>
        /// <param name="gmColorConverter">Конвертер цветов в цвета GM.</param>
        /// <param name="item">Объект описывающий фигуру.</param>
        public GridItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger logger, IGmColorConverter gmColorConverter, GridItem item)
            : base(configuration, fileCache, colorManagement, logger, gmColorConverter, item)
        {
            this._gmColorConverter = gmColorConverter;
        }
        #region ItemWrapper
        public GridItem Item => base.Item as GridItem;

        /// <summary>
        /// The untransformed grid, Cols*StepX by Rows*StepY around its center, is transformed about
        /// its own center. Each dimension then grows by one line width for the stroke overhang: 4
        /// columns of 10 with a width of 2 give 42.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                var transform = Transform;
                var center = GetRotationCenter();
                var rect = new RotatedRectangleF(center.X, center.Y, GetWidth(), GetHeight(), 0);
                rect.Transform(transform, rect.Center);

                var lineWidth = GetLineWidth();
                rect.Width += lineWidth;
                rect.Height += lineWidth;

                return rect.Bounds;
            }
        }

        public override bool Locked
        {
            get { return Item.Locked; }
            set { Item.Locked = value; }
        }

        public float LineWidth
        {
            get { return Item.LineWidth; }
            set { Item.LineWidth = value; }
        }

        /// <summary>
        /// When set, GetLineWidth treats LineWidth as pixels and converts it to points for the dpi
        /// it is given.
        /// </summary>
        public bool FixedLineWidth
        {
            get { return Item.FixedLineWidth; }
            set { Item.FixedLineWidth = value; }
        }

        public int Cols
        {
            get { return Item.Cols; }
            set { Item.Cols = value; }
        }

        public int Rows
        {
            get { return Item.Rows; }
            set { Item.Rows = value; }
        }

        public float StepX
        {
            get { return Item.StepX; }
            set { Item.StepX = value; }
        }

        public float StepY
        {
            get { return Item.StepY; }
            set { Item.StepY = value; }
        }

        public Color GetHorizontalLineColor(IColorProfilesProvider profilesProvider)
        {
            return _gmColorConverter.ToGmColor(Item.HorizontalLineColor, profilesProvider);
        }

        public Color GetVerticalLineColor(IColorProfilesProvider profilesProvider)
        {
            return _gmColorConverter.ToGmColor(Item.VerticalLineColor, profilesProvider);
        }

        #endregion

        public override ItemHandlerData GetItemHandlerData()
        {
            // The grid adds no handler data of its own; the type name below matches the plain
            // class returned here.
            return new ItemHandlerData();
        }

        public override string GetItemHandlerDataType()
        {
            return nameof(ItemHandlerData);
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics,
            IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview,
            bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            var dpi = graphics.DpiX;

            var bounds = Bounds;
            // The width is taken at the device dpi times the horizontal scale element (M11) of the
            // graphics transform. An empty box or a width of zero or less draws nothing.
            var lineWidth = System.Math.Abs(GetLineWidth(dpi * graphics.Transform.Elements[0]));
            if (bounds.Width <= 0 || bounds.Height <= 0 || lineWidth <= 0)
                return;


            var paths = GetPaths(dpi);

            //Если был произведен скейл, то нужно взять этот параметр в расчет
            if (!Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72))
            {
                using (var matrix = new Matrix())
                {
                    // The 72-dpi paths are scaled by dpi/72 so they match the device width.
                    matrix.Scale(dpi / 72, dpi / 72, MatrixOrder.Append);
                    paths[0].ApplyTransform(matrix);
                    paths[1].ApplyTransform(matrix);
                }
            }

            var isVector = pdfCompression != null;

            var verticalColor = GetVerticalLineColor(profilesProvider);
            if (!verticalColor.IsTransparent)
            {
               
                // Each line color is converted for the target pixel format and then has its alpha
                // scaled by Opacity. Vertical lines are drawn first, so horizontal lines cover
                // them where they cross.
                var resultVerticalColor = _colorManagement.ConvertColor(verticalColor, colorSettings,
                    PixelFormatConverter.ToModel(destImageParams.PixelFormat), isVector);
                resultVerticalColor = resultVerticalColor.ScaleAlpha(Opacity);
                graphics.DrawPath(new Pen(resultVerticalColor, lineWidth), paths[0]);
            }

            var horizontalColor = GetHorizontalLineColor(profilesProvider);
            if (!horizontalColor.IsTransparent)
            {


                var resultHorisontalColor = _colorManagement.ConvertColor(horizontalColor, colorSettings,
                    PixelFormatConverter.ToModel(destImageParams.PixelFormat), isVector);
                resultHorisontalColor = resultHorisontalColor.ScaleAlpha(Opacity);
                graphics.DrawPath(new Pen(resultHorisontalColor, lineWidth), paths[1]);
            }
        }

        private Path[] GetPaths(float dpi = 72)
        {
            var rotationPoint = GetRotationCenter();
            var location = Item.Location;

            var width = Cols * StepX;
            var height = Rows * StepY;

            var pathVErt = new Path();
            var pathHoriz = new Path();
            var lineWidth = GetLineWidth(dpi);
            // The overhang is half the line width divided by the transform scale, so after the
            // transform it measures half a width. With a width of 2 and ScaleX 2, deltaWidth is
            // 0.5 and becomes 1 again once scaled.
            var deltaWidth = lineWidth / 2 / System.Convert.ToSingle(Item.Transform.ScaleX);
            var deltaHeight = lineWidth / 2 / System.Convert.ToSingle(Item.Transform.ScaleY);

            // Cols + 1 vertical lines, since the bound is inclusive: 3 columns give lines at
            // offsets 0, 1, 2 and 3 times StepX.
            for (var i = 0; i <= Cols; i++)
            {
                var x = location.X + i * StepX;
                var y1 = location.Y - deltaHeight;
                var y2 = location.Y + height + deltaHeight;
                // End points are transformed by Item.Transform about the grid center, the same
                // center that Bounds uses.
                var point1 = new PointF(x, y1).Transform(Item.Transform, rotationPoint);
                var point2 = new PointF(x, y2).Transform(Item.Transform, rotationPoint);
                pathVErt.MoveTo(point1.ToPointF());
                pathVErt.LineTo(point2.ToPointF());
            }

            // Likewise Rows + 1 horizontal lines, each extended by deltaWidth past both side
            // edges.
            for (var i = 0; i <= Rows; i++)
            {
                var x1 = location.X - deltaWidth;
                var x2 = location.X + width + deltaWidth;
                var y = location.Y + i * StepY;
                var point1 = new PointF(x1, y).Transform(Item.Transform, rotationPoint);
                var point2 = new PointF(x2, y).Transform(Item.Transform, rotationPoint);
                pathHoriz.MoveTo(point1.ToPointF());
                pathHoriz.LineTo(point2.ToPointF());
            }

            return new[] { pathVErt, pathHoriz };
        }

        /// <summary>
        /// Untransformed grid size; GetHeight below gives the matching height.
        /// </summary>
        private float GetWidth() => Cols * StepX;

        private float GetHeight() => Rows * StepY;

        /// <summary>
        /// The center of the untransformed grid, used as the pivot for all transforms.
        /// </summary>
        private PointF GetRotationCenter()
            => new PointF(Item.Location.X + GetWidth() / 2, Item.Location.Y + GetHeight() / 2);

        /// <summary>
        /// Merges both line paths at 72 dpi into one outline path.
        /// </summary>
        protected internal override Path GetPath()
        {
            var path = new Path();
            foreach (var pathPart in GetPaths(72))
            {
                path.DrawPath(pathPart);
            }
            return path;
        }

        /// <summary>
        /// With a fixed width, LineWidth is converted from pixels to points at dpi; otherwise it is
        /// returned as stored.
        /// </summary>
        private float GetLineWidth(float dpi = 72f)
        {
            if (FixedLineWidth)
            {
                return Model.Math.Utils.ConvertPixelsToPoints(dpi, LineWidth);
            }
            return LineWidth;
        }
    }
}
