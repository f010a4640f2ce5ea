using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.AdvancedDrawing.Art;
using Dalrivex.TextWhizz.Shaping;
using Color = Dalrivex.GraphicsMill.Color;
using Graphics = Dalrivex.GraphicsMill.AdvancedDrawing.Graphics;
using Pen = Dalrivex.GraphicsMill.AdvancedDrawing.Pen;
using SolidBrush = Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush;

namespace Dalrivex.TextWhizz
{
    /// <summary>
    /// Lays out styled text (plain, in frames, along a curve or on an arc) at a resolution and draws
    /// it through the imaging library's text drawing. Colours are indexes into the palette a render
    /// call gets; lengths in styles are points, positions are pixels of the resolution.
    /// </summary>
    public class TextViewer : IDisposable
    {
        private const string DefaultFontName = "Arial";

        private readonly float _dpi;
        private readonly CustomFontRegistry _fontRegistry = new CustomFontRegistry();
        private readonly FontCatalog _fonts = new FontCatalog();
        private readonly List<string> _fallbackFonts = new List<string>();
        private TextStyle _defaultStyle = new TextStyle();
        private RectangleF _bounds = RectangleF.Empty;

        public TextViewer(float dpi)
        {
            _dpi = dpi;
        }

        /// <summary>Gets the box the glyphs drawn by the last render call cover, in pixels; empty when nothing was drawn.</summary>
        public RectangleF Bounds
        {
            get { return _bounds; }
        }

        /// <summary>Adds the font read from the stream and returns its PostScript name.</summary>
        public string AddFont(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            byte[] data;
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }
            var added = _fontRegistry.Add(new MemoryStream(data)).FirstOrDefault(r => r.PostscriptName != null);
            if (added == null)
                throw new ArgumentException("The stream holds no font the imaging library can read.", "stream");
            string postscriptName = added.Status == FontAddStatus.AlreadyExists ? added.ConflictingPostscriptName : added.PostscriptName;
            _fonts.Add(postscriptName, data);
            return postscriptName;
        }

        /// <summary>Adds a font, by PostScript name, that text whose own font is missing is drawn with.</summary>
        public void AddFallbackFont(string postscriptName)
        {
            _fallbackFonts.Add(postscriptName);
        }

        /// <summary>
        /// Sets the styles text gets where its markup sets none, from markup of the form
        /// &lt;p style="paragraph styles"&gt;&lt;span style="character styles"&gt;…&lt;/span&gt;&lt;/p&gt;.
        /// Throws ApplicationException with the default font's name when neither the font, a
        /// fallback font nor the default font is found.
        /// </summary>
        public void SetDefaultStyles(string styles)
        {
            var paragraphs = StyledText.Parse(styles, new TextStyle());
            var first = paragraphs.FirstOrDefault();
            TextStyle style = first == null ? new TextStyle() : first.Runs.Count > 0 ? first.Runs[0].Style : first.Style;
            ResolveFont(style);
            _defaultStyle = style;
        }

        /// <summary>Draws the text with the first baseline starting at the point, aligned about it.</summary>
        public void Render(string text, PointF point, Graphics graphics, Color[] palette, TextOrientation textOrientation)
        {
            if (textOrientation != TextOrientation.Horizontal)
                throw new NotSupportedException("TextOrientation." + textOrientation + " is not supported by the imaging library's text drawing.");
            _bounds = RectangleF.Empty;
            var tokens = Tokenize(StyledText.Parse(text, _defaultStyle), 1f);
            int index = 0;
            float baseline = point.Y;
            Line previous = null;
            while (index < tokens.Count)
            {
                Line line = NextLine(tokens, ref index, float.MaxValue);
                if (previous != null)
                    baseline += line.Height + (line.First ? Points(previous.Paragraph.Style.SpaceAfter + line.Paragraph.Style.SpaceBefore) : 0f);
                DrawLine(line, point.X - AlignmentFactor(line.Paragraph.Style.Alignment) * line.Width, baseline, graphics, palette);
                previous = line;
            }
        }

        /// <summary>
        /// Flows the text through the frames in order and draws it. Lines are laid out across the
        /// bounds of each frame; text that overflows the last frame is dropped (Clip), shrinks the
        /// text until it fits (Scale) or goes on below the frame.
        /// </summary>
        public void RenderShapeText(string text, List<ShapeTextFrame> frames, GraphicsPath wrappingPath, Graphics graphics, Color[] palette)
        {
            if (frames == null || frames.Count == 0)
                throw new ArgumentException("At least one frame is needed.", "frames");
            if (wrappingPath != null)
                throw new NotSupportedException("Wrapping text around a path is not supported by the imaging library's text drawing.");
            foreach (var frame in frames)
                if (frame.textOrientation != TextOrientation.Horizontal)
                    throw new NotSupportedException("TextOrientation." + frame.textOrientation + " in a frame is not supported by the imaging library's text drawing.");
            var paragraphs = StyledText.Parse(text, _defaultStyle);
            bool copyFit = frames.Any(f => f.copyFittingMode == CopyFittingMode.Scale);
            float scale = 1f;
            List<PlacedLine> placed;
            while (true)
            {
                bool overflow;
                placed = Place(Tokenize(paragraphs, scale), frames, out overflow);
                if (!copyFit || !overflow || scale < 0.05f)
                    break;
                scale *= 0.9f;
            }
            _bounds = RectangleF.Empty;
            foreach (var line in placed)
                DrawLine(line.Line, line.X, line.Baseline, graphics, palette);
        }

        /// <summary>Draws the text along the baseline curve between its start and end fractions.</summary>
        public void RenderPathText(string text, PathTextSettings settings, Graphics graphics, Color[] palette)
        {
            if (settings == null || settings.Baseline == null)
                throw new ArgumentNullException("settings");
            _bounds = RectangleF.Empty;
            PointF[] points;
            using (GraphicsPath flat = (GraphicsPath)settings.Baseline.Clone())
            {
                flat.Flatten();
                points = flat.PointCount == 0 ? new PointF[0] : flat.PathPoints;
            }
            if (points.Length < 2)
                return;
            float[] lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
                lengths[i] = lengths[i - 1] + Distance(points[i - 1], points[i]);
            float total = lengths[lengths.Length - 1];
            float start = settings.Start * total, end = settings.End * total;

            var paragraphs = StyledText.Parse(text, _defaultStyle);
            var glyphs = new List<Piece>();
            for (int p = 0; p < paragraphs.Count; p++)
            {
                if (p > 0)
                    glyphs.Add(MakePiece(" ", paragraphs[p].Style, 1f));
                foreach (var run in paragraphs[p].Runs)
                    foreach (char c in run.Text.Replace("\n", " "))
                        glyphs.Add(MakePiece(c.ToString(), run.Style, 1f));
            }
            float width = glyphs.Sum(g => g.Advance);
            float scale = settings.copyFittingMode == CopyFittingMode.Scale && width > 0 ? (end - start) / width : 1f;
            if (scale != 1f)
            {
                glyphs = glyphs.Select(g => MakePiece(g.Text, g.Style, scale)).ToList();
                width = glyphs.Sum(g => g.Advance);
            }
            string alignment = paragraphs.Count > 0 ? paragraphs[0].Style.Alignment : _defaultStyle.Alignment;
            float position = start + AlignmentFactor(alignment) * (end - start - width);
            foreach (var glyph in glyphs)
            {
                if (settings.copyFittingMode == CopyFittingMode.Clip && position + glyph.Advance > end)
                    break;
                float angle;
                PointF middle = PointAt(points, lengths, position + glyph.Advance / 2, out angle);
                var origin = new PointF(middle.X - glyph.Advance / 2, middle.Y);
                DrawPiece(glyph, origin, angle, middle, graphics, palette);
                position += glyph.Advance;
            }
        }

        /// <summary>Draws the text on an arc about the centre; the bend, from -1 to 1, sets how strongly it curves.</summary>
        public void RenderArchedText(string text, PointF center, float bend, Graphics graphics, Color[] palette)
        {
            var paragraphs = StyledText.Parse(text, _defaultStyle);
            var runs = paragraphs.SelectMany(p => p.Runs).ToList();
            TextStyle style = runs.Count > 0 ? runs[0].Style : _defaultStyle;
            if (runs.Any(r => !ReferenceEquals(r.Style, style) && !SameLook(r.Style, style)))
                throw new NotSupportedException("Arched text in more than one style is not supported by the imaging library's text drawing.");
            string value = string.Join("\n", paragraphs.Select(p => string.Concat(p.Runs.Select(r => r.Text))));
            _bounds = RectangleF.Empty;
            string fontName = ResolveFont(style).Key;
            var font = _fontRegistry.CreateFont(fontName, Points(style.FontSize) * 72f / graphics.DpiY, graphics.DpiX, graphics.DpiY);
            using (var round = new RoundText(value, font, new SolidBrush(palette[style.Color]), center, bend))
            {
                if (style.PenColor >= 0)
                    round.Pen = new Pen(palette[style.PenColor], Points(style.PenWidth));
                graphics.DrawText(round);
                AddBounds(round.GetBlackBox(_fontRegistry, graphics.DpiX, graphics.DpiY));
            }
        }

        public void Dispose()
        {
            _fonts.Dispose();
            _fontRegistry.Dispose();
        }

        #region Layout

        private sealed class Piece
        {
            public string Text;
            public TextStyle Style;
            public string FontName;
            public FontFamily Family;
            public float Em;
            public float Advance;
            public float TrimmedAdvance;
            public bool ParagraphStart;
            public bool LineBreak;
            public Paragraph Paragraph;
        }

        private sealed class Line
        {
            public readonly List<Piece> Pieces = new List<Piece>();
            public Paragraph Paragraph;
            public bool First;
            public float Width;
            public float Ascent;
            public float Descent;
            public float Height;
            public float EmAscent;
            public FontFamily Family;
            public float Em;
        }

        private sealed class PlacedLine
        {
            public Line Line;
            public float X;
            public float Baseline;
        }

        private static readonly Regex Words = new Regex(@"\n|[^\s]+[^\S\n]*|[^\S\n]+", RegexOptions.Compiled);

        private List<Piece> Tokenize(List<Paragraph> paragraphs, float scale)
        {
            var tokens = new List<Piece>();
            foreach (var paragraph in paragraphs)
            {
                var start = MakePiece(string.Empty, paragraph.Runs.Count > 0 ? paragraph.Runs[0].Style : paragraph.Style, scale);
                start.ParagraphStart = true;
                start.Paragraph = paragraph;
                tokens.Add(start);
                foreach (var run in paragraph.Runs)
                {
                    foreach (Match word in Words.Matches(run.Text))
                    {
                        if (word.Value == "\n")
                        {
                            tokens.Add(new Piece { LineBreak = true, Paragraph = paragraph });
                            continue;
                        }
                        var piece = MakePiece(word.Value, run.Style, scale);
                        piece.Paragraph = paragraph;
                        tokens.Add(piece);
                    }
                }
            }
            return tokens;
        }

        private Piece MakePiece(string text, TextStyle style, float scale)
        {
            var font = ResolveFont(style);
            float em = Points(style.FontSize) * scale;
            return new Piece
            {
                Text = text,
                Style = style,
                FontName = font.Key,
                Family = font.Value,
                Em = em,
                Advance = _fonts.MeasureAdvance(font.Value, FontCatalog.Style(font.Key), em, text) * style.HorizontalScale,
                TrimmedAdvance = _fonts.MeasureAdvance(font.Value, FontCatalog.Style(font.Key), em, text.TrimEnd()) * style.HorizontalScale
            };
        }

        /// <summary>Takes the pieces of the next line that fit the width; a line holds at least one piece.</summary>
        private Line NextLine(List<Piece> tokens, ref int index, float width)
        {
            var line = new Line();
            Piece head = tokens[index];
            line.Paragraph = head.Paragraph;
            if (head.ParagraphStart)
            {
                line.First = true;
                index++;
            }
            TextStyle paragraphStyle = line.Paragraph.Style;
            float available = width - Points(paragraphStyle.LeftIndent + paragraphStyle.RightIndent + (line.First ? paragraphStyle.FirstLineIndent : 0f));
            float used = 0f;
            while (index < tokens.Count && !tokens[index].ParagraphStart)
            {
                Piece piece = tokens[index];
                if (piece.LineBreak)
                {
                    index++;
                    break;
                }
                if (line.Pieces.Count > 0 && used + piece.TrimmedAdvance > available)
                    break;
                line.Pieces.Add(piece);
                line.Width = used + piece.TrimmedAdvance;
                used += piece.Advance;
                index++;
            }
            foreach (Piece piece in line.Pieces.Count > 0 ? line.Pieces : new List<Piece> { head })
            {
                FontFamily family = piece.Family;
                float unit = piece.Em * piece.Style.VerticalScale / family.GetEmHeight(FontStyle.Regular);
                float lineSpacing = piece.Style.Leading > 0 ? Points(piece.Style.Leading) * piece.Em / Points(piece.Style.FontSize) : unit * family.GetLineSpacing(FontStyle.Regular);
                line.Ascent = Math.Max(line.Ascent, unit * family.GetCellAscent(FontStyle.Regular));
                line.Descent = Math.Max(line.Descent, unit * family.GetCellDescent(FontStyle.Regular));
                line.Height = Math.Max(line.Height, lineSpacing);
                if (piece.Em * piece.Style.VerticalScale >= line.EmAscent)
                {
                    line.EmAscent = piece.Em * piece.Style.VerticalScale;
                    line.Family = family;
                    line.Em = piece.Em;
                }
            }
            return line;
        }

        private List<PlacedLine> Place(List<Piece> tokens, List<ShapeTextFrame> frames, out bool overflow)
        {
            overflow = false;
            var placed = new List<PlacedLine>();
            int index = 0;
            for (int f = 0; f < frames.Count && index < tokens.Count; f++)
            {
                ShapeTextFrame frame = frames[f];
                bool last = f == frames.Count - 1;
                RectangleF rect = frame.Path != null ? frame.Path.GetBounds() : RectangleF.Empty;
                var inFrame = new List<PlacedLine>();
                float baseline = rect.Top, bottom = rect.Top;
                Line previous = null;
                while (index < tokens.Count)
                {
                    int save = index;
                    Line line = NextLine(tokens, ref index, rect.Width);
                    if (previous == null)
                        baseline = rect.Top + Math.Max(FirstBaseline(frame.FirstBaselineOffset, line), Points(frame.FirstBaselineMinOffset));
                    else
                        baseline += line.Height + (line.First ? Points(previous.Paragraph.Style.SpaceAfter + line.Paragraph.Style.SpaceBefore) : 0f);
                    TextStyle style = line.Paragraph.Style;
                    float available = rect.Width - Points(style.LeftIndent + style.RightIndent + (line.First ? style.FirstLineIndent : 0f));
                    if (line.Width > available)
                        overflow = true;
                    if (baseline + line.Descent > rect.Bottom && inFrame.Count > 0)
                    {
                        if (!last)
                        {
                            index = save;
                            break;
                        }
                        overflow = true;
                        if (frame.copyFittingMode == CopyFittingMode.Clip)
                        {
                            index = tokens.Count;
                            break;
                        }
                    }
                    float x = rect.Left + Points(style.LeftIndent + (line.First ? style.FirstLineIndent : 0f)) + AlignmentFactor(style.Alignment) * (available - line.Width);
                    inFrame.Add(new PlacedLine { Line = line, X = x, Baseline = baseline });
                    bottom = baseline + line.Descent;
                    previous = line;
                }
                float free = rect.Bottom - bottom;
                bool autoSize = frame.autoSizeMode == AutoSizeMode.Vertical;
                float factor = autoSize
                    ? (frame.autoSizeAnchor == AutoSizeAnchor.Middle ? 0.5f : frame.autoSizeAnchor == AutoSizeAnchor.Bottom ? 1f : 0f)
                    : (frame.verticalAlignment == VerticalAlignment.Middle ? 0.5f : frame.verticalAlignment == VerticalAlignment.Bottom ? 1f : 0f);
                float shift = factor * (autoSize ? free : Math.Max(0f, free));
                foreach (var line in inFrame)
                    line.Baseline += shift;
                placed.AddRange(inFrame);
            }
            return placed;
        }

        private float FirstBaseline(FirstBaselineOffset offset, Line line)
        {
            switch (offset)
            {
                case FirstBaselineOffset.LineHeight:
                    return line.Height;
                case FirstBaselineOffset.EmHeightAscent:
                    return line.EmAscent;
                case FirstBaselineOffset.CapHeight:
                    return _fonts.MeasureHeightAboveBaseline(line.Family, line.Em, "H");
                case FirstBaselineOffset.XHeight:
                    return _fonts.MeasureHeightAboveBaseline(line.Family, line.Em, "x");
                case FirstBaselineOffset.Leading:
                    return line.Paragraph.Style.Leading > 0 ? Points(line.Paragraph.Style.Leading) : line.Height;
                default:
                    return line.Ascent;
            }
        }

        #endregion

        #region Drawing

        private void DrawLine(Line line, float x, float baseline, Graphics graphics, Color[] palette)
        {
            foreach (var piece in line.Pieces)
            {
                DrawPiece(piece, new PointF(x, baseline), 0f, PointF.Empty, graphics, palette);
                x += piece.Advance;
            }
        }

        /// <summary>Draws one piece with its baseline starting at the origin, turned by the angle about the pivot.</summary>
        private void DrawPiece(Piece piece, PointF origin, float angle, PointF pivot, Graphics graphics, Color[] palette)
        {
            if (string.IsNullOrWhiteSpace(piece.Text))
                return;
            TextStyle style = piece.Style;
            origin.Y -= Points(style.BaselineShift) * piece.Em / Points(style.FontSize);
            // The library sizes glyphs by the graphics' resolution; the size is set so the em comes out in pixels of the viewer's.
            var font = _fontRegistry.CreateFont(piece.FontName, piece.Em * 72f / graphics.DpiY, graphics.DpiX, graphics.DpiY);
            using (var text = new PlainText(piece.Text, font, new SolidBrush(palette[style.Color]), origin))
            {
                var transform = new Matrix(style.HorizontalScale, 0, 0, style.VerticalScale, origin.X * (1 - style.HorizontalScale), origin.Y * (1 - style.VerticalScale));
                if (angle != 0f)
                    transform.RotateAt(angle, pivot, MatrixOrder.Append);
                text.Transform = transform;
                if (style.PenColor >= 0)
                    text.Pen = new Pen(palette[style.PenColor], Points(style.PenWidth) * piece.Em / Points(style.FontSize));
                graphics.DrawText(text);
                AddBounds(text.GetBlackBox(_fontRegistry, graphics.DpiX, graphics.DpiY));
            }
        }

        private void AddBounds(RectangleF box)
        {
            if (box.IsEmpty)
                return;
            _bounds = _bounds.IsEmpty ? box : RectangleF.Union(_bounds, box);
        }

        #endregion

        /// <summary>Finds the font of the style, else the first fallback font found, else the default font.</summary>
        private KeyValuePair<string, FontFamily> ResolveFont(TextStyle style)
        {
            foreach (string name in new[] { style.FontName }.Concat(_fallbackFonts).Concat(new[] { DefaultFontName }))
            {
                string libraryName;
                FontFamily family = _fonts.Find(name, out libraryName);
                if (family != null)
                    return new KeyValuePair<string, FontFamily>(libraryName, family);
            }
            throw new ApplicationException(DefaultFontName);
        }

        private static bool SameLook(TextStyle a, TextStyle b)
        {
            return string.Equals(a.FontName, b.FontName, StringComparison.OrdinalIgnoreCase) && a.FontSize == b.FontSize && a.Color == b.Color
                && a.PenColor == b.PenColor && a.PenWidth == b.PenWidth && a.HorizontalScale == b.HorizontalScale && a.VerticalScale == b.VerticalScale
                && a.BaselineShift == b.BaselineShift;
        }

        /// <summary>Gets how far left of the free space a line moves: 0 for left, 0.5 for centre, 1 for right.</summary>
        private static float AlignmentFactor(string alignment)
        {
            switch (alignment)
            {
                case "left":
                    return 0f;
                case "center":
                    return 0.5f;
                case "right":
                    return 1f;
                default:
                    throw new NotSupportedException("The text alignment '" + alignment + "' is not supported by the imaging library's text drawing.");
            }
        }

        private float Points(float points)
        {
            return points * _dpi / 72f;
        }

        private static float Distance(PointF a, PointF b)
        {
            return (float)Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        }

        /// <summary>Gets the point at the distance along the polyline and its direction in degrees; beyond the ends the end segments go on straight.</summary>
        private static PointF PointAt(PointF[] points, float[] lengths, float distance, out float angle)
        {
            int segment = 1;
            while (segment < points.Length - 1 && lengths[segment] < distance)
                segment++;
            PointF a = points[segment - 1], b = points[segment];
            float length = lengths[segment] - lengths[segment - 1];
            float t = length > 0 ? (distance - lengths[segment - 1]) / length : 0f;
            angle = (float)(Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI);
            return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }
    }
}
