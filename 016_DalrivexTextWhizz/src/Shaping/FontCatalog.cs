using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace Dalrivex.TextWhizz.Shaping
{
    /// <summary>
    /// Finds the font family of a PostScript name the way the imaging library does (fonts added to
    /// the viewer first, then the installed families by name without the style part and spaces), and
    /// measures runs with it.
    /// </summary>
    internal sealed class FontCatalog : IDisposable
    {
        private readonly PrivateFontCollection _collection = new PrivateFontCollection();
        private readonly Dictionary<string, FontFamily> _added = new Dictionary<string, FontFamily>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IntPtr> _memory = new List<IntPtr>();
        private readonly Bitmap _surface = new Bitmap(1, 1);
        private readonly Graphics _measurer;

        public FontCatalog()
        {
            _measurer = Graphics.FromImage(_surface);
        }

        public void Add(string postscriptName, byte[] data)
        {
            if (postscriptName == null || _added.ContainsKey(postscriptName))
                return;
            int before = _collection.Families.Length;
            IntPtr memory = Marshal.AllocCoTaskMem(data.Length);
            Marshal.Copy(data, 0, memory, data.Length);
            _memory.Add(memory);
            _collection.AddMemoryFont(memory, data.Length);
            FontFamily[] families = _collection.Families;
            if (families.Length > before)
                _added[postscriptName] = families[families.Length - 1];
        }

        /// <summary>
        /// Gets the family of the PostScript name, or null when neither an added nor an installed font
        /// has it, and the name the imaging library is to find it by: the PostScript name, whose style
        /// part (Bold, Italic, Oblique) the library draws with. An added font that is installed too is
        /// found as the installed family, as the library finds it: libgdiplus gives no metrics for
        /// fonts added from memory.
        /// </summary>
        public FontFamily Find(string postscriptName, out string libraryName)
        {
            libraryName = postscriptName;
            if (string.IsNullOrEmpty(postscriptName))
                return null;
            FontFamily family;
            if (_added.TryGetValue(postscriptName, out family))
                return FindInstalled(family.Name) ?? family;
            return FindInstalled(postscriptName.Split('-')[0]);
        }

        /// <summary>Gets the bold and italic style the style part of the PostScript name gives, as the imaging library reads it.</summary>
        public static FontStyle Style(string postscriptName)
        {
            FontStyle style = FontStyle.Regular;
            int dash = postscriptName == null ? -1 : postscriptName.IndexOf('-');
            if (dash < 0)
                return style;
            string part = postscriptName.Substring(dash + 1);
            if (part.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0)
                style |= FontStyle.Bold;
            if (part.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || part.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0)
                style |= FontStyle.Italic;
            return style;
        }

        private static FontFamily FindInstalled(string name)
        {
            foreach (FontFamily installed in FontFamily.Families)
            {
                if (string.Equals(installed.Name, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(installed.Name.Replace(" ", string.Empty), name, StringComparison.OrdinalIgnoreCase))
                    return installed;
            }
            return null;
        }

        /// <summary>Gets the advance width of the text in pixels in the style, trailing spaces included.</summary>
        public float MeasureAdvance(FontFamily family, FontStyle style, float emPixels, string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0f;
            using (Font font = new Font(family, emPixels, style, GraphicsUnit.Pixel))
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                return _measurer.MeasureString(text, font, PointF.Empty, format).Width;
            }
        }

        /// <summary>Gets the height of the glyphs of the text above the baseline, in pixels.</summary>
        public float MeasureHeightAboveBaseline(FontFamily family, float emPixels, string text)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddString(text, family, (int)FontStyle.Regular, emPixels, PointF.Empty, StringFormat.GenericTypographic);
                if (path.PointCount == 0)
                    return 0f;
                float ascent = emPixels * family.GetCellAscent(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
                return ascent - path.GetBounds().Top;
            }
        }

        public void Dispose()
        {
            _measurer.Dispose();
            _surface.Dispose();
            _collection.Dispose();
            foreach (IntPtr memory in _memory)
                Marshal.FreeCoTaskMem(memory);
            _memory.Clear();
        }
    }
}
