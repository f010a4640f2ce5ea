/*
 * Handles items laid out as a rectangle. Two control points hold the untransformed box, and a
 * Transform (scale, translation, angle) maps that box onto the rotated rectangle the item shows.
 * Rectangle reads this mapping, and its setter rebuilds Transform through GetTransform. Width,
 * Height and Location each read Rectangle, change one value and write it back. Paths and the
 * vector mask come out in points (72 dpi) and are scaled by dpi/72 for other resolutions.
 */
using System.Drawing;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Math;
using Math = System.Math;
using AdvancedDrawing = Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public abstract class BaseRectangleItemHandler : ItemHandler
    {
        protected static readonly float MinDimension = 0.001f;

        /// <summary>
        /// Stores the box as two control points, top-left then bottom-right, so ControlBounds can
        /// rebuild it with FromLTRB; e.g. left 10, top 20, width 30, height 40 gives points (10,20)
        /// and (40,60).
        /// </summary>
        protected BaseRectangleItemHandler(IConfiguration configuration,
            IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, float left, float top, float width, float height, Item item)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {
            ControlPoints = new[]
                {
                    new PointF(left, top),
                    new PointF(left + width, top + height)
                };
        }

        protected BaseRectangleItemHandler(IConfiguration configuration, IFileCache fileCache,
            IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, RectangleF rectangle, Item item)
            : this(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, item)
        {
        }

        /// <summary>
        /// Leaves a zero-size box at the origin, so setting Rectangle before the control points
        /// change gives scale 0 on both axes (see GetTransform).
        /// </summary>
        protected BaseRectangleItemHandler(IConfiguration configuration, IFileCache fileCache,
            IColorManagement colorManagement, ILogger ccLogger, IGmColorConverter gmColorConverter, Item item)
            : this(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, 0, 0, 0, 0, item)
        {
        }

        /// <summary>
        /// Item bounds rotated by angle.
        /// </summary>
        public virtual RotatedRectangleF Rectangle
        {
            get
            {
                // Size is the control box scaled by Transform, and center is the control center
                // shifted by Transform's translation; Math.Abs keeps the reported size
                // non-negative when a scale factor is negative.
                var s = new PointF(ControlBounds.Width, ControlBounds.Height);
                s.Scale(Transform.ScaleX, Transform.ScaleY);
                var center = ControlCenter;
                center.Translate(Transform.TranslateX, Transform.TranslateY);
                    
                // ReSharper disable once RedundantCast
                return new RotatedRectangleF((float) center.X, (float) center.Y, (float) Math.Abs(s.X), (float) Math.Abs(s.Y), (float) Transform.Angle);
            }
            set
            {
                // Keeps the control points and replaces the whole Transform, so scale, translation
                // and angle all come from value.
                Transform = GetTransform(ControlBounds, value);
            }
        }
        
        /// <summary>
        /// Calculates transform to change source rectangle to target rectangle.
        /// </summary>
        /// <param name="source">Source rectangle.</param>
        /// <param name="target">Target rectangle.</param>
        protected Transform GetTransform(RectangleF source, RotatedRectangleF target)
        {
            // Scale is target size over source size, or 0 when the source side is zero within
            // float tolerance instead of dividing by it; translation is the shift between centers.
            // Example: source (0,0,10,20) with center (5,10) and target centered at (15,10), size
            // 20×20, angle 30 gives sx 2, sy 1, dx 10, dy 0, angle 30.
            var sourceCenter = source.GetCenter();
            var sx = Model.Math.Utils.EqualsOfFloatNumbers(source.Width, 0)
                ? 0.0f
                : target.Width / source.Width;
            var sy = Model.Math.Utils.EqualsOfFloatNumbers(source.Height, 0)
                ? 0.0f
                : target.Height / source.Height;
            var angle = target.Angle;
            var dx = target.CenterX - sourceCenter.X;
            var dy = target.CenterY - sourceCenter.Y;
            return new Transform(sx, sy, dx, dy, angle);
        }

        /// <summary>
        /// Rotation angle of the item.
        /// </summary>
        public double Angle
        {
            get => Transform.Angle;
            set => Transform.Angle = value;
        }

        /// <summary>
        /// Height of Rectangle.
        /// </summary>
        public float Height
        {
            get => Rectangle.Height;
            set
            {
                // Rectangle's getter builds a fresh value, so the changed copy must be assigned
                // back for the new height to reach Transform; Width and Location use the same
                // read-modify-write.
                var bounds = Rectangle;
                bounds.Height = value;
                Rectangle = bounds;
            }
        }

        /// <summary>
        /// Width of Rectangle.
        /// </summary>
        public float Width
        {
            get => Rectangle.Width;
            set
            {
                var bounds = Rectangle;
                bounds.Width = value;
                Rectangle = bounds;
            }
        }

        /// <summary>
        /// Location of top-left corner of non-rotated Rectangle.
        /// Changing this property has side effect of setting Rectangle property
        /// </summary>
        public PointF Location
        {
            get => Rectangle.Location;
            set
            {
                // Moving the location also goes only through Transform; the control points stay
                // unchanged.
                var bounds = Rectangle;
                bounds.Location = value;
                Rectangle = bounds;
            }
        }

        /// <summary>
        /// Gets or sets opacity of item between 0 and 1.
        /// </summary>
        public float Opacity
        {
            get => Item.Opacity;
            set
            {
                // Clamps into [0, 1], e.g. 1.5 becomes 1 and -0.2 becomes 0, and writes to the
                // item only when the value differs beyond float tolerance.
                value = Math.Max(0, Math.Min(value, 1));

                if (!Model.Math.Utils.EqualsOfFloatNumbers(Item.Opacity, value))
                {
                    Item.Opacity = value;
                }
            }
        }

        /// <summary>        
        /// Minimal rectangle that contains rotated ControlBounds.
        /// </summary>
        public override RectangleF Bounds => Rectangle.Bounds;

        /// <summary>
        /// Center of control points bounds.
        /// </summary>
        internal PointF ControlCenter
        {
            get
            {
                // Midpoint of the untransformed control box; Transform is not applied here.
                var rect = ControlBounds;
                var centerX = (rect.Left + rect.Right) / 2f;
                var centerY = (rect.Top + rect.Bottom) / 2f;
                return new PointF(centerX, centerY);
            }
        }

        /// <summary>
        /// Get bounds for control points.
        /// </summary>
        internal virtual RectangleF ControlBounds
        {
            get
            {
                // Reads only the first two control points, taking the second as right and bottom.
                var points = ControlPoints;
                return RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
            }
        }

        public TextWrappingMode TextWrappingMode
        {
            get => Item.TextWrappingMode;
            set => Item.TextWrappingMode = value;
        }

        /// <summary>
        /// Draws clipping path of item.
        /// </summary>
        /// <param name="graphics"><see cref="AdvancedDrawing.Graphics"/>, which will be used to clip drawing.</param>
        /// <param name="drawCallback">Drawing code, which will be executed in clipped part of graphics.</param>        
        protected internal virtual void DrawClippingPath(AdvancedDrawing.Graphics graphics, Action drawCallback)
        {
            // The item's own clip is built at the target's horizontal resolution and disposed
            // after drawing; without a vector mask it is null and the callback runs unclipped.
            using (var itemPath = GetClippingPath(graphics.DpiX))
            {
                if (itemPath == null)
                {
                    drawCallback?.Invoke();
                    return;
                }
                // Only the first existing clipping path is combined: it is swapped for its
                // intersection with the item path during the callback and then added back, so
                // drawing is limited to both areas and the graphics ends with that path again.
                var clippingPath = graphics.ClippingPaths.FirstOrDefault();
                if (clippingPath != null)
                {
                    graphics.ClippingPaths.Remove(clippingPath);
                    using (var path = AdvancedDrawing.Path.Intersect(itemPath, clippingPath))
                    {
                        graphics.ClippingPaths.Add(path);
                        drawCallback?.Invoke();
                        graphics.ClippingPaths.Remove(path);
                    }

                    graphics.ClippingPaths.Add(clippingPath);
                }
                else
                {
                    // With no prior clip, the item path alone clips the callback and is removed
                    // before the using block disposes it.
                    graphics.ClippingPaths.Add(itemPath);
                    drawCallback?.Invoke();
                    graphics.ClippingPaths.Remove(itemPath);
                }
            }
        }

        /// <summary>
        /// Clipping path in scene coordinates.
        /// </summary>
        protected internal virtual AdvancedDrawing.Path GetClippingPath(float dpi = 72.0f, bool rotate = true)
        {
            // No mask or no vector mask means no clipping, signaled by null.
            if (Item.Mask?.VectorMask == null)
            {
                return null;
            }
            // Transform is cloned because GetTransformedVectorMask resets its angle and
            // translation, which would otherwise change the item.
            var path =
                GetTransformedVectorMask(Transform.Clone(), ControlCenter, rotate).ToAdvancedPath();
            if (Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72.0f))
            {
                return path;
            }

            // The mask is in points; scaling by dpi/72 converts it to device pixels, e.g. 300 dpi
            // gives a factor of about 4.17.
            using (var matrix = new System.Drawing.Drawing2D.Matrix())
            {
                matrix.Scale(dpi / 72.0f, dpi / 72.0f, System.Drawing.Drawing2D.MatrixOrder.Append);
                path.ApplyTransform(matrix);        
            }
            return path;
        }

        /// <summary>
        /// Places a copy of the item's vector mask in scene space: rotated about the item center,
        /// then scaled about its own center and shifted so its offset from the item center grows
        /// with the item's scale.
        /// </summary>
        protected Path GetTransformedVectorMask(Transform transform, PointF controlCenter, bool rotate = true)
        {
            var vectorMask = (Path)Item.Mask.VectorMask.Clone();
            var vectorMaskCenter = new RotatedRectangleF(vectorMask.GetBounds(), 0).Center;
            var dX = vectorMaskCenter.X - controlCenter.X;
            var dY = vectorMaskCenter.Y - controlCenter.Y;
            // Rotation happens here around the item center, not the mask's, and the angle is then
            // cleared so Transform does not rotate the mask a second time; rotate false leaves it
            // unrotated.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(transform.Angle, 0) && rotate)
            {
                vectorMask.RotateAt(transform.Angle, controlCenter);
            }
            transform.Angle = 0;
            controlCenter.Translate(transform.TranslateX, transform.TranslateY);
            // Solves for the translation that puts the mask center at the moved item center plus
            // the scaled offset. Example without rotation: item center (50,50), mask center
            // (60,50), scale 2, translate 5 gives TranslateX 55 + 20 - 60 = 15, so the mask center
            // lands at 75.
            transform.TranslateX = controlCenter.X + dX * transform.ScaleX - vectorMaskCenter.X;
            transform.TranslateY = controlCenter.Y + dY * transform.ScaleY - vectorMaskCenter.Y;
            vectorMask.Transform(transform, vectorMaskCenter);
            return vectorMask;
        }

        /// <summary>
        /// Path using control points coordinates.
        /// </summary>
        protected internal virtual AdvancedDrawing.Path GetPath()
        {
            return Rectangle.GetPath();
        }
        
        protected internal virtual AdvancedDrawing.Path GetDrawingPath(float dpi = 72.0f)
        {
            // The path from GetPath is scaled in place by dpi/72 unless dpi is 72, as in
            // GetClippingPath.
            var path = GetPath();
            if (Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72.0f))
            {
                return path;
            }

            using (var matrix = new System.Drawing.Drawing2D.Matrix())
            {
                matrix.Scale(dpi / 72.0f, dpi / 72.0f, System.Drawing.Drawing2D.MatrixOrder.Append);
                path.ApplyTransform(matrix);
            }
            return path;
        }
        
        protected internal float[] GetActualDash(float[] dash, bool fixedBorderWidth, float dpi = 72.0f)
        {
            // Dash values come back untouched only when the border is not fixed and dpi is not 72;
            // otherwise they are converted from pixels to points at dpi and copied into a new
            // array, and a null result stays null.
            if (!fixedBorderWidth && !Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72f))
            {
                return dash;
            }

            var actualDash = Model.Math.Utils.ConvertPixelsToPoints(dpi, dash);
            return actualDash?.ToArray();
        }
    }
}
