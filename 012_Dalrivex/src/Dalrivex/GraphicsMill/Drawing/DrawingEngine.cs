using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>A line of text in one font, placed at a position.</summary>
    public class PlainText : Text
    {
        public PlainText(string text, Font font)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (font == null)
                throw new ArgumentNullException("font");
            String = text;
            CharStyle.PostScriptName = font.PostscriptName;
            CharStyle.Size = font.Size;
            CharStyle.FauxBold = font.Bold;
            CharStyle.FauxItalic = font.Italic;
            CharStyle.Underline = font.Underline;
            Font = font;
        }

        public PlainText(string text, Font font, Brush brush)
            : this(text, font)
        {
            Brush = brush;
        }

        public PlainText(string text, Font font, Brush brush, PointF position)
            : this(text, font, brush)
        {
            Position = position;
        }

        /// <summary>Gets the font the text was made with.</summary>
        internal Font Font { get; private set; }

        /// <summary>Gets or sets the point on the baseline where the text starts.</summary>
        public PointF Position { get; set; }

        /// <summary>Gets or sets the alignment of the text about the position.</summary>
        public TextAlignment Alignment { get; set; }

        /// <summary>Gets or sets whether a line is drawn under the text.</summary>
        public bool Underline
        {
            get { return CharStyle.Underline; }
            set { CharStyle.Underline = value; }
        }

        /// <summary>Gets or sets whether the characters stand one under another, centred on the position.</summary>
        public bool Vertical { get; set; }
    }

    public partial class Text
    {
        /// <summary>
        /// Gets the System.Drawing family the text's font names, or the generic sans-serif family. A font
        /// added to a custom registry is drawn with the installed family of its name when there is one:
        /// libgdiplus gives no metrics for families loaded from memory.
        /// </summary>
        internal static FontFamily ResolveFamily(string postScriptName)
        {
            FontFamily added = PrivateFonts.Find(postScriptName);
            if (added != null)
                return FindInstalled(added.Name) ?? added;
            if (!string.IsNullOrEmpty(postScriptName))
                return FindInstalled(postScriptName.Split('-')[0]) ?? FontFamily.GenericSansSerif;
            return FontFamily.GenericSansSerif;
        }

        private static FontFamily FindInstalled(string name)
        {
            foreach (FontFamily family in FontFamily.Families)
            {
                if (string.Equals(family.Name, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(family.Name.Replace(" ", string.Empty), name, StringComparison.OrdinalIgnoreCase))
                    return family;
            }
            return null;
        }

        /// <summary>Gets the bold and italic style the style part of the PostScript name gives (DejaVuSans-BoldOblique: bold italic).</summary>
        internal static System.Drawing.FontStyle ResolveStyle(string postScriptName)
        {
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            int dash = postScriptName == null ? -1 : postScriptName.IndexOf('-');
            if (dash < 0)
                return style;
            string part = postScriptName.Substring(dash + 1);
            if (part.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0)
                style |= System.Drawing.FontStyle.Bold;
            if (part.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || part.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0)
                style |= System.Drawing.FontStyle.Italic;
            return style;
        }

        /// <summary>
        /// Gets the characters to draw: of &lt;p&gt;/&lt;span&gt; markup its text, a line for each paragraph and a line
        /// break for each &lt;br/&gt; (the markup's styles are not applied); else the string as it is.
        /// </summary>
        internal string Characters
        {
            get
            {
                string text = String ?? string.Empty;
                if (!text.StartsWith("<"))
                    return text;
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                try { document.LoadXml("<root>" + text + "</root>"); }
                catch (System.Xml.XmlException) { return text; }
                foreach (System.Xml.XmlNode br in document.SelectNodes("//br"))
                    br.ParentNode.ReplaceChild(document.CreateTextNode("\n"), br);
                List<string> lines = new List<string>();
                foreach (System.Xml.XmlNode paragraph in document.DocumentElement.SelectNodes("p"))
                    lines.Add(paragraph.InnerText);
                return lines.Count == 0 ? document.DocumentElement.InnerText : string.Join("\n", lines);
            }
        }

        /// <summary>Builds the outline of the text with its first baseline at y = 0, in pixels of the resolution.</summary>
        internal GraphicsPath CreateOutline(float dpiY)
        {
            FontFamily family = ResolveFamily(CharStyle.PostScriptName);
            System.Drawing.FontStyle style = ResolveStyle(CharStyle.PostScriptName);
            if (CharStyle.FauxBold)
                style |= System.Drawing.FontStyle.Bold;
            if (CharStyle.FauxItalic)
                style |= System.Drawing.FontStyle.Italic;
            float emSize = CharStyle.Size * dpiY / 72f;
            float ascent = emSize * family.GetCellAscent(style) / family.GetEmHeight(style);
            Art.RoundText round = this as Art.RoundText;
            if (round != null)
            {
                GraphicsPath arc = round.CreateRoundOutline(family, style, emSize, ascent);
                arc.Transform(Transform);
                return arc;
            }
            GraphicsPath path = new GraphicsPath();
            PlainText plain = this as PlainText;
            if (plain != null && plain.Vertical)
            {
                // Each character is centred on x = 0 and set one line below the one before.
                float lineHeight = emSize * family.GetLineSpacing(style) / family.GetEmHeight(style);
                string chars = Characters;
                for (int i = 0; i < chars.Length; i++)
                {
                    using (GraphicsPath glyph = new GraphicsPath())
                    {
                        glyph.AddString(chars.Substring(i, 1), family, (int)style, emSize, new PointF(0, -ascent + i * lineHeight), StringFormat.GenericTypographic);
                        if (glyph.PointCount == 0)
                            continue;
                        RectangleF glyphBounds = glyph.GetBounds();
                        glyph.Transform(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -glyphBounds.X - glyphBounds.Width / 2, 0));
                        path.AddPath(glyph, false);
                    }
                }
            }
            else
                path.AddString(Characters, family, (int)style, emSize, new PointF(0, -ascent), StringFormat.GenericTypographic);
            if (CharStyle.Underline && path.PointCount > 0)
            {
                // The underline runs under the glyphs a tenth of the em below the baseline, a twentieth of the em thick;
                // vertical text gets it down its right side.
                RectangleF glyphs = path.GetBounds();
                float offset = emSize / 10, thickness = Math.Max(1f, emSize / 20);
                if (plain != null && plain.Vertical)
                    path.AddRectangle(new RectangleF(glyphs.Right + offset, glyphs.Top, thickness, glyphs.Height));
                else
                    path.AddRectangle(new RectangleF(glyphs.Left, offset, glyphs.Width, thickness));
            }
            if (plain != null)
            {
                RectangleF bounds = path.PointCount == 0 ? RectangleF.Empty : path.GetBounds();
                float dx = plain.Position.X;
                if (!plain.Vertical && plain.Alignment == TextAlignment.Center)
                    dx -= bounds.Width / 2;
                else if (!plain.Vertical && plain.Alignment == TextAlignment.Right)
                    dx -= bounds.Width;
                path.Transform(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, dx, plain.Position.Y));
            }
            path.Transform(Transform);
            return path;
        }

        /// <summary>Gets the box the glyphs of the text cover, relative to the first baseline.</summary>
        public RectangleF GetBlackBox(FontRegistry fontRegistry, float dpiX, float dpiY)
        {
            using (GraphicsPath path = CreateOutline(dpiY))
            {
                return path.PointCount == 0 ? RectangleF.Empty : path.GetBounds();
            }
        }
    }

    public partial class FontRegistry
    {
        /// <summary>Fills the family and font lists from the fonts System.Drawing finds.</summary>
        private void SyncFontsFamilies()
        {
            if (_fontFamilies == null)
                _fontFamilies = new List<string>();
            if (_fonts == null)
                _fonts = new List<FontInfo>();
            _fontFamilies.Clear();
            if (this is CustomFontRegistry)
            {
                foreach (FontInfo font in _fonts)
                    if (!_fontFamilies.Contains(font.Family))
                        _fontFamilies.Add(font.Family);
                return;
            }
            foreach (FontFamily family in FontFamily.Families)
                _fontFamilies.Add(family.Name);
        }

        /// <summary>Creates a font of the family and style at the size in points.</summary>
        public Font CreateFont(string family, string style, float size, float dpiX, float dpiY)
        {
            if (family == null)
                throw new ArgumentNullException("family");
            if (size < 0)
                throw new ArgumentOutOfRangeException("size", ExceptionMessages.NEGATIVE_FONT_SIZE);
            string postscriptName = family.Replace(" ", string.Empty) + (string.IsNullOrEmpty(style) || style == "Regular" ? string.Empty : "-" + style.Replace(" ", string.Empty));
            return new Font(family, style ?? "Regular", postscriptName, size, dpiX, dpiY, this);
        }

        /// <summary>Creates the font of the PostScript name at the size in points.</summary>
        public Font CreateFont(string postScriptName, float size, float dpiX, float dpiY)
        {
            if (postScriptName == null)
                throw new ArgumentNullException("postScriptName");
            string[] parts = postScriptName.Split('-');
            string family = Text.ResolveFamily(postScriptName).Name;
            return new Font(family, parts.Length > 1 ? parts[1] : "Regular", postScriptName, size, dpiX, dpiY, this);
        }

        /// <summary>Hands the fallback font list to the engine; the managed layout reads the list itself.</summary>
        internal void UpdateFallbackFonts()
        {
        }
    }

    /// <summary>The registry of the fonts installed on the system.</summary>
    public sealed class InstalledFontRegistry : FontRegistry
    {
        internal InstalledFontRegistry()
        {
        }
    }

    public sealed partial class CustomFontRegistry
    {
        /// <summary>Hands the font-missing callback to the engine.</summary>
        private unsafe void InitFontMissingCallback()
        {
            _nativeFontMissingDelegate = new NativeFontMissingDelegate(NativeFontMissingCallback);
            _delegateHandle = GCHandle.Alloc(_nativeFontMissingDelegate);
        }
    }

    public sealed partial class Graphics
    {
        /// <summary>Gets the size in pixels of the box the text takes in one line of the font.</summary>
        public static Size MeasureString(string value, Font font)
        {
            if (font == null)
                throw new ArgumentNullException("font");
            return font.MeasureBox(value);
        }

        private readonly GraphicsContainer _container;
        private readonly Codecs.ImageWriter _writer;

        /// <summary>Creates a graphics that draws into a graphics container.</summary>
        internal Graphics(GraphicsContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            _container = container;
            _transform = new System.Drawing.Drawing2D.Matrix();
            _clippingPaths = new ClippingPathCollection(this);
            _indexedColors = new IndexedColorCollection(this);
        }

        /// <summary>Creates a graphics that draws into a vector writer: on a PDF writer, on its current page.</summary>
        internal Graphics(Codecs.ImageWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            _writer = writer;
            Codecs.PdfWriter pdfWriter = writer as Codecs.PdfWriter;
            _bitmap = pdfWriter != null ? pdfWriter.Page : null;
            _transform = new System.Drawing.Drawing2D.Matrix();
            _clippingPaths = new ClippingPathCollection(this);
            _indexedColors = new IndexedColorCollection(this);
        }

        public float DpiX
        {
            get { return _bitmap != null ? _bitmap.DpiX : _container != null ? _container.DpiX : 72f; }
        }

        public float DpiY
        {
            get { return _bitmap != null ? _bitmap.DpiY : _container != null ? _container.DpiY : 72f; }
        }

        /// <summary>The transform is read when a drawing is rendered.</summary>
        private void UpdateAffineMatrix()
        {
        }

        /// <summary>The clipping paths are read when a drawing is rendered.</summary>
        internal void UpdateClippings()
        {
        }

        /// <summary>The indexed colours are read when a drawing is rendered.</summary>
        internal void UpdateIndexedColors()
        {
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            using (Path path = new Path())
            {
                path.MoveTo(x1, y1);
                path.LineTo(x2, y2);
                DrawPath(pen, path);
            }
        }

        /// <summary>Fills the inside of the path with the brush.</summary>
        public void FillPath(Brush brush, Path path)
        {
            if (brush == null)
                throw new ArgumentNullException("brush");
            if (path == null)
                throw new ArgumentNullException("path");
            GraphicsPath outline = path.ToGraphicsPath();
            System.Drawing.Brush gdiBrush = brush.ToGdiplusBrush();
            NoteProfile(brush);
            Render(g => g.FillPath(gdiBrush, outline), outline, gdiBrush);
        }

        /// <summary>Strokes the outline of the path with the pen.</summary>
        public void DrawPath(Pen pen, Path path)
        {
            if (pen == null)
                throw new ArgumentNullException("pen");
            if (path == null)
                throw new ArgumentNullException("path");
            GraphicsPath outline = path.ToGraphicsPath();
            System.Drawing.Pen gdiPen = ToGdiplusPen(pen);
            NoteProfile(pen.Brush);
            if (pen.Brush == null)
                NoteProfile(pen.Color);
            Render(g => g.DrawPath(gdiPen, outline), outline, gdiPen);
        }

        /// <summary>Lets a container note the profile of a solid brush's colour drawn into it.</summary>
        private void NoteProfile(Brush brush)
        {
            SolidBrush solid = brush as SolidBrush;
            if (solid != null)
                NoteProfile(solid.Color);
        }

        private void NoteProfile(Color color)
        {
            if (_container != null && color != null && color.Profile != null)
                _container.NotePreferredColorProfile(color.ColorSpace, color.Profile);
        }

        /// <summary>Draws the text with its brush (black when it has none) and its pen, if any.</summary>
        public void DrawText(Text text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            GraphicsPath outline = text.CreateOutline(DpiY);
            NoteProfile(text.Brush);
            if (text.Pen != null)
                NoteProfile(text.Pen.Color);
            System.Drawing.Brush gdiBrush = text.Brush != null ? text.Brush.ToGdiplusBrush() : new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            if (text.Pen != null)
            {
                System.Drawing.Pen gdiPen = ToGdiplusPen(text.Pen);
                Render(g => { g.FillPath(gdiBrush, outline); g.DrawPath(gdiPen, outline); }, outline, gdiBrush, gdiPen);
            }
            else
            {
                Render(g => g.FillPath(gdiBrush, outline), outline, gdiBrush);
            }
        }

        /// <summary>Draws the image the pipeline produces with its top-left corner at the point.</summary>
        public void DrawImage(Pipeline pipeline, float x, float y)
        {
            if (pipeline == null)
                throw new ArgumentNullException("pipeline");
            RequireBitmap();
            // A transform that scales or turns the image draws it through System.Drawing; a plain
            // move lays its pixels over the bitmap's as they are.
            float[] m = Transform != null ? Transform.Elements : null;
            if (m != null && (m[0] != 1f || m[1] != 0f || m[2] != 0f || m[3] != 1f))
            {
                using (Bitmap top = pipeline.ProduceOutput())
                using (Bitmap argb = new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(top))
                {
                    System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, argb.Width), Math.Max(1, argb.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    CopyPixels(argb, surface, true);
                    Render(g => g.DrawImage(surface, x, y, argb.Width, argb.Height), surface);
                }
                return;
            }
            using (Transforms.Combiner combiner = new Transforms.Combiner(Transforms.CombineMode.Alpha, pipeline, false))
            {
                combiner.X = (int)Math.Round(x + (Transform != null ? Transform.OffsetX : 0));
                combiner.Y = (int)Math.Round(y + (Transform != null ? Transform.OffsetY : 0));
                _bitmap.ApplyTransform(combiner);
            }
        }

        private static System.Drawing.Pen ToGdiplusPen(Pen pen)
        {
            System.Drawing.Pen gdiPen = pen.Brush != null
                ? new System.Drawing.Pen(pen.Brush.ToGdiplusBrush(), pen.Width)
                : new System.Drawing.Pen(pen.Color.ToGdiplusColor(), pen.Width);
            gdiPen.LineJoin = pen.LineJoin == LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round : pen.LineJoin == LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel : System.Drawing.Drawing2D.LineJoin.Miter;
            return gdiPen;
        }

        /// <summary>Copies the rows of a 32-bit ARGB bitmap to a System.Drawing surface of the same size, or back.</summary>
        internal static void CopyPixels(Bitmap bitmap, System.Drawing.Bitmap surface, bool toSurface)
        {
            if (bitmap.Width == 0 || bitmap.Height == 0)
                return;
            Rectangle all = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            System.Drawing.Imaging.BitmapData data = surface.LockBits(all, toSurface ? ImageLockMode.WriteOnly : ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                byte[] row = new byte[bitmap.Width * 4];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    IntPtr source = toSurface ? bitmap.Scan0 + y * bitmap.Stride : data.Scan0 + y * data.Stride;
                    IntPtr target = toSurface ? data.Scan0 + y * data.Stride : bitmap.Scan0 + y * bitmap.Stride;
                    Marshal.Copy(source, row, 0, row.Length);
                    Marshal.Copy(row, 0, target, row.Length);
                }
            }
            finally
            {
                surface.UnlockBits(data);
            }
        }

        private void RequireBitmap()
        {
            if (_bitmap == null)
                throw new NotSupportedException("The imaging engine stand-in draws on bitmaps only, not on graphics containers or vector writers.");
        }

        /// <summary>
        /// Draws on the bitmap through System.Drawing: the pixels go to a 32-bit ARGB surface, the
        /// drawing is made there with the transform and the clipping paths, and the result comes
        /// back in the bitmap's pixel format.
        /// </summary>
        private void Render(Action<System.Drawing.Graphics> draw, params IDisposable[] resources)
        {
            if (_container != null)
            {
                // A container keeps the drawing, with the transform of the moment, to be drawn by DrawContainer.
                System.Drawing.Drawing2D.Matrix transform = Transform != null ? Transform.Clone() : new System.Drawing.Drawing2D.Matrix();
                _container.Record(g =>
                {
                    g.MultiplyTransform(transform);
                    draw(g);
                });
                return;
            }
            try
            {
                RenderOnBitmap(draw);
            }
            finally
            {
                foreach (IDisposable resource in resources)
                    resource.Dispose();
            }
        }

        /// <summary>Gets or sets whether what is drawn overprints the inks beneath in print output; drawing on a bitmap does not simulate it.</summary>
        public bool Overprint { get; set; }

        /// <summary>Gets or sets how what is drawn is blended with the pixels beneath.</summary>
        public Transforms.BlendMode BlendMode { get; set; }

        /// <summary>
        /// Draws the content of a smart object into its frame: the content, of the smart object's
        /// size, is scaled into the rectangle, then transformed by the matrix and clipped by the
        /// vector mask paths. Without a content bitmap the smart object's own image is read from the
        /// stream. Warping the content through control points (and quilt slices) is done by the
        /// imaging engine, which the stand-in cannot do.
        /// </summary>
        public void RenderSmartFrame(ReadOnlyCollection<PointF> warpControlPoints, ReadOnlyCollection<float> quiltSlicesX, ReadOnlyCollection<float> quiltSlicesY,
            Transforms.Matrix transform, ReadOnlyCollection<Path> vectorMask, Rectangle smartObjectRectangle, Size smartObjectSize,
            System.IO.Stream smartObjectContent, Bitmap content, Transforms.InterpolationMode interpolationMode)
        {
            if (warpControlPoints != null && warpControlPoints.Count > 0)
                throw new NotSupportedException("The imaging engine stand-in cannot warp smart object content.");
            if (content == null && smartObjectContent == null)
                throw new ArgumentNullException("content");
            Bitmap source = content ?? new Bitmap(smartObjectContent);
            try
            {
                System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, source.Width), Math.Max(1, source.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Bitmap argb = new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(source))
                    CopyPixels(argb, surface, true);
                GraphicsPath mask = null;
                if (vectorMask != null && vectorMask.Count > 0)
                {
                    mask = new GraphicsPath(FillMode.Winding);
                    foreach (Path path in vectorMask)
                        using (GraphicsPath outline = path.ToGraphicsPath())
                            mask.AddPath(outline, false);
                }
                System.Drawing.Drawing2D.Matrix place = new System.Drawing.Drawing2D.Matrix();
                place.Translate(smartObjectRectangle.X, smartObjectRectangle.Y);
                place.Scale((float)smartObjectRectangle.Width / Math.Max(1, smartObjectSize.Width), (float)smartObjectRectangle.Height / Math.Max(1, smartObjectSize.Height));
                if (transform != null)
                {
                    float[] e = transform.Elements;
                    place.Multiply(new System.Drawing.Drawing2D.Matrix(e[0], e[1], e[2], e[3], e[4], e[5]), MatrixOrder.Append);
                }
                System.Drawing.Drawing2D.InterpolationMode gdiInterpolation = interpolationMode == Transforms.InterpolationMode.NearestNeighbor
                    ? System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor
                    : interpolationMode == Transforms.InterpolationMode.Linear ? System.Drawing.Drawing2D.InterpolationMode.Bilinear : System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                List<IDisposable> resources = new List<IDisposable> { surface, place };
                if (mask != null)
                    resources.Add(mask);
                Render(g =>
                {
                    if (mask != null)
                        g.SetClip(mask, CombineMode.Intersect);
                    g.MultiplyTransform(place);
                    g.InterpolationMode = gdiInterpolation;
                    g.DrawImage(surface, new RectangleF(0, 0, smartObjectSize.Width, smartObjectSize.Height), new RectangleF(0, 0, surface.Width, surface.Height), GraphicsUnit.Pixel);
                }, resources.ToArray());
            }
            finally
            {
                if (!ReferenceEquals(source, content))
                    source.Dispose();
            }
        }

        /// <summary>Draws what was drawn into the container, moved by the offsets.</summary>
        public void DrawContainer(GraphicsContainer container, float x, float y)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            foreach (Action<System.Drawing.Graphics> drawing in container.Drawings)
            {
                Render(g =>
                {
                    g.TranslateTransform(x, y);
                    drawing(g);
                });
            }
        }

        /// <summary>Gets or sets the opacity, from 0 to 1, that what is drawn gets.</summary>
        public float Opacity { get; set; } = 1f;

        /// <summary>Gets or sets the soft mask what is drawn is seen through, or null for none.</summary>
        public SoftMask SoftMask
        {
            get { return _softMask; }
            set { _softMask = value; }
        }

        /// <summary>Lays a drawn layer over the surface, its alpha scaled by the opacity and by the soft mask.</summary>
        private void ComposeLayer(System.Drawing.Bitmap surface, System.Drawing.Bitmap layer)
        {
            int width = surface.Width, height = surface.Height;
            byte[] mask = null;
            if (SoftMask != null)
            {
                bool luminosity = SoftMask.Method == SoftMaskMethod.Luminocity;
                using (System.Drawing.Bitmap maskSurface = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    using (System.Drawing.Graphics mg = System.Drawing.Graphics.FromImage(maskSurface))
                    {
                        mg.SmoothingMode = SmoothingMode.AntiAlias;
                        if (luminosity)
                            mg.Clear(System.Drawing.Color.Black);
                        foreach (Action<System.Drawing.Graphics> drawing in SoftMask.Mask.Drawings)
                            drawing(mg);
                    }
                    byte[] m = ReadArgb(maskSurface);
                    mask = new byte[width * height];
                    for (int i = 0; i < mask.Length; i++)
                        mask[i] = luminosity ? (byte)((m[i * 4 + 2] * 30 + m[i * 4 + 1] * 59 + m[i * 4] * 11) / 100) : m[i * 4 + 3];
                }
            }
            byte[] top = ReadArgb(layer), bottom = ReadArgb(surface);
            double opacity = Math.Max(0, Math.Min(1, Opacity));
            for (int i = 0; i < width * height; i++)
            {
                double a = top[i * 4 + 3] / 255.0 * opacity * (mask != null ? mask[i] / 255.0 : 1);
                if (a <= 0)
                    continue;
                double ba = bottom[i * 4 + 3] / 255.0, oa = a + ba * (1 - a);
                for (int c = 0; c < 3; c++)
                    bottom[i * 4 + c] = (byte)Math.Round((top[i * 4 + c] * a + bottom[i * 4 + c] * ba * (1 - a)) / oa);
                bottom[i * 4 + 3] = (byte)Math.Round(oa * 255);
            }
            WriteArgb(surface, bottom);
        }

        private static byte[] ReadArgb(System.Drawing.Bitmap surface)
        {
            Rectangle all = new Rectangle(0, 0, surface.Width, surface.Height);
            System.Drawing.Imaging.BitmapData data = surface.LockBits(all, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                byte[] pixels = new byte[surface.Width * surface.Height * 4];
                for (int y = 0; y < surface.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * surface.Width * 4, surface.Width * 4);
                return pixels;
            }
            finally
            {
                surface.UnlockBits(data);
            }
        }

        private static void WriteArgb(System.Drawing.Bitmap surface, byte[] pixels)
        {
            Rectangle all = new Rectangle(0, 0, surface.Width, surface.Height);
            System.Drawing.Imaging.BitmapData data = surface.LockBits(all, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < surface.Height; y++)
                    Marshal.Copy(pixels, y * surface.Width * 4, data.Scan0 + y * data.Stride, surface.Width * 4);
            }
            finally
            {
                surface.UnlockBits(data);
            }
        }

        private void RenderOnBitmap(Action<System.Drawing.Graphics> draw)
        {
            RequireBitmap();
            PixelFormat format = _bitmap.PixelFormat;
            using (Bitmap argb = new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(_bitmap))
            using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, argb.Width), Math.Max(1, argb.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                CopyPixels(argb, surface, true);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(surface))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    if (Transform != null)
                        g.Transform = Transform;
                    if (_clippingPaths != null)
                    {
                        foreach (Path clip in _clippingPaths)
                        {
                            using (GraphicsPath clipOutline = clip.ToGraphicsPath())
                                g.SetClip(clipOutline, CombineMode.Intersect);
                        }
                    }
                    if (Opacity >= 1f && SoftMask == null)
                    {
                        draw(g);
                    }
                    else
                    {
                        using (System.Drawing.Bitmap layer = new System.Drawing.Bitmap(surface.Width, surface.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                        {
                            using (System.Drawing.Graphics lg = System.Drawing.Graphics.FromImage(layer))
                            {
                                lg.SmoothingMode = SmoothingMode.AntiAlias;
                                lg.Transform = g.Transform;
                                lg.Clip = g.Clip;
                                draw(lg);
                            }
                            g.ResetTransform();
                            g.ResetClip();
                            ComposeLayer(surface, layer);
                        }
                    }
                }
                CopyPixels(argb, surface, false);
                Bitmap result = format == PixelFormat.Format32bppArgb ? new Bitmap(argb) : new Transforms.ColorConverter(format) { Palette = _bitmap.Palette }.Process(argb);
                _bitmap.Swap(result);
                result.Dispose();
            }
        }
    }
}
