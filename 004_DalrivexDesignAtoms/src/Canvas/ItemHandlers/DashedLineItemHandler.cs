/*
 * Draws a straight line as dashes in two alternating colors. GetPaths walks from Point0 to Point1
 * in 72-dpi units. It puts main dashes DashWidth long into one path and the gaps between them,
 * AltDashWidth long, into a second path. Draw scales both paths to the device dpi and strokes each
 * with its own pen, skipping a color that is transparent.
 */
using System;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Color = Dalrivex.GraphicsMill.Color;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;
using CompressionType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.CompressionType;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Обработчик объекта "Пунктирная линия".
    /// </summary>
    public class DashedLineItemHandler : LineItemHandler
    {        
        /// <summary>
        /// Инициализация новый экземпляр класса
        /// </summary>
        /// <param name="configuration">Конфигурация.</param>
        /// <param name="fileCache">Объект для работы с кэшем.</param>
        /// <param name="colorManagement">Работа с цветовыми профилями.</param>
        /// <param name="logger">Используемый логгер.</param>
        /// <param name="gmColorConverter">Конвертер цветов в цвета GM.</param>
        /// <param name="dashedLineItem">Объект описывающий линию.</param>
        public DashedLineItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger logger, IGmColorConverter gmColorConverter, DashedLineItem dashedLineItem)
            : base(configuration, fileCache, colorManagement, logger, gmColorConverter, dashedLineItem)
        {
        }

        /// <summary>
        /// An as-cast: it yields null when the base item is not a DashedLineItem, and the
        /// properties below forward through it.
        /// </summary>
        public DashedLineItem Item => base.Item as DashedLineItem;

        public float DashWidth
        {
            get { return Item.DashWidth; }
            set { Item.DashWidth = value; }
        }

        public float AltDashWidth
        {
            get { return Item.AltDashWidth; }
            set { Item.AltDashWidth = value; }
        }

    
        /// <summary>
        /// Converts the item's alternate color to a GraphicsMill color using the given profiles;
        /// Draw strokes the second path with it.
        /// </summary>
        public Color GetAltColor(IColorProfilesProvider profilesProvider)
        {
            return _gmColorConverter.ToGmColor(Item.AltColor, profilesProvider);
        }

        internal override void Draw(RenderingContext renderingContext, Graphics graphics,
            IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview,
            bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled)
        {
            var bounds = Bounds;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            var dpi = graphics.DpiX;
            // The stroke width is taken at the device dpi times the horizontal scale element (M11)
            // of the graphics transform, so 300 dpi with no scale passes 300. A zero width draws
            // nothing.
            var lineWidth = Math.Abs(GetWidth(dpi * graphics.Transform.Elements[0]));
            if (Model.Math.Utils.EqualsOfFloatNumbers(0, lineWidth))
                return;
            var paths = GetPaths();
            //Если был произведен скейл, то нужно взять этот параметр в расчет
            if (!Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72))
            {
                using (var matrix = new System.Drawing.Drawing2D.Matrix())
                {
                    // The 72-dpi paths are scaled by dpi/72, about 4.17 at 300 dpi, to match the
                    // device width computed above.
                    matrix.Scale(dpi / 72, dpi / 72, System.Drawing.Drawing2D.MatrixOrder.Append);
                    paths[0].ApplyTransform(matrix);
                    paths[1].ApplyTransform(matrix);
                }
            }

            // Any compression setting marks the output as vector for the color conversion.
            var isVector = pdfCompression != null;

            var color = GetColor(profilesProvider);
            // Each pen is disposed after its stroke, and a fully transparent color skips its path.
            if (!color.IsTransparent)
                using (var pen = new Pen(GetDestinationColor(color, profilesProvider, colorSettings,
                    PixelFormatConverter.ToModel(destImageParams.PixelFormat), Opacity, isVector), lineWidth))
                {
                    graphics.DrawPath(pen, paths[0]);
                }

            var altColor = GetAltColor(profilesProvider);
            if (!altColor.IsTransparent)
                using (var pen = new Pen(GetDestinationColor(altColor, profilesProvider, colorSettings,
                    PixelFormatConverter.ToModel(destImageParams.PixelFormat), Opacity, isVector), lineWidth))
                {
                    graphics.DrawPath(pen, paths[1]);
                }
        }

        /// <summary>
        /// Строит пути для штрихов основного и альтернативного цвета
        /// </summary>
        /// <returns></returns>
        private Path[] GetPaths()
        {
            var path1 = new Path();
            var path2 = new Path();

            //Path для каждой из линий
            var pStart = Point0;
            var pEnd = Point1;

            var xLength = pEnd.X - pStart.X;
            var yLength = pEnd.Y - pStart.Y;

            var length = Math.Sqrt(Math.Pow(xLength, 2) + Math.Pow(yLength, 2));

            // The unit direction of the line, used to step along it.
            var sin = yLength / length;
            var cos = xLength / length;

            // The number of dash-plus-gap periods, rounded up so that a last partial period is
            // drawn. Length 12 with DashWidth 3 and AltDashWidth 2 gives ceil(2.4) = 3.
            var numDash = (int) Math.Ceiling(length / (DashWidth + AltDashWidth));

            var point = pStart.Clone();

            for (var i = 0; i < numDash; i++)
            {
                path1.MoveTo(point.ToPointF());
                point.Translate(DashWidth * cos, DashWidth * sin);
                if (Math.Abs(point.X - pStart.X) <= Math.Abs(xLength) &&
                    Math.Abs(point.Y - pStart.Y) <= Math.Abs(yLength))
                {
                    path1.LineTo(point.ToPointF());

                    path2.MoveTo(point.ToPointF());
                    point.Translate(AltDashWidth * cos, AltDashWidth * sin);
                    if (Math.Abs(point.X - pStart.X) <= Math.Abs(xLength) &&
                        Math.Abs(point.Y - pStart.Y) <= Math.Abs(yLength))
                    {
                        path2.LineTo(point.ToPointF());
                    }
                    else
                    {
                        // An alternate dash that overruns is clipped to Point1. Length 9 with
                        // widths 3 and 2 ends the second gap at 9 instead of 10.
                        path2.LineTo(pEnd.ToPointF());
                    }
                }
                else
                {
                    path1.LineTo(pEnd.ToPointF());
                }
            }

            return new[] { path1, path2 };
        }
    }
}
