/*
 * Holds an optional flip and rotation for a rendered workspace and applies them in two forms. One
 * form is a list of GraphicsMill pipeline elements; the other is matrix steps appended to a
 * Graphics transform. WatermarkRenderingResult is an immutable record of a storage id and a
 * rendered pixel size.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using FlipType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.FlipType;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using RotationType = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RotationType;

namespace Dalrivex.DesignAtoms.Rendering
{
    public class WorkspaceTransformParams
    {
        public WorkspaceTransformParams(FlipType flipMode = FlipType.None, RotationType rotateMode = RotationType.None)
        {
            FlipMode = flipMode;
            RotateMode = rotateMode;
        }

        public WorkspaceTransformParams(FlipType? flipMode, RotationType? rotateMode)
        {
            FlipMode = flipMode ?? FlipType.None;
            RotateMode = rotateMode ?? RotationType.None;
        }

        public FlipType FlipMode { get; set; }

        public RotationType RotateMode { get; set; }

        /// <summary>
        /// The enum value is cast straight to degrees, which relies on each non-None member's
        /// numeric value being its angle. None is forced to 0 whatever its underlying value is.
        /// </summary>
        public float RotateAngle => RotateMode == RotationType.None ? 0 : (float)RotateMode;

        /// <summary>
        /// Flip is added before Rotate, so the pipeline mirrors first and then rotates. The list is
        /// empty when both modes are None.
        /// </summary>
        public List<PipelineElement> GetPipelineElements()
        {
            var elements = new List<PipelineElement>();

            if (FlipMode != FlipType.None)
            {
                elements.Add(new Flip(FlipTypeConverter.ToGm(FlipMode)));
            }

            if (RotateMode != RotationType.None)
            {
                elements.Add(new Rotate(RotateAngle));
            }

            return elements;
        }

        public void ApplyFlip(Graphics graphics, SizeF pixelSize)
        {
            // The center is moved to the origin, mirrored there, and moved back, so the image
            // stays in the same pixel rectangle. For a width of 200, a horizontal flip maps x=0 to
            // 200. Append makes these steps run after any transform already set.
            graphics.Transform.Translate(-pixelSize.Width / 2f, -pixelSize.Height / 2f, MatrixOrder.Append);
            switch (FlipMode)
            {
                case FlipType.Horizontal:
                    graphics.Transform.Scale(-1, 1, MatrixOrder.Append);
                    break;
                case FlipType.Vertical:
                    graphics.Transform.Scale(1, -1, MatrixOrder.Append);
                    break;
                case FlipType.Diagonal:
                    graphics.Transform.Scale(-1, -1, MatrixOrder.Append);
                    break;
            }
            graphics.Transform.Translate(pixelSize.Width / 2f, pixelSize.Height / 2f, MatrixOrder.Append);
        }

        public void ApplyRotate(Graphics graphics, SizeF pixelSize)
        {
            // For 90 and 270 degrees the drawing is centered with swapped halves and re-centered
            // with unswapped ones, so pixelSize is the size after rotation. A 100x200 source needs
            // a pixelSize of 200x100: its center (50,100) goes to the origin, turns, and lands on
            // (100,50).
            switch (RotateMode)
            {
                case RotationType.Rotate90:
                    graphics.Transform.Translate(-pixelSize.Height / 2f, -pixelSize.Width / 2f, MatrixOrder.Append);
                    graphics.Transform.Rotate(90, MatrixOrder.Append);
                    graphics.Transform.Translate(pixelSize.Width / 2f, pixelSize.Height / 2f, MatrixOrder.Append);
                    break;
                case RotationType.Rotate180:
                    // A half turn keeps width and height, so rotating about the center is enough.
                    graphics.Transform.RotateAt(180, new PointF(pixelSize.Width / 2f, pixelSize.Height / 2f), MatrixOrder.Append);
                    break;
                case RotationType.Rotate270:
                    graphics.Transform.Translate(-pixelSize.Height / 2f, -pixelSize.Width / 2f, MatrixOrder.Append);
                    graphics.Transform.Rotate(270, MatrixOrder.Append);
                    graphics.Transform.Translate(pixelSize.Width / 2f, pixelSize.Height / 2f, MatrixOrder.Append);
                    break;
            }
        }

        /// <summary>
        /// Both members are enums, so the copy shares nothing with the original.
        /// </summary>
        public WorkspaceTransformParams Clone()
        {
            return new WorkspaceTransformParams { FlipMode = FlipMode, RotateMode = RotateMode };
        }
    }

    public class WatermarkRenderingResult
    {
        public WatermarkRenderingResult(string storageId, int renderedWidth, int renderedHeight)
        {
            StorageId = storageId;
            RenderedWidth = renderedWidth;
            RenderedHeight = renderedHeight;
        }

        public string StorageId { get; }

        public int RenderedWidth { get; }

        public int RenderedHeight { get; }
    }
}
