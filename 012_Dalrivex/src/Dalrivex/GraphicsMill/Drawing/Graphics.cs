using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents a drawing surface.
    /// </summary>
    public sealed partial class Graphics : IDisposable
    {
        /// <summary>
        /// When this is null, both CreateFont overloads fall back to FontRegistry.Installed.
        /// </summary>
        private FontRegistry _fontRegistry;
        /// <summary>
        /// This is null once _Destroy has run. GetIfwGraphics and CheckIfDisposed treat null as
        /// disposed.
        /// </summary>
        private unsafe NativeLayouts.NativeGraphicsHandle* _pGraphics;
        private Layer _layer;
        private SoftMask _softMask;
        private IndexedColorCollection _indexedColors;
        /// <summary>
        /// The Transform setter stores the given matrix reference as it is. Later changes the
        /// caller makes to that matrix object are seen here.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix _transform;
        /// <summary>
        /// The ClippingPaths setter stores the given collection reference without copying it.
        /// </summary>
        private ClippingPathCollection _clippingPaths;

        /// <summary>
        /// Gets or sets an object that controls fonts registration.
        /// </summary>
        public FontRegistry FontRegistry { get { return _fontRegistry; } set { _fontRegistry = value; } }

        /// <summary>
        /// Draws a line connecting the two points specified by the coordinate pairs.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the line.</param>
        /// <param name="pt1">PointF structure that represents the first point to connect.</param>
        /// <param name="pt2">PointF structure that represents the second point to connect.</param>
        public void DrawLine(Pen pen, PointF pt1, PointF pt2)
        {
            DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of PointF structures.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the line.</param>
        /// <param name="points">Array of PointF structures that represent the points to connect.</param>
        public void DrawLines(Pen pen, PointF[] points)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            // An empty array draws nothing. A single point yields a path with only a move, which
            // is still passed to DrawPath.
            if (points.Length == 0)
            {
                return;
            }

            // The using block disposes the path even when DrawPath throws.
            using (Path path = new Path())
            {
                path.MoveTo(points[0]);
                for (int i = 1; i < points.Length; ++i)
                {
                    path.LineTo(points[i]);
                }

                DrawPath(pen, path);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the rectangle.</param>
        /// <param name="x">x-coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="y">y-coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="width">Width of the rectangle to draw.</param>
        /// <param name="height">Height of the rectangle to draw.</param>
        public void DrawRectangle(Pen pen, float x, float y, float width, float height)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            // Only negative sizes throw. A zero width or height is accepted, so a degenerate
            // rectangle still reaches the path.
            if (width < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            if (height < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            UpdateAffineMatrix();

            if (width < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            if (height < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            // The path lives only for this call and is disposed even if DrawPath throws.
            using (Path path = new Path())
            {
                path.DrawRectangle(x, y, width, height);
                GC.KeepAlive(this);
                DrawPath(pen, path);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Draws a rectangle specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the rectangle.</param>
        /// <param name="rectangle">Rectangle structure that represents the rectangle to draw.</param>
        public void DrawRectangle(Pen pen, RectangleF rectangle)
        {
            DrawRectangle(pen, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws a series of rectangles.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the rectangle.</param>
        /// <param name="rectangles">Array of Rectangle structures that represent the rectangles to draw.</param>
        public void DrawRectangles(Pen pen, RectangleF[] rectangles)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            if (rectangles == null)
            {
                throw new ArgumentNullException("rectangles");
            }

            // Each element goes through DrawRectangle's checks. A negative size in a later element
            // throws after the earlier rectangles have already been drawn.
            for (int i = 0; i < rectangles.Length; i++)
            {
                RectangleF rect = rectangles[i];
                DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="x">x-coordinate of the upper-left corner of the rectangle to fill.</param>
        /// <param name="y">y-coordinate of the upper-left corner of the rectangle to fill.</param>
        /// <param name="width">Width of the rectangle to fill.</param>
        /// <param name="height">Height of the rectangle to fill.</param>
        public void FillRectangle(Brush brush, float x, float y, float width, float height)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            // As in DrawRectangle, zero width or height passes and only negative sizes throw.
            if (width < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }
            if (height < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            UpdateAffineMatrix();

            if (width < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }
            if (height < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            // The path lives only for this call and is disposed even if FillPath throws.
            using (Path path = new Path())
            {
                path.DrawRectangle(x, y, width, height);
                GC.KeepAlive(this);
                FillPath(brush, path);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="rectangle">Rectangle structure that represents the rectangle to fill.</param>
        public void FillRectangle(Brush brush, RectangleF rectangle)
        {
            FillRectangle(brush, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the interiors of a series of rectangles.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="rectangles">Array of Rectangle structures that represents the rectangles to fill.</param>
        public void FillRectangles(Brush brush, RectangleF[] rectangles)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            if (rectangles == null)
            {
                throw new ArgumentNullException("rectangles");
            }

            // Each element is validated by FillRectangle. A bad element throws after the earlier
            // ones have been filled.
            for (int i = 0; i < rectangles.Length; i++)
            {
                RectangleF rect = rectangles[i];
                FillRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of PointF structures.
        /// The system draws a line from the last specified point to the first.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the line.</param>
        /// <param name="points">Array of PointF structures that represent the points to connect.</param>
        public void DrawPolygon(Pen pen, PointF[] points)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            UpdateAffineMatrix();

            // The using block disposes the polygon path even when DrawPath throws, including the
            // empty path returned for fewer than two points.
            using (Path path = GetPolygonPath(points))
            {
                DrawPath(pen, path);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the interior of a polygon defined by an array of PointF structures.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="points">Array of PointF structures that define the polygon to fill.</param>
        public void FillPolygon(Brush brush, PointF[] points)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            UpdateAffineMatrix();

            // The using block disposes the path even when FillPath throws. A polygon with fewer
            // than two points reaches FillPath as an empty path.
            using (Path path = GetPolygonPath(points))
            {
                FillPath(brush, path);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws a Bezier spline defined by four ordered pairs that represent points.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the curve.</param>
        /// <param name="point">PointF structure that represents the starting point of the curve.</param>
        /// <param name="controlPoint1">PointF structure that represents the first control point for the curve.</param>
        /// <param name="controlPoint2">PointF structure that represents the second control point for the curve.</param>
        /// <param name="endPoint">PointF structure that represents the ending point of the curve.</param>
        public void DrawBezier(Pen pen, PointF point, PointF controlPoint1, PointF controlPoint2, PointF endPoint)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            // Four points form exactly one curve under the 3n+1 rule in GetBezierPath.
            PointF[] points = new PointF[] { point, controlPoint1, controlPoint2, endPoint };
            DrawBeziers(pen, points);
        }

        /// <summary>
        /// Draws a Bezier spline defined by four ordered pairs that represent points.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the curve.</param>
        /// <param name="x">x-coordinate of the start of the curve.</param>
        /// <param name="y">y-coordinate of the start of the curve.</param>
        /// <param name="controlX1">x-coordinate of the first control point for the curve.</param>
        /// <param name="controlY1">y-coordinate of the first control point for the curve.</param>
        /// <param name="controlX2">x-coordinate of the second control point for the curve.</param>
        /// <param name="controlY2">y-coordinate of the second control point for the curve.</param>
        /// <param name="endX">x-coordinate of the end of the curve.</param>
        /// <param name="endY">y-coordinate of the end of the curve.</param>
        public void DrawBezier(Pen pen, float x, float y, float controlX1, float controlY1, float controlX2, float controlY2, float endX, float endY)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            DrawBezier(pen, new PointF(x, y), new PointF(controlX1, controlY1), new PointF(controlX2, controlY2), new PointF(endX, endY));
            GC.KeepAlive(this);
        }   //  End of DrawBezier

        /// <summary>
        /// Draws a series of Bezier curves.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the curve.</param>
        /// <param name="points">Array of PointF structures that represent the points that determine the curve. The number of points in the array should be a multiple of 3 plus 1.</param>
        public void DrawBeziers(Pen pen, PointF[] points)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // GetBezierPath rejects empty arrays and any count that is not a multiple of 3 plus 1.
            using (Path path = GetBezierPath(points))
            {
                DrawPath(pen, path);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the region bounded by a Bezier curve.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="point">PointF structure that represents the starting point of the curve.</param>
        /// <param name="controlPoint1">PointF structure that represents the first control point for the curve.</param>
        /// <param name="controlPoint2">PointF structure that represents the second control point for the curve.</param>
        /// <param name="endPoint">PointF structure that represents the ending point of the curve.</param>
        public void FillBezier(Brush brush, PointF point, PointF controlPoint1, PointF controlPoint2, PointF endPoint)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }

            // Four points form exactly one curve under the 3n+1 rule in GetBezierPath.
            PointF[] points = new PointF[] { point, controlPoint1, controlPoint2, endPoint };
            FillBeziers(brush, points);
        }

        /// <summary>
        /// Fills the region bounded by a Bezier curve defined by four ordered pairs that represent points.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristic of the fill.</param>
        /// <param name="x">x-coordinate of the start of the curve.</param>
        /// <param name="y">y-coordinate of the start of the curve.</param>
        /// <param name="controlX1">x-coordinate of the first control point for the curve.</param>
        /// <param name="controlY1">y-coordinate of the first control point for the curve.</param>
        /// <param name="controlX2">x-coordinate of the second control point for the curve.</param>
        /// <param name="controlY2">y-coordinate of the second control point for the curve.</param>
        /// <param name="endX">x-coordinate of the end of the curve.</param>
        /// <param name="endY">y-coordinate of the end of the curve.</param>
        public void FillBezier(Brush brush, float x, float y, float controlX1, float controlY1, float controlX2, float controlY2, float endX, float endY)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }

            FillBezier(brush, new PointF(x, y), new PointF(controlX1, controlY1), new PointF(controlX2, controlY2), new PointF(endX, endY));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the region bounded by a curve defined by an array of points.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="points">Array of PointF structures that define the spline.</param>
        public void FillBeziers(Brush brush, PointF[] points)
        {
            // A null points array is not checked here; GetBezierPath throws ArgumentNullException
            // for it.
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }

            using (Path path = GetBezierPath(points))
            {
                FillPath(brush, path);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding RectangleF structure.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the ellipse.</param>
        /// <param name="rectangle">RectangleF structure that represents the bounding rectangle that defines the ellipse.</param>
        public void DrawEllipse(Pen pen, RectangleF rectangle)
        {
            DrawEllipse(pen, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding rectangle.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the ellipse.</param>
        /// <param name="x">x-coordinate of the upper-left corner of the bounding rectangle that defines the ellipse.</param>
        /// <param name="y">y-coordinate of the upper-left corner of the bounding rectangle that defines the ellipse.</param>
        /// <param name="width">Width of the bounding rectangle that defines the ellipse.</param>
        /// <param name="height">Height of the bounding rectangle that defines the ellipse.</param>
        public void DrawEllipse(Pen pen, float x, float y, float width, float height)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            // Unlike rectangles, an ellipse needs a strictly positive width and height, so zero
            // throws here.
            if (width <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }
            if (height <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }

            UpdateAffineMatrix();

            if (width <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }
            if (height <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }

            // The path lives only for this call and is disposed even if DrawPath throws.
            using (Path path = new Path())
            {
                path.DrawEllipse(x, y, width, height);
                GC.KeepAlive(this);
                DrawPath(pen, path);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Draws an array of ellipses.
        /// </summary>
        /// <param name="pen">Pen that determines the color, width, and style of the ellipse(s).</param>
        /// <param name="rectangles">Array of RectangleF structures that represent the bounding rectangles that define the ellipses.</param>
        public void DrawEllipses(Pen pen, RectangleF[] rectangles)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            if (rectangles == null)
            {
                throw new ArgumentNullException("rectangles");
            }

            // Each element is validated by DrawEllipse. An element with zero or negative size
            // throws after the earlier ellipses have been drawn.
            for (int i = 0; i < rectangles.Length; i++)
            {
                RectangleF rect = rectangles[i];
                DrawEllipse(pen, rect.Left, rect.Top, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="rectangle">Rectangle structure that represents the bounding rectangle that defines the ellipse.</param>
        public void FillEllipse(Brush brush, RectangleF rectangle)
        {
            FillEllipse(brush, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="x">x-coordinate of the upper-left corner of the bounding rectangle that defines the ellipse.</param>
        /// <param name="y">y-coordinate of the upper-left corner of the bounding rectangle that defines the ellipse.</param>
        /// <param name="width">Width of the bounding rectangle that defines the ellipse.</param>
        /// <param name="height">Height of the bounding rectangle that defines the ellipse.</param>
        public void FillEllipse(Brush brush, float x, float y, float width, float height)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            // As in DrawEllipse, zero width or height throws.
            if (width <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }
            if (height <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }

            UpdateAffineMatrix();

            if (width <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }
            if (height <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }

            // The path lives only for this call and is disposed even if FillPath throws.
            using (Path path = new Path())
            {
                path.DrawEllipse(x, y, width, height);
                GC.KeepAlive(this);
                FillPath(brush, path);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Fills an array of ellipses. Each ellipse is defined by a rectangle structure.
        /// </summary>
        /// <param name="brush">Brush that determines the characteristics of the fill.</param>
        /// <param name="rectangles">Array of RectangleF structures that represents the bounding rectangles that define the ellipses.</param>
        public void FillEllipses(Brush brush, RectangleF[] rectangles)
        {
            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }
            if (rectangles == null)
            {
                throw new ArgumentNullException("rectangles");
            }

            // Each element is validated by FillEllipse. An element with zero or negative size
            // throws after the earlier ones have been filled.
            for (int i = 0; i < rectangles.Length; i++)
            {
                RectangleF rect = rectangles[i];
                FillEllipse(brush, rect.Left, rect.Top, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Draws the specified bitmap scaling it to the specified rectangle.
        /// </summary>
        /// <param name="bitmap">Bitmap to draw.</param>
        /// <param name="dstRect">Rectangle to which the bitmap is drawn.</param>
        /// <param name="opacity">Specifies the degree of opacity.</param>
        public void DrawImage(Bitmap bitmap, RectangleF dstRect, float opacity)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            Pipeline pipeline = new Pipeline();
            pipeline.Add(bitmap);
            DrawImage(pipeline, dstRect, opacity);
        }

        /// <summary>
        /// Draws the specified bitmap scaling it to the specified rectangle.
        /// </summary>
        /// <param name="bitmap">Bitmap to draw.</param>
        /// <param name="dstRect">Rectangle to which the bitmap is drawn.</param>
        public void DrawImage(Bitmap bitmap, RectangleF dstRect)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            Pipeline pipeline = new Pipeline();
            pipeline.Add(bitmap);
            DrawImage(pipeline, dstRect);
        }

        /// <summary>
        /// Draws the specified bitmap at the specified location.
        /// </summary>
        /// <param name="bitmap">Bitmap to draw.</param>
        /// <param name="x">X destination coordinate.</param>
        /// <param name="y">Y destination coordinate.</param>
        /// <param name="opacity">Specifies the degree of opacity.</param>
        public void DrawImage(Bitmap bitmap, float x, float y, float opacity)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            Pipeline pipeline = new Pipeline(bitmap);
            DrawImage(pipeline, x, y, opacity);
        }

        /// <summary>
        /// Draws the specified pipeline scaling it to the specified rectangle.
        /// </summary>
        /// <param name="pipeline">Pipeline to draw.</param>
        /// <param name="dstRect">Rectangle to which the pipeline is drawn.</param>
        /// <param name="opacity">Specifies the degree of opacity.</param>
        public void DrawImage(Pipeline pipeline, RectangleF dstRect, float opacity)
        {
            if (pipeline == null)
            {
                throw new ArgumentNullException("pipeline");
            }
            // The range is inclusive at both ends. A NaN opacity fails both comparisons, so it is
            // not rejected here.
            if (opacity < 0.0f || opacity > 1.0f)
            {
                throw new ArgumentOutOfRangeException("opacity", ExceptionMessages.OPACITY_OUT_OF_RANGE);
            }

            // Resize and ScaleAlpha are added to newPipeline, so the pipeline object passed in
            // gets no extra steps.
            Pipeline newPipeline = new Pipeline(pipeline);
            // The cast to int truncates the size, so a 100.9 by 50.5 rectangle gives a 100 by 50
            // resize target, while Left and Top keep their fractions. This overload uses
            // ResizeMode.Resize, while the overload without opacity uses ResizeMode.Fit. Switching
            // between them therefore changes the resize mode, not just the alpha.
            newPipeline.Add(new Resize((int)dstRect.Width, (int)dstRect.Height, ResizeInterpolationMode.High, ResizeMode.Resize));
            // At exactly 1 no alpha step is added. An opacity of 0 is in range and goes to
            // ScaleAlpha like any other value.
            if (opacity != 1.0f)
            {
                newPipeline.Add(new ScaleAlpha(opacity));
            }
            DrawImage(newPipeline, dstRect.Left, dstRect.Top);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the specified pipeline scaling it to the specified rectangle.
        /// </summary>
        /// <param name="pipeline">Pipeline to draw.</param>
        /// <param name="dstRect">Rectangle to which the pipeline is drawn.</param>
        public void DrawImage(Pipeline pipeline, RectangleF dstRect)
        {
            if (pipeline == null)
            {
                throw new ArgumentNullException("pipeline");
            }

            Pipeline newPipeline = new Pipeline(pipeline);
            // The size is truncated to whole pixels here as well, and this overload uses
            // ResizeMode.Fit.
            newPipeline.Add(new Resize((int)dstRect.Width, (int)dstRect.Height, ResizeInterpolationMode.High, ResizeMode.Fit));
            DrawImage(newPipeline, dstRect.Left, dstRect.Top);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the specified pipeline at the specified location.
        /// </summary>
        /// <param name="pipeline">Pipeline to draw.</param>
        /// <param name="x">X destination coordinate.</param>
        /// <param name="y">Y destination coordinate.</param>
        /// <param name="opacity">Specifies the degree of opacity.</param>
        public void DrawImage(Pipeline pipeline, float x, float y, float opacity)
        {
            if (pipeline == null)
            {
                throw new ArgumentNullException("pipeline");
            }
            // Same inclusive 0 to 1 range as the rectangle overload.
            if (opacity < 0.0f || opacity > 1.0f)
            {
                throw new ArgumentOutOfRangeException("opacity", ExceptionMessages.OPACITY_OUT_OF_RANGE);
            }

            Pipeline newPipeline = new Pipeline(pipeline);
            // The alpha step is skipped only when opacity is exactly 1, and 0 is passed through.
            if (opacity != 1.0f)
            {
                newPipeline.Add(new ScaleAlpha(opacity));
            }
            DrawImage(newPipeline, x, y);
        }

        /// <summary>
        /// Creates a new font from the specified font family, style and size.
        /// </summary>
        public Font CreateFont(string family, string style, float size)
        {
            // Size is checked before the strings. A call with size 0 and a null family therefore
            // reports the size, not the family.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            if (family == null)
            {
                throw new ArgumentNullException("family");
            }
            if (style == null)
            {
                throw new ArgumentNullException("style");
            }

            Font result;
            // Without a registry of its own, fonts come from the installed families. In both cases
            // this surface's DpiX and DpiY are passed along with the size.
            if (_fontRegistry != null)
            {
                result = _fontRegistry.CreateFont(family, style, size, DpiX, DpiY);
            }
            else
            {
                result = FontRegistry.Installed.CreateFont(family, style, size, DpiX, DpiY);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Creates a new font from the specified PostScript font name and size.
        /// </summary>
        public Font CreateFont(string postScriptName, float size)
        {
            // Size is checked first here too, so a bad size is reported ahead of a null name.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            if (postScriptName == null)
            {
                throw new ArgumentNullException("postScriptName");
            }

            Font result;
            if (_fontRegistry != null)
            {
                result = _fontRegistry.CreateFont(postScriptName, size, DpiX, DpiY);
            }
            else
            {
                result = FontRegistry.Installed.CreateFont(postScriptName, size, DpiX, DpiY);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gets or sets the current transform.
        /// </summary>
        public System.Drawing.Drawing2D.Matrix Transform { get { return _transform; } set { _transform = value; } }

        /// <summary>
        /// Gets or sets the clipping paths.
        /// </summary>
        public ClippingPathCollection ClippingPaths { get { return _clippingPaths; } set { _clippingPaths = value; } }

        /// <summary>
        /// Gets an indexed colors container.
        /// </summary>
        public IndexedColorCollection IndexedColors { get { return _indexedColors; } }

        /// <summary>
        /// Gets the drawable layer.
        /// </summary>
        public Layer Layer { get { return _layer; } }

        internal unsafe ImagingFramework.Drawing.Graphics* GetIfwGraphics()
        {
            NativeLayouts.NativeGraphicsHandle* result;
            result = _pGraphics;
            if (result == null)
            {
                throw new ObjectDisposedException("Graphics");
            }
            ImagingFramework.Drawing.Graphics* ifwGraphics;
            // The returned pointer is obtained from the block that _Destroy frees, so it must not
            // be kept beyond Dispose of this Graphics.
            ifwGraphics = NativeMethods.GetIfwGraphics((NativeLayouts.NativeBlock004*)result);
            // This keeps the object reachable until the native call has returned. Without it, the
            // finalizer could run _Destroy and free the block while NativeMethods.GetIfwGraphics
            // is still reading it. The other GC.KeepAlive(this) calls in this class keep the
            // object alive past their native work in the same way.
            GC.KeepAlive(this);
            return ifwGraphics;
        }   //  End of GetIfwGraphics

        #region Helper Functions

        /// <summary>
        /// This throws the same exception type as GetIfwGraphics, but with an explicit message.
        /// </summary>
        private unsafe void CheckIfDisposed()
        {
            if (_pGraphics == null)
            {
                throw new ObjectDisposedException("Graphics", "Graphics is disposed.");
            }
        }

        /// <summary>
        /// The caller owns the returned path and must dispose it. DrawPolygon and FillPolygon do so
        /// with a using block.
        /// </summary>
        private unsafe Path GetPolygonPath(PointF[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            Path path = new Path();
            // With fewer than two points the path comes back empty instead of being rejected. The
            // callers still pass it on to DrawPath or FillPath.
            if (points.Length < 2)
            {
                return path;
            }

            path.MoveTo(points[0]);
            for (int i = 1; i < points.Length; ++i)
            {
                path.LineTo(points[i]);
            }

            // The path returns explicitly to the first point before it is closed natively. So the
            // points A, B, C produce the edges A-B, B-C and C-A.
            path.LineTo(points[0]);
            NativeMethods.ClosePolygon(path.GetPathStorage());
            GC.KeepAlive(this);

            return path;
        }   //  End of GetPolygonPath

        /// <summary>
        /// The caller owns the returned path. Width and height must be strictly positive, as in
        /// DrawEllipse and FillEllipse.
        /// </summary>
        private Path GetEllipsePath(float x, float y, float width, float height)
        {
            if (width <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }
            if (height <= 0)
            {
                throw new ArgumentException("Ellipse size must not be empty.");
            }

            Path path = new Path();
            path.DrawEllipse(x, y, width, height);
            GC.KeepAlive(this);

            return path;
        }

        /// <summary>
        /// The caller owns the returned path. Zero sizes are accepted here and only negative ones
        /// throw, as in DrawRectangle and FillRectangle.
        /// </summary>
        private Path GetRectanglePath(float x, float y, float width, float height)
        {
            if (width < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }
            if (height < 0)
            {
                throw new ArgumentException("Rectangle size must not be empty.");
            }

            Path path = new Path();
            path.DrawRectangle(x, y, width, height);
            GC.KeepAlive(this);

            return path;
        }   //  End of GetRectanglePath

        /// <summary>
        /// The caller owns the returned path and disposes it. DrawBeziers and FillBeziers do this
        /// with a using block.
        /// </summary>
        private Path GetBezierPath(PointF[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            // An empty array is checked on its own so that it gets its own message.
            if (points.Length == 0)
            {
                throw new ArgumentException("Points array is empty.");
            }
            // Bezier input is one start point followed by groups of three: two control points and
            // an end point. For example, 4 points give one curve. 7 points give two curves: p0 to
            // p3 via p1 and p2, then p3 to p6 via p4 and p5. A single point passes this check and
            // yields a path with only a move.
            if ((points.Length - 1) % 3 != 0)
            {
                throw new ArgumentException("The number of points should be a multiple of 3 plus 1.");
            }

            Path path = new Path();
            path.MoveTo(points[0]);
            for (int i = 1; i < points.Length; i += 3)
            {
                // The count check keeps i + 2 in range. With 7 points the loop runs for i = 1 and
                // i = 4, and the highest index read is 6.
                path.CurveTo(points[i], points[i + 1], points[i + 2]);
            }
            GC.KeepAlive(this);

            return path;
        }

        #endregion

        #region IDisposable realization

        private void _Dispose()
        {
            _Destroy();
            GC.KeepAlive(this);
        }

        private unsafe void _Destroy()
        {
            // The pointer is read once into a local. The native block is torn down with
            // DestroyGraphics before its memory is released with Delete. Swapping the two calls
            // would run teardown on memory that has already been freed.
            NativeLayouts.NativeGraphicsHandle* graphics = _pGraphics;
            if (graphics != null)
            {
                NativeMethods.DestroyGraphics(graphics);
                NativeMethods.Delete(graphics, 16ul);
            }
            // Clearing the field makes later calls through GetIfwGraphics or CheckIfDisposed throw
            // ObjectDisposedException. It also turns a second Dispose, or the finalizer after
            // Dispose, into a no-op rather than a second free of the same block.
            _pGraphics = null;
        }

        /// <summary>
        /// Frees resources associated with this object.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in _Destroy. The finalizer path (disposing false) touches only the
            // native pointer, because other managed objects may already have been finalized by
            // then.
            if (disposing)
            {
                this._Dispose();
            }
            else
            {
                this._Destroy();
            }
        }

        /// <summary>
        /// Frees resources associated with this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true /* = managed code */);
            // Suppressing finalization after an explicit Dispose skips a second pass through
            // _Destroy. That pass would find the pointer null and do nothing anyway.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        ~Graphics()
        {
            Dispose(false);
        }
        #endregion
    }   //  End of class Graphics
}   //  End of namespace Dalrivex.GraphicsMill.AdvancedDrawing
