/*
 * Measures and draws a text item anchored at BaselineLocation, laid out horizontally or, when
 * IsVertical is set, vertically rotated. GetBounds measures through the base GetBlackBox, which
 * calls RenderForMeasure on a scratch surface. While drawing, the base class calls Render after
 * rotating the graphics about GetRotationCenter and scaling them by PreviewScale. Here the
 * rotation center is the center of the measured box, moved by the item's translation.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.TextWhizz;
using Dalrivex.TextWhizz.Shaping;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using PointF = System.Drawing.PointF;
using TextOrientation = Dalrivex.TextWhizz.TextOrientation;


namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class NewPlainTextItemHandler : NewBaseTextItemHandler
    {
        public NewPlainTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IGmColorConverter gmColorConverter, PlainTextItem item) : base(configuration, fileCache, colorManagement, ccLogger, fontService, gmColorConverter, item)
        {
        }

        public PlainTextItem Item => base.Item as PlainTextItem;

        protected override RectangleF GetBounds()
        {
            return this.GetBlackBox();
        }

        protected override RectangleF RenderForMeasure(TextViewer viewer, Graphics graphics, Dalrivex.GraphicsMill.Color[] palette, float dpi)
        {
            var previewScale = this.Item.PreviewScale;
            // Example: at 72 dpi with PreviewScale 2 the baseline point is halved, and the bounds
            // are doubled again below so they come out in page units.
            var pointCoeff = dpi / (72f * previewScale);

            var drawingPoint = new Model.Math.PointF(this.Item.BaselineLocation.X * pointCoeff, this.Item.BaselineLocation.Y * pointCoeff);
            string textForRendering = this.GetTextForRendering();

            var pointF = drawingPoint.ToPointF();
            var textOrientation = this.Item.IsVertical ? TextOrientation.VerticalRotated : TextOrientation.Horizontal;

            viewer.Render(textForRendering, pointF, graphics, palette, textOrientation);

            var measuredBounds = viewer.Bounds;
            // Empty measured bounds collapse to a zero-size rectangle at the baseline point.
            var rotatedRectangleF = new Model.Math.RotatedRectangleF(measuredBounds.IsEmpty ? new RectangleF(pointF, new SizeF()) : measuredBounds, 0.0f);
            rotatedRectangleF.Scale(previewScale, previewScale);

            return rotatedRectangleF.ToRectangleF();
        }

        protected override void Render(TextViewer viewer, float dpi, Graphics graphics, Dalrivex.GraphicsMill.Color[] palette)
        {
            var actualTransform = this.Item.Transform.Clone();
            // DrawTextWhizz handles the rotation, so only the rest of the transform is applied to
            // the baseline, about ControlCenter.
            actualTransform.Angle = 0;

            var rotationCenter = this.ControlCenter;

            var previewScale = this.Item.PreviewScale;

            // The division by 72 below makes the factor dpi/(72*PreviewScale); e.g. 300 dpi at
            // scale 1 multiplies the point by about 4.17.
            var pointCoeff = dpi / previewScale;
            var drawingPoint = new Model.Math.PointF(this.Item.BaselineLocation);
            drawingPoint.Transform(actualTransform, rotationCenter);
            drawingPoint.Scale(pointCoeff / 72f, pointCoeff / 72f);

            var textOrientation = this.Item.IsVertical
                ? TextOrientation.VerticalRotated
                : TextOrientation.Horizontal;

            viewer.Render(this.GetTextForRendering(), drawingPoint.ToPointF(), graphics, palette, textOrientation);
        }

        public override PointF GetRotationCenter(float dpi)
        {
            // The black box is measured without the transform, so it is taken back to 72-dpi
            // units, its center is moved by the translation, and the result is scaled back to dpi.
            // Example at 144 dpi: a box center of (200,100) px becomes (100,50), then (110,50)
            // with TranslateX 10, then (220,100) px.
            var blackBox = this.GetBlackBox(dpi);
            var rotatedRectangleF = new Model.Math.RotatedRectangleF(blackBox, 0.0f);
            rotatedRectangleF.Scale(72 / dpi, 72 / dpi);
            Model.Math.PointF rotationCenter = rotatedRectangleF.Center;
            rotationCenter.Translate(this.Transform.TranslateX, this.Transform.TranslateY);
            return rotationCenter.Scale(dpi / 72, dpi / 72).ToPointF();
        }
    }
}
