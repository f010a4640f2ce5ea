/*
 * Measures and draws an arched text item: its text is laid out along an arc set by Bend and
 * anchored at the item's center. The base class calls GetBounds to place control points, and
 * GetBounds measures through GetBlackBox and RenderForMeasure on a scratch surface. While drawing,
 * the base class calls Render after it has rotated the graphics and scaled them by PreviewScale.
 * For that reason both methods divide positions by PreviewScale; measurement then multiplies its
 * bounds back up itself.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.TextWhizz;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;


namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class NewArchedTextItemHandler : NewBaseTextItemHandler
    {
        public NewArchedTextItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IFontService fontService, IGmColorConverter gmColorConverter, BaseTextItem item) : base(configuration, fileCache, colorManagement, ccLogger, fontService, gmColorConverter, item)
        {

        }

        public ArchedTextItem Item => base.Item as ArchedTextItem;

        protected override RectangleF GetBounds()
        {
            return this.GetBlackBox();
        }

        protected override RectangleF RenderForMeasure(TextViewer viewer, Graphics graphics, Dalrivex.GraphicsMill.Color[] palette, float dpi)
        {
            // The center is divided by PreviewScale so the measured text sits where the scaled
            // drawing will put it; the bounds are multiplied back up below.
            var refPoint = this.Item.Center.Clone();
            var previewScale = this.Item.PreviewScale;
            refPoint.Scale(1f / previewScale, 1f / previewScale);
            string textForRendering = this.GetTextForRendering(false);
            viewer.RenderArchedText(textForRendering, refPoint.ToPointF(), this.Item.Bend, graphics, palette);
            var measuredBounds = viewer.Bounds;
            // If nothing measurable was rendered, e.g. for empty text, a 10 by 10 box centered on
            // the reference point is used instead, so the control points keep a non-empty extent.
            var rotatedRectangleF = new Model.Math.RotatedRectangleF(measuredBounds.IsEmpty ? new RectangleF(refPoint.X - 5f, refPoint.Y - 5f, 10f, 10f) : measuredBounds, 0.0f);
            rotatedRectangleF.Scale(previewScale, previewScale);

            return rotatedRectangleF.ToRectangleF();
        }

        protected override void Render(TextViewer viewer, float dpi, Graphics graphics, Dalrivex.GraphicsMill.Color[] palette)
        {
            var refPoint = this.Item.Center.Clone();
            var previewScale = this.Item.PreviewScale;
            // Example: at 144 dpi with PreviewScale 2, pointCoeff is 144 / 144 = 1, and the later
            // scaling by 2 in DrawTextWhizz restores the size.
            var pointCoeff = dpi / (72f * previewScale);
            var drawingPoint = this.GetDrawingRotationCenter();
            var actualTransform = this.Item.Transform.Clone();
            // The angle is cleared because DrawTextWhizz already rotates the graphics; only the
            // rest of the transform is applied to the center, about the measured box's center.
            actualTransform.Angle = 0;
            refPoint.Transform(actualTransform, drawingPoint);
            refPoint.Scale(pointCoeff, pointCoeff);
            string textForRendering = this.GetTextForRendering(false);
            viewer.RenderArchedText(textForRendering, refPoint.ToPointF(), this.Item.Bend, graphics, palette);
        }

        private Model.Math.PointF GetDrawingRotationCenter(float dpi = 72f)
        {
            // Render calls this with the default 72 dpi, so coeff is 1 and the point stays in the
            // units of GetBounds; an empty box falls back to the item center.
            var coeff = dpi / 72;
            var bounds = this.GetBounds();
            return bounds.IsEmpty == false
                ? bounds.GetCenter().Scale(coeff, coeff)
                : new Model.Math.PointF(this.Item.Center).Scale(coeff, coeff);
        }
    }
}
