namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    using System;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Runtime.Serialization;
    using Codecs.ClippingPath;

    [Serializable]
    public sealed partial class Path : ISerializable, IDisposable
    {
        /// <summary>
        /// A null value means the Path is disposed. Every member reaches it through a disposed
        /// check that throws ObjectDisposedException.
        /// </summary>
        unsafe private NativeLayouts.NativePath* _pPath;
        private PathPointCollection _points;

        unsafe private ImagingFramework.Drawing.Graphics* _pIfwGraphics;

        internal unsafe Path(NativeLayouts.NativePath* pPath)
        {
            _pPath = NativeLayouts.NativePath.Create(pPath);
            _points = new PathPointCollection(this);
        }

        internal unsafe Path(TextWhizz.Path* pPath)
        {
            _pPath = NativeLayouts.NativePath.Create(pPath);

            _points = new PathPointCollection(this);
        }

        public static Path Create(Codecs.ClippingPath.Path clippingPath, int width, int height, [MarshalAs(UnmanagedType.U1)] bool allowEvenOddRule)
        {
            return Create(clippingPath, width, height, allowEvenOddRule, -1);
        }

        public static Path Create(Codecs.ClippingPath.Path clippingPath, int width, int height)
        {
            // The three-argument overload turns off the even-odd rule. Both short overloads pass
            // -1 as the last argument.
            return Create(clippingPath, width, height, false, -1);
        }

        /// <summary>
        /// Creates a Path with rectangle.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public static Path Rectangle(RectangleF rectangle)
        {
            Path path = new Path();

            float x = rectangle.Left;
            float y = rectangle.Top;
            float width = rectangle.Width;
            float height = rectangle.Height;

            path.DrawRectangle(x, y, width, height);

            return path;
        }

        /// <summary>
        /// Creates a Path with rectangle.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Path Rectangle(float x, float y, float width, float height)
        {
            Path path = new Path();

            path.DrawRectangle(x, y, width, height);

            return path;
        }

        /// <summary>
        /// Creates a Path with a closed ellipse.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public static Path Ellipse(RectangleF rectangle)
        {
            Path path = new Path();

            float x = rectangle.Left;
            float y = rectangle.Top;
            float width = rectangle.Width;
            float height = rectangle.Height;

            path.DrawEllipse(x, y, width, height);

            return path;
        }

        /// <summary>
        /// Creates a Path with a closed ellipse.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Path Ellipse(float x, float y, float width, float height)
        {
            Path path = new Path();

            path.DrawEllipse(x, y, width, height);

            return path;
        }

        /// <summary>
        /// Sets the current point to the given point, then starts a new figure.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void MoveTo(float x, float y)
        {
            PointF pt = new PointF(x, y);

            MoveTo(pt);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the current point to the given point, then starts a new figure.
        /// </summary>
        /// <param name="point"></param>
        unsafe public void MoveTo(PointF point)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            agg.path_storage* pPath = GetPathStorage();
            pPath->MoveToD((double)point.X, (double)point.Y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a line from the current point to the specified point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public void LineTo(float x, float y)
        {
            PointF pt = new PointF(x, y);

            LineTo(pt);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a line from the current point to the specified point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        unsafe public void LineTo(PointF point)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            // LineTo and every CurveTo need an existing segment. On an empty path they throw
            // UnexpectedException, so MoveTo must come first. MoveTo itself has no such check.
            CheckForNonEmpty();

            agg.path_storage* pPath = GetPathStorage();
            pPath->LineToD((double)point.X, (double)point.Y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a cubic bézier curve from the current point to the specified point.
        /// </summary>
        /// <param name="ctrlX1">
        /// Control point of the first endpoint of the curve.
        /// </param>
        /// <param name="ctrlY1">
        /// Control point of the first endpoint of the curve.
        /// </param>
        /// <param name="ctrlX2">
        /// Control point of the second endpoint of the curve.
        /// </param>
        /// <param name="ctrlY2">
        /// Control point of the second endpoint of the curve.
        /// </param>
        /// <param name="x">
        /// Endpoint of the curve.
        /// </param>
        /// <param name="y">
        /// Endpoint of the curve.
        /// </param>
        unsafe public void CurveTo(float ctrlX1, float ctrlY1, float ctrlX2, float ctrlY2, float x, float y)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            CheckForNonEmpty();

            GetPathStorage()->CubicCurveFromIfwToIfw2(ctrlX1, ctrlY1, ctrlX2, ctrlY2, x, y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a cubic bézier curve from the current point to the specified point.
        /// </summary>
        /// <param name="ctrlPoint1">
        /// Control point of the first endpoint of the curve.
        /// </param>
        /// <param name="ctrlPoint2">
        /// Control point of the second endpoint of the curve.
        /// </param>
        /// <param name="point">
        /// Endpoint of the curve.
        /// </param>
        unsafe public void CurveTo(PointF ctrlPoint1, PointF ctrlPoint2, PointF point)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            CurveTo(ctrlPoint1.X, ctrlPoint1.Y, ctrlPoint2.X, ctrlPoint2.Y, point.X, point.Y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a quadratic bézier curve from the current point to the specified point.
        /// </summary>
        /// <param name="ctrlX">
        /// Control point of the curve.
        /// </param>
        /// <param name="ctrlY">
        /// Control point of the curve.
        /// </param>
        /// <param name="x">
        /// Endpoint of the curve.
        /// </param>
        /// <param name="y">
        /// Endpoint of the curve.
        /// </param>
        unsafe public void CurveTo(float ctrlX, float ctrlY, float x, float y)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            CheckForNonEmpty();

            GetPathStorage()->QuadraticCurveFromIfwToIfw2(ctrlX, ctrlY, x, y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a quadratic bézier curve from the current point to the specified point.
        /// </summary>
        /// <param name="ctrlPoint">
        /// Control point of the curve.
        /// </param>
        /// <param name="point">
        /// Endpoint of the curve.
        /// </param>
        unsafe public void CurveTo(PointF ctrlPoint, PointF point)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            CurveTo(ctrlPoint.X, ctrlPoint.Y, point.X, point.Y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closes the current figure.  
        /// <para>
        /// A figure is closed automatically when a new figure is started 
        /// or when the filling and echoing methods are called.
        /// </para>
        /// </summary>
        unsafe public void Close()
        {
            // No explicit check is needed here because GetPathStorage throws
            // ObjectDisposedException on a disposed path.
            GetPathStorage()->CloseFigure(0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        unsafe public void Clear()
        {
            GetPathStorage()->PathClear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a rectangle to the Path.
        /// <para>
        /// This method has the same effect as MoveTo(), three LineTo() calls 
        /// and Close().
        /// </para>
        /// </summary>
        /// <param name="rectangle">Bounds of the rectangle.</param>
        public void DrawRectangle(RectangleF rectangle)
        {
            float x = rectangle.Left;
            float y = rectangle.Top;
            float width = rectangle.Width;
            float height = rectangle.Height;

            DrawRectangle(x, y, width, height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a rectangle to the Path.
        /// <para>
        /// This method has the same effect as MoveTo(), three LineTo() calls 
        /// and Close().
        /// </para>
        /// </summary>
        /// <param name="x">X coordinate of the top-left corner of the rectangle.</param>
        /// <param name="y">Y coordinate of the top-left corner of the rectangle.</param>
        /// <param name="width">Width of the rectangle</param>
        /// <param name="height">Height of the rectangle.</param>
        unsafe public void DrawRectangle(float x, float y, float width, float height)
        {
            // Starts its own figure with MoveTo, so it works on an empty path. Sums are taken in
            // double before storing. For example, x = 16777216f and width = 1f gives 16777217,
            // which a float sum would round back to 16777216. Corners go top-left, top-right,
            // bottom-right, bottom-left; a negative width or height reverses the winding.
            GetPathStorage()->MoveToD((double)x, (double)y);
            GetPathStorage()->LineToD((double)x + (double)width, (double)y);
            GetPathStorage()->LineToD((double)x + (double)width, (double)y + (double)height);
            GetPathStorage()->LineToD((double)x, (double)y + (double)height);
            GetPathStorage()->CloseFigure(0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a closed ellipse to the Path.
        /// </summary>
        /// <param name="rectangle">Bounds of the ellipse.</param>
        public void DrawEllipse(RectangleF rectangle)
        {
            float x = rectangle.Left;
            float y = rectangle.Top;
            float width = rectangle.Width;
            float height = rectangle.Height;

            DrawEllipse(x, y, width, height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a closed ellipse to the Path.
        /// </summary>
        /// <param name="x">X-coordinate of origins's left edge.</param>
        /// <param name="y">Y-coordinate of it's origin's top edge.</param>
        /// <param name="width">Width of the ellipse.</param>
        /// <param name="height">Height of the ellipse.</param>
        unsafe public void DrawEllipse(float x, float y, float width, float height)
        {
            // Four cubic Béziers each approximate a quarter arc. Control points sit radius × kappa
            // away from the axis endpoints. For (0, 0, 100, 50): hrad = 50, vrad = 25, centre (50,
            // 25), dif3 ≈ 27.614, dif4 ≈ 13.807, topY ≈ 11.193, leftX ≈ 22.386, rightCtrlX ≈
            // 77.614, botCtrlY ≈ 38.807.
            float hrad = width * 0.5f;
            float vrad = height * 0.5f;

            // The centre is kept in double so the centre point and the control offsets derive from
            // the same unrounded value.
            double cenYExact = (double)vrad + (double)y;
            float cenY = (float)cenYExact;
            double cenXExact = (double)hrad + (double)x;
            float cenX = (float)cenXExact;
            double dif3 = hrad * 0.5522847771644592;  // 4 * (Math.Sqrt(2) - 1) / 3
            double dif4 = vrad * 0.5522847771644592;  // 4 * (Math.Sqrt(2) - 1) / 3

            float topY = (float)(cenYExact - dif4);
            float botY = (float)((double)y + (double)height);
            float leftX = (float)(cenXExact - dif3);
            float rightX = (float)((double)x + (double)width);
            float rightCtrlX = (float)(dif3 + cenXExact);
            float botCtrlY = (float)(dif4 + cenYExact);

            // Starts at the left middle and runs through the top, right and bottom midpoints back
            // to the start. The MoveTo lets the CurveTo non-empty checks pass even on an empty
            // path.
            MoveTo(x, cenY);
            CurveTo(x, topY, leftX, y, cenX, y);
            CurveTo(rightCtrlX, y, rightX, topY, rightX, cenY);
            CurveTo(rightX, botCtrlY, rightCtrlX, botY, cenX, botY);
            CurveTo(leftX, botY, x, botCtrlY, x, cenY);

            GetPathStorage()->CloseFigure(0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends path to this Path.
        /// </summary>
        /// <param name="path">Path to append.</param>
        unsafe public void DrawPath(Path path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Appending a path to itself does nothing.
            if (path != this)    // Check for mirroring
            {
                this.GetPathStorage()->AddPath(path.GetPathStorage(), 0);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Offsets contour using the delta.
        /// </summary>
        /// <param name="delta">The delta values.</param>
        unsafe public void OffsetContour(float delta)
        {
            GetIfwPath()->GetPath()->offsetContour(delta, 2.0, 0.25);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Expands path or shrinks it using the specified delta value and some additional parameters.
        /// </summary>
        /// <param name="delta">The delta values.</param>
        /// <param name="lineJoin">LineJoin object.</param>
        /// <param name="miterLimit"></param>
        /// <param name="arcTolerance"></param>
        /// <param name="fillingRule"></param>
        unsafe public void Inflate(float delta, LineJoin lineJoin, float miterLimit, float arcTolerance, FillingRule fillingRule)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }
            // This runs before the enum mapping, so it has already been called when an invalid
            // fillingRule or lineJoin throws.
            TextWhizz.globalFunctions.setMinAreaThreshold(delta, miterLimit, arcTolerance);
            TextWhizz.Path* pPath = GetIfwPath()->GetPath();
            TextWhizz.PathFillRule pfr;
            // Only NonZero and EvenOdd map to a native rule. Any other value throws before the
            // path is changed.
            switch (fillingRule)
            {
                case FillingRule.NonZero:
                    pfr = TextWhizz.PathFillRule.NON_ZERO_IFW;
                    break;
                case FillingRule.EvenOdd:
                    pfr = TextWhizz.PathFillRule.EVEN_ODD_IFW;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("fillingRule");
            }

            TextWhizz.PathJoinType joinType;
            switch (lineJoin)
            {
                case LineJoin.Miter:
                    joinType = TextWhizz.PathJoinType.PATH_JOIN_MITER;
                    break;
                case LineJoin.Round:
                    joinType = TextWhizz.PathJoinType.PATH_JOIN_ROUND;
                    break;
                case LineJoin.Bevel:
                    joinType = TextWhizz.PathJoinType.PATH_JOIN_BEVEL;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("lineJoin");
            }

            pPath->inflate(delta, joinType, miterLimit, arcTolerance, pfr);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Expands path or shrinks it using the specified delta value and some additional parameters.
        /// </summary>
        /// <param name="delta">The delta values.</param>
        /// <param name="lineJoin">LineJoin object.</param>
        public void Inflate(float delta, LineJoin lineJoin)
        {
            // Defaults are miterLimit 2, arcTolerance 0.1 and NonZero. The one-argument overload
            // below also uses a round join.
            Inflate(delta, lineJoin, 2, 0.1f, FillingRule.NonZero);
        }

        /// <summary>
        /// Expands path or shrinks it using the specified delta value and some additional parameters.
        /// </summary>
        /// <param name="delta">The delta values.</param>
        public void Inflate(float delta)
        {
            Inflate(delta, LineJoin.Round, 2, 0.1f, FillingRule.NonZero);
        }

        /// <summary>
        /// Expands path to process with single fill operation pen configured object.
        /// </summary>
        /// <param name="pen"></param>
        public void Widen(Pen pen)
        {
            Widen(pen, 0.1f);
        }

        public Path GetOuterContours()
        {
            return GetOuterContours(FillingRule.NonZero);
        }

        unsafe public float GetArea(FillingRule fillingRule)
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }
            float dResult = 0;
            TextWhizz.PathFillRule pfr;
            switch (fillingRule)
            {
                case FillingRule.NonZero:
                    pfr = TextWhizz.PathFillRule.NON_ZERO_IFW;
                    break;
                case FillingRule.EvenOdd:
                    pfr = TextWhizz.PathFillRule.EVEN_ODD_IFW;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("fillingRule");
            }

            // The native area is narrowed to float.
            dResult = (float)GetIfwPath()->GetPath()->getArea(pfr);
            GC.KeepAlive(this);
            return dResult;
        }

        public float GetArea()
        {
            return  GetArea(FillingRule.NonZero);
        }

        public void FitCurves(float tolerance)
        {
            FitCurves(tolerance, 60.0f);
        }

        unsafe public void Invert()
        {
            GetPathStorage()->Invert(0);
            GC.KeepAlive(this);
        }

        public PathPointCollection Points
        {
            get
            {
                return _points;
            }
        }

        /// <summary>
        /// Per-point hashes are combined in order, so the same points in another order usually hash
        /// differently. An empty path hashes to 0.
        /// </summary>
        public override Int32 GetHashCode()
        {
            Int32 hashCode = 0;
            foreach (PathPoint pathNode in _points)
            {
                hashCode = Hash.CombineHash(
                    hashCode, pathNode.GetHashCode());
            }
            GC.KeepAlive(this);
            return hashCode;
        }

        unsafe public bool IsRectangle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Returns false instead of throwing when the path is disposed or holds no native
                // path.
                bool res = _pPath != null && _pPath->HasPath() && _pPath->GetPath()->isRectangle(0.01);
                GC.KeepAlive(this);

                return res;
            }
        }

        internal unsafe NativeLayouts.NativePath* GetIfwPath()
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }
            return _pPath;
        }

        unsafe internal agg.path_storage* GetPathStorage()
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }

            // The pointer belongs to the native path. It stays valid only while this Path is alive
            // and not disposed, which is why callers follow their use with GC.KeepAlive(this).
            agg.path_storage* res = _pPath->GetPath()->GetPathStorage();

            GC.KeepAlive(this);

            return res;
        }

        unsafe private void CheckIfDisposed()
        {
            if (_pPath == null)
            {
                throw new ObjectDisposedException("Path");
            }
        }

        unsafe private void CheckForNonEmpty()
        {
            // Zero segments means no MoveTo has been issued since creation or Clear.
            if (GetPathStorage()->TotalSegments == 0)
            {
                throw new UnexpectedException(
                    "Path must be started with MoveTo().");
            }
            GC.KeepAlive(this);
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer frees only native memory and touches no other managed object.
        /// </summary>
        ~Path()
        {
            Dispose(false);
        }

        private void DisposeNative()
        {
            ReleaseNative();
            GC.KeepAlive(this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)]bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                DisposeNative();
            }
            else
            {
                ReleaseNative();
            }
        }

        /// <summary>
        /// Releases all resources used by this Path object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer once the native path has been released explicitly.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion
    }
}
