/*
 * Lays text along a circular arc and turns it into one GraphicsPath outline. The constructors
 * store the brush, centre, bend and stretch setting, and dispose the base object if any check
 * throws. CreateRoundOutline then reads Center, the string, Tracking, _bend and _stretch, and
 * splits the text into lines. It measures each character with GDI+, lets the overridable
 * InitPathText adjust or skip each line, and places every glyph either on a straight row or on a
 * circle. Every path that assigns the bend keeps it within -1..1.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Dalrivex.GraphicsMill.AdvancedDrawing.Art
{
    public class RoundText : ArtText
    {
        // Methods
        public RoundText(string text, Font font, Brush color, float x, float y, float bend)
            : base(text, font)
        {
            // flag turns true only after every check has passed; if a throw leaves it false, the
            // finally block disposes what the base constructor acquired, so a half-built object
            // does not keep it while the exception propagates.
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                // Bend is checked after Brush and Center are already assigned; a value such as 1.5
                // or -1.2 throws, and the finally block then disposes the object.
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Without a bend argument _bend keeps the float default of 0, so the text stays straight
        /// until Bend is set.
        /// </summary>
        public RoundText(string text, Font font, Brush color, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color, PointF center, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this.Center = center;
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, Brush color, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this.Center = center;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Only the brush is taken; Center is not assigned by this overload.
        /// </summary>
        public RoundText(string text, Font font, Brush color)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                if (color == null)
                {
                    throw new ArgumentNullException("color");
                }
                this.Brush = color;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Overloads without a brush skip the null check and do not assign Brush.
        /// </summary>
        public RoundText(string text, Font font, float x, float y, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, float x, float y)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                PointF tmp = new PointF(x, y);
                this.Center = tmp;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, PointF center, float bend)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                if ((bend < -1f) || (bend > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = bend;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        public RoundText(string text, Font font, PointF center)
            : base(text, font)
        {
            bool flag = false;
            try
            {
                this.Center = center;
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }

        /// <summary>
        /// Straight text with no stretch: the bend is written before the try block, and the block
        /// itself only clears _stretch.
        /// </summary>
        public RoundText(string text, Font font)
            : base(text, font)
        {
            this._bend = 0f;
            bool flag = false;
            try
            {
                this._stretch = false;
                flag = true;
            }
            finally
            {
                if (!flag) { base.Dispose(true); }
            }
        }


        // Properties
        public float Bend
        {
            get
            {
                return this._bend;
            }
            set
            {
                // Same closed range as the constructors: 0 keeps lines straight, and 1 or -1 makes
                // the first line's width exactly one circumference.
                if ((value < -1f) || (value > 1f))
                {
                    throw new ArgumentOutOfRangeException("Bend");
                }
                this._bend = value;
            }
        }

        public bool Stretch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._stretch;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._stretch = value;
            }
        }


        /// <summary>
        /// Sets up the layout of one line before it is laid along the arc; a line for which it
        /// returns false is left out.
        /// </summary>
        protected virtual bool InitPathText(PathText text, int lineIndex, StringMeasure stringMeasure)
        {
            // The base version keeps every line and leaves the PathText as it was built from
            // Stretch and Tracking.
            return true;
        }

        /// <summary>
        /// Builds the outline of the lines laid along an arc about Center: a bend of 0 keeps them
        /// straight, 1 or -1 closes the first line into a circle, bulging up or down. Each further
        /// line lies one line height below the previous one.
        /// </summary>
        internal System.Drawing.Drawing2D.GraphicsPath CreateRoundOutline(FontFamily family, System.Drawing.FontStyle style, float emSize, float ascent)
        {
            System.Drawing.Drawing2D.GraphicsPath result = new System.Drawing.Drawing2D.GraphicsPath();
            // Font design units are scaled to pixels; for example, emSize 20 with line spacing
            // 2355 and em height 2048 gives a line height of about 23.0.
            float lineHeight = emSize * family.GetLineSpacing(style) / family.GetEmHeight(style);
            float descent = emSize * family.GetCellDescent(style) / family.GetEmHeight(style);
            // Null text becomes an empty string. CRLF is folded to LF first so Split leaves no
            // stray CR characters, and an empty string still yields one empty line.
            string[] lines = (String ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            // The 1x1 bitmap only supplies a Graphics for measuring; the bitmap, the Graphics and
            // the pixel-unit font are all disposed when the loop ends.
            using (System.Drawing.Bitmap surface = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics measurer = System.Drawing.Graphics.FromImage(surface))
            using (System.Drawing.Font gdiFont = new System.Drawing.Font(family, emSize, style, GraphicsUnit.Pixel))
            {
                // radius is shared across lines: the first line that yields a non-zero value fixes
                // it, and later lines reuse it, so all lines curve about one circle centre.
                float radius = 0f;
                for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                {
                    string line = lines[lineIndex];
                    float[] advances = new float[line.Length];
                    // Each character is measured on its own with GenericTypographic, which leaves
                    // out GDI+ padding, so pair kerning plays no part in the advances.
                    for (int i = 0; i < line.Length; i++)
                        advances[i] = measurer.MeasureString(line[i].ToString(), gdiFont, PointF.Empty, StringFormat.GenericTypographic).Width;

                    // Stretch and Tracking are copied into a fresh PathText so InitPathText can
                    // change them for this line without altering this object's own settings.
                    PathText pathText = new PathText { Stretch = _stretch, Tracking = Tracking };
                    StringMeasure measure = new StringMeasure();
                    // Tracking is in thousandths of an em: tracking 50 at emSize 20 adds
                    // 50*20/1000 = 1 pixel between characters.
                    measure.Width = LineWidth(advances, (float)(Tracking * emSize / 1000.0));
                    measure.Height = lineHeight;
                    measure.Ascender = ascent;
                    measure.Descender = descent;
                    // A false result skips the line, but lineIndex still advances, so the next
                    // line keeps its own offset and a gap of one line height is left.
                    if (!InitPathText(pathText, lineIndex, measure))
                        continue;

                    // Spacing and width are recomputed from pathText.Tracking because InitPathText
                    // may have changed it after the measure was filled.
                    float spacing = (float)(pathText.Tracking * emSize / 1000.0);
                    float width = LineWidth(advances, spacing);
                    float offset = lineIndex * lineHeight;
                    if (lineIndex == 0 || radius == 0f)
                        radius = _bend == 0f || width == 0f ? 0f : width / (float)(Math.Abs(_bend) * 2 * Math.PI);

                    // Starting at -width/2 centres the line on Center.X; spacing is added after
                    // each character, matching the n-1 gaps that LineWidth counts.
                    float x = -width / 2;
                    for (int i = 0; i < line.Length; i++)
                    {
                        // middle is the horizontal centre of this character's cell, measured from
                        // Center along the row or the arc.
                        float middle = x + advances[i] / 2;
                        x += advances[i] + spacing;
                        // Whitespace only advances x; no glyph is added for it.
                        if (char.IsWhiteSpace(line[i]))
                            continue;
                        using (System.Drawing.Drawing2D.GraphicsPath glyph = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            // The glyph's cell is centred on x = 0 with its top at -ascent, so
                            // when ascent is the font's ascent in pixels the baseline passes
                            // through y = 0; that point is what the matrix moves and rotates.
                            glyph.AddString(line[i].ToString(), family, (int)style, emSize, new PointF(-advances[i] / 2, -ascent), StringFormat.GenericTypographic);
                            System.Drawing.Drawing2D.Matrix place = new System.Drawing.Drawing2D.Matrix();
                            // With zero radius (bend 0 or zero width), each glyph is only shifted:
                            // x by middle, y by one line height per line index.
                            if (radius == 0f)
                            {
                                place.Translate(Center.X + middle, Center.Y + offset);
                            }
                            else
                            {
                                // Up-bulging arcs have their circle below Center, down-bulging ones above it;
                                // further lines lie on smaller or larger circles.
                                float sign = _bend > 0 ? 1f : -1f;
                                // At angle 0 this gives py = Center.Y + offset for either sign, so
                                // each further line sits one line height lower at the arc's
                                // middle.
                                float lineRadius = radius - sign * offset;
                                // Arc length over radius gives the angle in radians: middle 25 on
                                // radius 31.83 is about 0.785 (45 degrees), which places a
                                // first-line glyph with positive bend at Center.X + 22.5 and
                                // Center.Y + about 9.3.
                                double angle = middle / radius;
                                float px = Center.X + (float)(lineRadius * Math.Sin(angle));
                                float py = Center.Y + sign * (radius - (float)(lineRadius * Math.Cos(angle)));
                                place.Translate(px, py);
                                // Matrix calls prepend by default, so the rotation, and the scale
                                // below, act on the glyph around its baseline middle before the
                                // translation moves it into place.
                                place.Rotate((float)(sign * angle * 180.0 / Math.PI));
                                // With Stretch, glyphs on inner lines are narrowed and outer ones
                                // widened by lineRadius/radius, for example 0.5 for a line half a
                                // radius inside.
                                if (pathText.Stretch && radius > 0f)
                                    place.Scale(lineRadius / radius, 1f);
                            }
                            glyph.Transform(place);
                            // Passing false for connect keeps each glyph's figures separate from
                            // the previous ones in the result.
                            result.AddPath(glyph, false);
                        }
                    }
                }
            }
            // The path is created fresh on each call and not kept by this object; it is empty when
            // no line yields a glyph.
            return result;
        }

        /// <summary>
        /// Sums the advances and adds spacing for the n-1 gaps between them: advances 10, 12 and 8
        /// with spacing 1 give 32. A single character adds no spacing, and an empty line gives 0.
        /// </summary>
        private static float LineWidth(float[] advances, float spacing)
        {
            float width = 0f;
            foreach (float advance in advances)
                width += advance;
            return advances.Length > 1 ? width + spacing * (advances.Length - 1) : width;
        }

        // Fields
        private float _bend;
        private bool _stretch;
    }
}
