using System.Drawing;
using System.Drawing.Text;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    using Bitmap = System.Drawing.Bitmap;
    using Color = System.Drawing.Color;
    using Font = System.Drawing.Font;
    using Graphics = System.Drawing.Graphics;
    using PointF = System.Drawing.PointF;
    using SizeF = System.Drawing.SizeF;
    using SolidBrush = System.Drawing.SolidBrush;

    /// <summary>
    /// What to draw: text, font, size in points, style, color and the resolution of the target.
    /// </summary>
    public class TextRenderData
    {
        public TextRenderData(string text, string fontName, float fontSize, FontStyle fontStyle, Color textColor, float dpi)
            : this(text, fontName, fontSize, fontStyle, textColor, dpi, null)
        {
        }

        /// <param name="stringFormat">Layout of the text; null takes the renderer's own.</param>
        public TextRenderData(string text, string fontName, float fontSize, FontStyle fontStyle, Color textColor, float dpi, StringFormat stringFormat)
        {
            Text = text;
            FontName = fontName;
            FontSize = fontSize;
            FontStyle = fontStyle;
            TextColor = textColor;
            Dpi = dpi;
            StringFormat = stringFormat;
        }

        public string Text { get; private set; }

        public string FontName { get; private set; }

        public float FontSize { get; private set; }

        public FontStyle FontStyle { get; private set; }

        public Color TextColor { get; private set; }

        public float Dpi { get; private set; }

        public StringFormat StringFormat { get; private set; }
    }

    /// <summary>
    /// Measures and draws text with GDI+. Font sizes are in points and are turned into pixels at
    /// the given resolution, so results do not depend on the resolution of the Graphics used.
    /// </summary>
    public class TextRenderer
    {
        /// <summary>
        /// Typographic layout that also measures trailing spaces; the caller disposes it.
        /// </summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        /// <summary>
        /// Size of the text in pixels at the given resolution.
        /// </summary>
        public SizeF MeasureText(string text, string fontName, float fontSize, FontStyle fontStyle, float dpi)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = CreateFont(fontName, fontSize, fontStyle, dpi))
            using (StringFormat format = GetStringFormat())
            {
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                return graphics.MeasureString(text, font, PointF.Empty, format);
            }
        }

        /// <summary>
        /// Draws the text with its top-left corner at the origin of the graphics.
        /// </summary>
        public void DrawText(TextRenderData data, Graphics graphics)
        {
            using (Font font = CreateFont(data.FontName, data.FontSize, data.FontStyle, data.Dpi))
            using (SolidBrush brush = new SolidBrush(data.TextColor))
            using (StringFormat ownFormat = data.StringFormat == null ? GetStringFormat() : null)
            {
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                graphics.DrawString(data.Text, font, brush, PointF.Empty, data.StringFormat ?? ownFormat);
            }
        }

        private static Font CreateFont(string fontName, float fontSize, FontStyle fontStyle, float dpi)
        {
            return new Font(fontName, fontSize * dpi / 72f, fontStyle, GraphicsUnit.Pixel);
        }
    }
}
