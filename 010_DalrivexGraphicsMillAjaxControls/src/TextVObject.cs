/*
 * Defines a text vector object that measures its text to size its own rectangle and renders it
 * into an imaging pipeline or straight onto a PDF page, plus the JSON state class for callout
 * objects. The text and style properties share the ValidRect flag: any setter given a new value
 * clears it. Reading Rectangle, Bounds or GetPath then remeasures at screen dpi, while the drawing
 * paths remeasure at their target dpi. GetDrawElement chains a background generator, a GDI+ fill
 * and border pass, the text layer, optional color conversion and an optional clip mask into one
 * combiner placed on the target. DrawOn writes fill, border and text as PDF drawing calls and
 * returns false when it declines or fails.
 */
using System;
using System.Drawing.Drawing2D;
using System.Web.Script.Serialization;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using Color = System.Drawing.Color;
    using FontStyle = System.Drawing.FontStyle;
    using Pen = System.Drawing.Pen;
    using SolidBrush = System.Drawing.SolidBrush;
    using Point = System.Drawing.Point;
    using Rectangle = System.Drawing.Rectangle;
    using RectangleF = System.Drawing.RectangleF;
    using SizeF = System.Drawing.SizeF;
    using PointF = Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math.PointF;
    using GraphicsPath = System.Drawing.Drawing2D.GraphicsPath;
    using Matrix = System.Drawing.Drawing2D.Matrix;
    using CombineMode = Dalrivex.GraphicsMill.Transforms.CombineMode;
    using InterpolationMode = Dalrivex.GraphicsMill.Transforms.InterpolationMode;

    /// <summary>
    /// Text object whose rectangle size comes from measuring the text, not from user resizing.
    /// Alignment decides which horizontal edge stays put when the measured width changes.
    /// </summary>
    public class TextVObject : ClipVObject
    {
        /// <summary>
        /// Backing fields for the style properties below; each setter compares against these to
        /// decide whether the cached size is still valid.
        /// </summary>
        private string _text;
        private bool _bold;
        private bool _italic;
        private bool _underline;
        private Color _textColor;
        private float _fontSize;
        private string _fontName;

        /// <summary>
        /// True while the base rectangle size matches the current text and style. It is set only by
        /// UpdateSize and cleared by a style setter given a different value.
        /// </summary>
        protected bool ValidRect { get; set; }
        /// <summary>
        /// Falls back to defaults: null text becomes empty, a null location becomes the origin, a
        /// size of zero or less becomes 20, and a null or empty font name becomes "Arial".
        /// </summary>
        public TextVObject(string text, PointF location, string fontName, float fontSize): base()
        {
            this.Text = text != null ? text : String.Empty;
            if (location == null)
            {
                location = new PointF();
            }
            // Two points one unit apart are a placeholder; UpdateSize(SizeF) overwrites them with
            // (0,0) and (width,height) after the first measurement.
            ControlPoints = new PointF[] {
                 new PointF(location.X, location.Y)
                ,new  PointF(location.X + 1, location.Y + 1)
            };
            // Text starts opaque black.
            TextColor = Color.FromArgb(255, 0, 0, 0);
            FontSize = fontSize > 0 ? fontSize : 20;
            FontName = String.IsNullOrEmpty(fontName) ? "Arial" : fontName;

            this.Bold = false;
            this.Italic = false;
            this.Underline = false;
            Alignment = TextAlignment.Left;
            // Fill alpha 0 and border width 0 mean GetDrawElement and DrawOn draw neither a
            // background nor a border until these are changed.
            FillColor = Color.FromArgb(0, 0, 0, 0);
            BorderWidth = 0;

            // Both resize modes are turned off because the size always comes from the measured
            // text.
            Permissions.AllowArbitraryResize = false;
            Permissions.AllowProportionalResize = false;
        }

        /// <summary>
        /// The empty text, null location, null font and -1 size all fall through to the defaults in
        /// the main constructor.
        /// </summary>
        public TextVObject() : this("", null, null, -1 ) { }

        /// <summary>
        /// Leaves the bitmap untouched when GetDrawElement returns null, which happens for empty
        /// text or non-positive bounds. Color management is requested only when the object sits on
        /// a Canvas.
        /// </summary>
        public override void Draw(Bitmap bitmap)
        {
            ColorManagement cm = null;
            if (Canvas != null)
                cm = Canvas.GetColorManagement(false);
            using (Bitmap bmp = new Bitmap())
            {
                using (var elem = GetDrawElement(bitmap, cm))
                {
                    if (elem != null)
                    {
                        // The first run reads bitmap, combines the text element over it and writes
                        // the result into the temporary bmp; the second run copies bmp back into
                        // bitmap.
                        Pipeline.Run(bitmap + elem + bmp);
                        Pipeline.Run(bmp + bitmap);
                    }

                }
            }
        }

        /// <summary>
        /// Measuring and drawing both use this data, so the measured size and the drawn glyphs come
        /// from the same font, size and style.
        /// </summary>
        protected virtual TextRenderData GetRenderOptions(float dpi)
        {
            return new TextRenderData(Text, FontName, FontSize, this.GetFontStyle(), this.TextColor, dpi);
        }

        /// <summary>
        /// The getter snapshots the current state into TextVObjectData as JSON; the setter parses
        /// such JSON and applies it to this object.
        /// </summary>
        public override String Data
        {
            get
            {
                TextVObjectData o = new TextVObjectData(this);
                JavaScriptSerializer jsonObj = new JavaScriptSerializer();
                return jsonObj.Serialize(o);
            }
            set
            {
                JavaScriptSerializer jsonObj = new JavaScriptSerializer();
                TextVObjectData o = jsonObj.Deserialize<TextVObjectData>(value);

                o.ApplyState(this);
            }
        }

        public override VObjectData GetVObjectData()
        {
            return new TextVObjectData(this);
        }

        /// <summary>
        /// Used by UpdateSize(SizeF): Left keeps the left edge fixed, Right keeps the right edge
        /// fixed, and any other value keeps the horizontal center.
        /// </summary>
        public TextAlignment Alignment { get; set; }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // The flag stays true only if it was already true and the value is unchanged.
                // Assigning the same text keeps the cached size; new text forces a remeasure on
                // the next Rectangle read.
                ValidRect = this.ValidRect && _text == value;
                _text = value;
            }
        }
        public bool Bold
        {
            get
            {
                return _bold;
            }
            set
            {
                ValidRect = this.ValidRect && _bold == value;
                _bold = value;
            }
        }
        public bool Italic
        {
            get
            {
                return _italic;
            }
            set
            {
                ValidRect = this.ValidRect && _italic == value;
                _italic = value;
            }
        }
        public bool Underline
        {
            get
            {
                return _underline;
            }
            set
            {
                ValidRect = this.ValidRect && _underline == value;
                _underline = value;
            }
        }
        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                // Color does not enter MeasureText, but a color change still clears the flag, so
                // the next Rectangle read remeasures.
                ValidRect = this.ValidRect && _textColor == value;
                _textColor = value;
            }
        }
        public float FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                ValidRect = this.ValidRect && _fontSize == value;
                _fontSize = value;
            }
        }
        public string FontName
        {
            get
            {
                return _fontName;
            }
            set
            {
                ValidRect = this.ValidRect && _fontName == value;
                _fontName = value;
            }
        }
        /// <summary>
        /// Reading remeasures lazily at screen dpi when the flag is clear. The setter leaves the
        /// flag as it is, so a later read with a clear flag replaces the stored size with the
        /// measured one.
        /// </summary>
        public override RotatedRectangleF Rectangle
        {
            get
            {
                if (!ValidRect)
                    UpdateSize();
                return base.Rectangle;
            }
            set
            {
                base.Rectangle = value;
            }
        }

        /// <summary>
        /// Empty text cannot be measured, so the rectangle becomes a square of minDimension on each
        /// side and is marked valid.
        /// </summary>
        void UpdateSize()
        {
            if (ValidRect)
                return;
            if (String.IsNullOrEmpty(Text))
            {
                RotatedRectangleF r = base.Rectangle;
                r.Width = minDimension;
                r.Height = minDimension;
                ValidRect = true;
                base.Rectangle = r;
                return;
            }
            // Without a Canvas, 72 dpi is used, at which one pixel equals one point.
            float dpi = Canvas == null ? 72f : Canvas.ScreenXDpi;
            UpdateSize(dpi);
        }

        protected virtual void UpdateSize(float dpi)
        {
            // This overload always measures, even when ValidRect is true, so GetDrawElement,
            // GetBitmap and GetBitmapGenerator work from a size taken at their own dpi.
            // The text is measured with the font, size and style it is drawn with.
            var data = GetRenderOptions(dpi);
            // MeasureText reports pixels at the given dpi.
            var size = (new TextRenderer()).MeasureText(data.Text, data.FontName, data.FontSize, data.FontStyle, dpi);
            // Rectangle coordinates are in points (the drawing code scales them by dpi / 72 to
            // reach pixels), so the pixel size is converted at the same dpi.
            size = new SizeF(Common.ConvertPixelsToPoints(dpi, size.Width), Common.ConvertPixelsToPoints(dpi, size.Height));
            UpdateSize(size);
        }

        /// <summary>
        /// Resizes the rotated rectangle while keeping its top edge, and by default its aligned
        /// side, fixed in the rotated frame. Example at angle 0: center (50,20), size 100x40 gives
        /// left 0, top 0, right 100. A new size of 60x30 gives an offset of (-30,-15). Left
        /// alignment sets CenterX to 0+30=30, Right alignment to 100-30=70, and CenterY becomes
        /// 0+15=15.
        /// </summary>
        protected void UpdateSize(SizeF newSize, bool isSkipAligmentHandle = false)
        {
            RotatedRectangleF oldRect = base.Rectangle;

            //Find distance from center to corner
            PointF oldLBOffset = new PointF(oldRect.Width / 2, oldRect.Height / 2);
            // The half-size offset is rotated by the rectangle angle so the edges are found in the
            // rotated frame.
            oldLBOffset.Rotate(oldRect.Angle);

            float oldLeft = oldRect.CenterX - oldLBOffset.X;
            float oldTop = oldRect.CenterY - oldLBOffset.Y;
            float oldRight = oldRect.CenterX + oldLBOffset.X;

            //find center for new rect
            float newWidth = newSize.Width;
            float newHeight = newSize.Height;

            PointF newPosOffset = new PointF(-newWidth / 2, -newHeight / 2);
            newPosOffset.Rotate(oldRect.Angle);

            // When skipped, CenterX is kept, so a width change grows or shrinks both sides
            // equally; the top edge is still kept.
            if (!isSkipAligmentHandle)
            {
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        oldRect.CenterX = oldLeft - newPosOffset.X;
                        break;
                    case TextAlignment.Right:
                        oldRect.CenterX = oldRight + newPosOffset.X;
                        break;
                }
            }

            oldRect.CenterY = oldTop - newPosOffset.Y;

            oldRect.Width = newWidth;
            oldRect.Height = newHeight;

            // Assumes ControlPoints holds at least two points, as the constructor sets up.
            ControlPoints[0].X = ControlPoints[0].Y = 0;
            ControlPoints[1].X = newWidth;
            ControlPoints[1].Y = newHeight;

            base.Rectangle = oldRect;
            ValidRect = true;
        }
        /// <summary>
        /// Combines the three flags into one GDI+ style; with all three false the style is Regular.
        /// </summary>
        private FontStyle GetFontStyle()
        {
            FontStyle style = FontStyle.Regular;
            if (Bold)
                style |= FontStyle.Bold;
            if (Italic)
                style |= FontStyle.Italic;
            if (Underline)
                style |= FontStyle.Underline;
            return style;
        }

        /// <summary>
        /// Returns null for empty text or a non-positive Bounds size; otherwise returns a combiner
        /// positioned at the object's pixel bounds on a target of the given dpi.
        /// </summary>
        public PipelineElement GetDrawElement(IImageParams target, ColorManagement colorManagement)
        {
            if (String.IsNullOrEmpty(Text))
                return null;
            float dpi = target.DpiX;
            // Remeasures at the target dpi so Bounds, the surface rectangle and the text bitmap
            // all agree at that resolution.
            UpdateSize(dpi);

            RectangleF newRect = Bounds;
            if (newRect.Width <= 0 || newRect.Height <= 0)
                return null;
            // Stages run in the order added: background generator, fill and border drawer, text
            // layer, optional color conversion, optional clip mask.
            Pipeline bitmapProducer = new Pipeline();
            Rectangle bitmapRect = GetDrawingSurfaceBounds(dpi, newRect);

            ImageGenerator rootBitmap = GetBitmapProducer(dpi);
            bitmapProducer.Add(rootBitmap);


            // The border path is created in BeginDraw, used in Draw and disposed in EndDraw, so it
            // exists only for the duration of one drawer pass.
            GraphicsPath borderPath = null;
            Action prepareBorderPath = () =>
            {
                borderPath = GetBorderPath();

                using (Matrix borderPathMatrix = new Matrix())
                {
                    // Converts the point-based path to pixels and shifts it so the surface's
                    // top-left is the origin. At 144 dpi the scale is 2, so a point at (10,10)
                    // with bitmapRect at (15,15) maps to (5,5).
                    float scale = dpi / 72f;
                    borderPathMatrix.Scale(scale, scale, MatrixOrder.Append);
                    borderPathMatrix.Translate(-bitmapRect.X, -bitmapRect.Y, MatrixOrder.Append);
                    borderPath.Transform(borderPathMatrix);
                }
            };
            GdiPlusGraphicsDrawer drawer = new GdiPlusGraphicsDrawer();
            bitmapProducer.Add(drawer);

            drawer.BeginDraw += (sender, e) => prepareBorderPath();
            drawer.Draw += (sender, e) =>
            {
                e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                using (Pen pen = new Pen(BorderColor, Common.ConvertPointsToPixelsFloat(dpi, BorderWidth)))
                {
                    using (SolidBrush brush = new SolidBrush(FillColor))
                    {
                        // Filling happens only for a visible fill color and stroking only for a
                        // positive pen width, so the default transparent, zero-width settings draw
                        // nothing here.
                        if (brush.Color.A > 0)
                        {
                            e.Graphics.FillPath(brush, borderPath);
                        }
                        if (pen.Width > 0)
                        {
                            e.Graphics.DrawPath(pen, borderPath);
                        }
                    }
                }
            };
            drawer.EndDraw += (sender, e) => { if (borderPath != null) { borderPath.Dispose(); borderPath = null; } };

            // Added after the drawer, so the text lands on top of the fill and border.
            Combiner textCombiner = GetTextCombiner(dpi);
            bitmapProducer.Add(textCombiner);

            var colorConversionTransform = GetColorConversionTransform(rootBitmap, target, colorManagement);
            if (colorConversionTransform != null)
                bitmapProducer.Add(colorConversionTransform);

            // The clip path is produced on demand by the mask and transformed in the same
            // points-to-surface-pixels way as the border path.
            if (Clip != null)
            {
                Func<GraphicsPath> producer = () =>
                {
                    GraphicsPath path = Clip.GetPath();
                    using (Matrix m = new Matrix())
                    {
                        float scale = dpi / 72f;
                        m.Scale(scale, scale, MatrixOrder.Append);
                        m.Translate(-bitmapRect.X, -bitmapRect.Y, MatrixOrder.Append);
                        path.Transform(m);
                    }

                    return path;
                };

                var maskTransform = PipelineHelper.MaskTransform(rootBitmap.Width, rootBitmap.Height, target.PixelFormat.ColorSpace, producer);
                bitmapProducer.Add(maskTransform);
            }

            // The whole stack is composited source-over onto the target at the surface's pixel
            // offset.
            var elem = new Combiner(CombineMode.SourceOver, bitmapProducer, true) { X = bitmapRect.X, Y = bitmapRect.Y };

            return elem;

        }

        public override PipelineElement GetDrawElement(ImageGenerator bitmapGenerator, ColorManagement colorManagement)
        {
            // Forwards the generator as image parameters, so its dpi and pixel format drive the
            // drawing.
            IImageParams imageParams = bitmapGenerator;
            return this.GetDrawElement(imageParams, colorManagement);
        }

        /// <summary>
        /// Returns false for fonts over 300 pixels at this dpi, for underlined text, for rotated
        /// clips that cross the text, and on any exception. Returns true once drawn, or when
        /// nothing is visible. A 20 pt font gives 83.3 px at 300 dpi but 333 px at 1200 dpi, which
        /// is refused.
        /// </summary>
        internal bool DrawOn(PdfPage page, float dpi)
        {
            float fontScale = FontSize * dpi / 72f;
            if (fontScale > 300)
                return false;        //Hack to avoid PDF to contain enormously big text
            if (Underline)
                return false;

            try
            {
                using (Dalrivex.GraphicsMill.AdvancedDrawing.Font f = new Dalrivex.GraphicsMill.AdvancedDrawing.Font(FontName, fontScale) { Bold = Bold, Italic = Italic, Underline = Underline })
                {
                    // The rotation is passed mirrored; an object angle of 30 becomes 330.
                    float angle = 360 - (float)Angle;
                    Rectangle surfBounds = GetDrawingSurfaceBounds(dpi, new RectangleF(Location.X, Location.Y, Width, Height));
                    Point renderingSource = new Point(surfBounds.X, surfBounds.Y);
                    Rectangle surfRect = GetDrawingSurfaceBounds(dpi, new RectangleF(this.Location.X, this.Location.Y, this.Width, this.Height));

                    string text = this.Text;


                    // Four clip cases. Text fully inside the clip is drawn unchanged. Text
                    // crossing an axis-aligned clip is cropped to the overlap. Text crossing a
                    // rotated clip is refused. Text with no corner inside the clip and no crossing
                    // edge is emptied and not drawn.
                    if (this.Clip != null)
                    {
                        using (System.Drawing.Drawing2D.GraphicsPath rectPath = this.Rectangle.GetPath())
                        {
                            using (System.Drawing.Drawing2D.GraphicsPath clipPath = this.Clip.GetPath())
                            {
                                Func<bool> allPointsContains = () =>
                                {
                                    // Checks only the corner points of the text rectangle against
                                    // the clip area.
                                    foreach (System.Drawing.PointF pt in rectPath.PathPoints)
                                        if (!clipPath.IsVisible(pt))
                                            return false;
                                    return true;
                                };
                                Func<bool> intersectsClip = () =>
                                {
                                    // Walks each edge of the text rectangle, wrapping the last
                                    // point back to the first to close it.
                                    for (int j = 0; j < rectPath.PathPoints.Length; j++)
                                    {
                                        System.Drawing.PointF startPoint = rectPath.PathPoints[j];
                                        System.Drawing.PointF endPoint = j < rectPath.PathPoints.Length - 1
                                            ? rectPath.PathPoints[j + 1]
                                            : rectPath.PathPoints[0];
                                        bool isIntersect = this.CheckLineAndPathIntersection(startPoint, endPoint, clipPath);
                                        if (isIntersect)
                                            return true;
                                    }

                                    return false;
                                };
                                if (!allPointsContains())
                                {
                                    if (intersectsClip())
                                    {
                                        if (this.Rectangle.Angle == 0 && this.Clip.Angle == 0)
                                        {

                                            var clipRect = GetDrawingSurfaceBounds(dpi, new RectangleF(this.Clip.Location.X, this.Clip.Location.Y, this.Clip.Width, this.Clip.Height));
                                            //crop the text


                                            var intersection = System.Drawing.Rectangle.Intersect(clipRect, surfRect);
                                            // Builds the visible text one character at a time
                                            // while its measured box, anchored at renderingSource,
                                            // fits inside the overlap. Leading characters that do
                                            // not fit move the start to the next character's
                                            // position; the first overflow after some text was
                                            // kept ends the loop.
                                            var pos = f.GetCharacterPositions(text, renderingSource.X);
                                            text = "";
                                            for (int i = 0; i < this.Text.Length; i++)
                                            {
                                                string testStr = text + this.Text[i];
                                                var sz = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics.MeasureString(testStr, f);
                                                Rectangle testRec = new Rectangle(renderingSource, sz);
                                                if (intersection.Contains(testRec))
                                                {
                                                    text = testStr;
                                                }
                                                else
                                                {
                                                    if (text.Length == 0 && i < this.Text.Length - 1)
                                                    {
                                                        renderingSource.X = (int)pos[i + 1];
                                                    }
                                                    else
                                                        break;
                                                }
                                            }

                                            // The fill and border are then drawn over the overlap
                                            // instead of the full text rectangle.
                                            surfRect = intersection;
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                    {
                                        // No edge crosses the clip and not every corner is inside
                                        // it, so nothing is drawn, yet the method still returns
                                        // true.
                                        text = "";
                                        surfRect = new Rectangle();
                                    }
                                }
                            }
                        }
                    }

                    // An emptied text or empty surface skips all drawing.
                    if (!String.IsNullOrEmpty(text) && !surfRect.IsEmpty)
                    {
                        if (this.FillColor.A > 0)
                            page.FillRectangle(this.FillColor, surfRect, angle);
                        if (this.BorderWidth > 0)
                        {
                            using (Dalrivex.GraphicsMill.AdvancedDrawing.Pen borderPen = new Dalrivex.GraphicsMill.AdvancedDrawing.Pen(this.BorderColor, Common.ConvertPointsToPixelsFloat(dpi, this.BorderWidth)))
                                page.DrawRectangle(borderPen, surfRect, angle);
                        }
                        page.DrawString(text, f, this.TextColor, renderingSource.X, renderingSource.Y, angle);
                    }
                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// For each edge of the path, wrapping the last point to the first, intersects the two
        /// lines through the segments. It returns true when that point lies inside the path. The
        /// point may fall beyond the ends of either segment.
        /// </summary>
        bool CheckLineAndPathIntersection(System.Drawing.PointF s1, System.Drawing.PointF e1, System.Drawing.Drawing2D.GraphicsPath path)
        {
            for (int i = 0; i < path.PathPoints.Length; i++)
            {
                System.Drawing.PointF s2 = path.PathPoints[i];
                System.Drawing.PointF e2 = i < path.PathPoints.Length - 1
                ? path.PathPoints[i + 1]
                : path.PathPoints[0];
                try
                {
                    // Parallel edges make GetLinesIntersection throw; the catch skips that edge
                    // and moves on.
                    var intersectionPt = GetLinesIntersection(s1, e1, s2, e2);
                    if (path.IsVisible(intersectionPt))
                        return true;
                }
                catch
                { } //ignore exceptions here since there could be parallel lines


            }
            return false;
        }

        /// <summary>
        /// Writes each line as A x + B y = C and solves by Cramer's rule. For (0,0)-(2,2) and
        /// (0,2)-(2,0): A1=2, B1=-2, C1=0, A2=-2, B2=-2, C2=-4, det=-8, so x=(0-8)/-8=1 and
        /// y=(-8-0)/-8=1.
        /// </summary>
        System.Drawing.PointF GetLinesIntersection(System.Drawing.PointF s1, System.Drawing.PointF e1, System.Drawing.PointF s2, System.Drawing.PointF e2)
        {
            var A1 = e1.Y - s1.Y;
            var B1 = s1.X - e1.X;
            var C1 = A1 * s1.X + B1 * s1.Y;

            var A2 = e2.Y - s2.Y;
            var B2 = s2.X - e2.X;
            var C2 = A2 * s2.X + B2 * s2.Y;

            var det = A1 * B2 - A2 * B1;
            // A zero determinant means the lines are parallel or the same line, so no single
            // intersection exists.
            if (det == 0)
            {
                throw new System.Exception("lines are parallel");
            }
            else
            {
                float x = (B2 * C1 - B1 * C2) / det;
                float y = (A1 * C2 - A2 * C1) / det;
                return new System.Drawing.PointF(x, y);
            }
        }

        protected override Bitmap GetBitmap(float dpi, Dalrivex.GraphicsMill.Color backgroundColor)
        {
            // Remeasures at the output dpi before the base class renders at that resolution.
            UpdateSize(dpi);
            return base.GetBitmap(dpi, backgroundColor);
        }

        protected override ImageGenerator GetBitmapGenerator(float dpi, Dalrivex.GraphicsMill.Color color)
        {
            // Same remeasure as GetBitmap, so generator output is sized for the requested dpi.
            UpdateSize(dpi);
            return base.GetBitmapGenerator(dpi, color);
        }

        public override System.Drawing.RectangleF Bounds
        {
            get
            {
                // A pen of twice the border width widens the bounds by about one border width on
                // each side; width 100 with border 4 gives about 108.
                using (GraphicsPath path = this.GetPath())
                {
                    using (Pen pen = new Pen(System.Drawing.Color.Black, this.BorderWidth * 2))
                        return path.GetBounds(null, pen);
                }
            }
        }

        public override System.Drawing.Drawing2D.GraphicsPath GetPath()
        {
            // Remeasures at screen dpi if the flag is clear, so the base path reflects the current
            // text.
            UpdateSize();
            return base.GetPath();
        }

        /// <summary>
        /// Grows the rectangle by BorderWidth in each dimension, half on each side, then builds it
        /// around the origin, rotates it and moves it to the center.
        /// </summary>
        GraphicsPath GetBorderPath()
        {
            RotatedRectangleF rect = this.Rectangle;
            rect = new RotatedRectangleF(rect.CenterX, rect.CenterY, rect.Width + this.BorderWidth, rect.Height + this.BorderWidth, rect.Angle);
            GraphicsPath borderPath = new GraphicsPath();
            borderPath.AddRectangle(new RectangleF(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height));
            using (Matrix m = new Matrix())
            {
                m.Rotate(rect.Angle, MatrixOrder.Append);
                m.Translate(rect.CenterX, rect.CenterY, MatrixOrder.Append);
                borderPath.Transform(m);
            }
            return borderPath;
        }

        /// <summary>
        /// Draws the text unrotated into a transparent 32-bit bitmap sized from the unrotated
        /// bounds at dpi. It rotates that bitmap with nearest-neighbor sampling when the angle is
        /// nonzero, then places it at the rotated bounds' top-left, relative to the outer surface.
        /// </summary>
        protected virtual Combiner GetTextCombiner(float dpi)
        {
            RectangleF newRect = this.Bounds;
            Rectangle bitmapRect = GetDrawingSurfaceBounds(dpi, newRect);
            var pipe = new Pipeline();

            TextRenderData textData = GetRenderOptions(dpi);
            TextRenderer renderer = new TextRenderer();
            RotatedRectangleF textRect = this.Rectangle;
            var angle = textRect.Angle;
            // Angle zero gives the size of the unrotated text bitmap; restoring it below gives the
            // position of the rotated result.
            textRect.Angle = 0;
            Rectangle textBitmapRect = GetDrawingSurfaceBounds(dpi, textRect.Bounds);
            var textBitmap = new ImageGenerator(textBitmapRect.Width, textBitmapRect.Height, PixelFormat.Format32bppArgb, System.Drawing.Color.Empty);
            pipe.Add(textBitmap);
            textBitmap.DpiX = dpi;
            textBitmap.DpiY = dpi;

            var drawer = new GdiPlusGraphicsDrawer();
            pipe.Add(drawer);

            drawer.Draw += (sender, e) =>
            {
                renderer.DrawText(textData, e.Graphics);
            };

            if (angle != 0)
            {
                var rotate = new Rotate(angle, ColorManagement.GetDefaultColor(textBitmap.PixelFormat), InterpolationMode.NearestNeighbor);
                pipe.Add(rotate);
            }

            textRect.Angle = angle;
            textBitmapRect = GetDrawingSurfaceBounds(dpi, textRect.Bounds);
            var textBitmapSource = textBitmapRect.Location;
            textBitmapSource = new System.Drawing.Point(textBitmapSource.X - bitmapRect.X, textBitmapSource.Y - bitmapRect.Y);

            // With a visible fill the text is blended over it; with no fill the text layer's
            // pixels replace what lies under its area.
            var mode = this.FillColor.A > 0 ? CombineMode.SourceOver : CombineMode.Source;
            var result = new Combiner(mode, pipe, true) { X = textBitmapSource.X, Y = textBitmapSource.Y };

            return result;
        }


    }



    /// <summary>
    /// JSON state for CalloutVObject. The constructor copies the object's properties in, and
    /// ApplyState writes them back; colors travel as web color strings through
    /// Common.ConvertToWebColor and ParseWebColor.
    /// </summary>
    class CalloutVObjectData : BaseRectangleVObjectData
    {
        public bool B
        {
            get;
            set;
        }
        public bool I
        {
            get;
            set;
        }
        public bool U
        {
            get;
            set;
        }
        public string Txt
        {
            get;
            set;
        }
        public string TC
        {
            get;
            set;
        }
        public float FS
        {
            get;
            set;
        }
        public string FN
        {
            get;
            set;
        }
        public string FC
        {
            get;
            set;
        }
        public string SC
        {
            get;
            set;
        }
        public float W
        {
            get;
            set;
        }

        /// <summary>
        /// JavaScriptSerializer needs a parameterless constructor to create the instance it fills
        /// during Deserialize.
        /// </summary>
        public CalloutVObjectData() { }

        public CalloutVObjectData(CalloutVObject obj) : base(obj)
        {
            B = obj.Bold;
            FN = obj.FontName;
            FS = obj.FontSize;
            I = obj.Italic;
            Txt = obj.Text;
            TC = Common.ConvertToWebColor(obj.TextColor);
            U = obj.Underline;            
            FC = Common.ConvertToWebColor(obj.FillColor);
            SC = Common.ConvertToWebColor(obj.StrokeColor);
            W = obj.Width;            
        }

        /// <summary>
        /// The base class state is applied first, then the text, style, color and width fields.
        /// </summary>
        public override void ApplyState(VObject obj)
        {
            base.ApplyState(obj);
            // The explicit cast throws InvalidCastException when obj is not a CalloutVObject.
            CalloutVObject calloutObj = (CalloutVObject)obj;
            calloutObj.Text = this.Txt;
            calloutObj.TextColor = Common.ParseWebColor(this.TC);
            calloutObj.FontName = this.FN;
            calloutObj.FontSize = this.FS;
            calloutObj.Bold = this.B;
            calloutObj.Italic = this.I;
            calloutObj.Underline = this.U;
            calloutObj.FillColor = Common.ParseWebColor(this.FC);
            calloutObj.StrokeColor = Common.ParseWebColor(this.SC);
            calloutObj.Width = this.W;
        }
    }
}
