/*
 * Holds the options of a PDF image writer and offers a family of AddPage overloads. The options
 * are quality, document-information strings, text output mode, metadata and a printing flag. Every
 * AddPage overload forwards to either a six-argument or a ten-argument AddPage after filling in
 * defaults. Overloads without resolution pass 72 dpi, those without color or profile pass null,
 * and those without an art box pass a RectangleF? with no value. InitProperties gives the options
 * their starting values, and Setup copies compression, quality and the printing flag from
 * PDF-format settings.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    using Dalrivex.GraphicsMill;
    using Dalrivex.GraphicsMill.AdvancedDrawing;
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    public sealed partial class PdfWriter : ImageWriter
    {
        /// <summary>
        /// Kept in 0..100 by the Quality setter and by Setup; InitProperties starts it at 85.
        /// </summary>
        private int _quality;
        private string _title;
        private string _author;
        private string _subject;
        private string _creator;
        private string _keywords;
        private PdfTextOutputMode _textOutputMode;
        /// <summary>
        /// Readable only through the read-only Metadata property; none of the code here assigns it.
        /// </summary>
        private string _metadata;
        /// <summary>
        /// False after InitProperties, and changed only through IsPrintingEnabled or Setup.
        /// </summary>
        private bool _enablePrinting;

        /// <summary>
        /// The U1 marshalling attributes tell interop to marshal the bool as a single byte.
        /// </summary>
        public bool IsPrintingEnabled { [return: MarshalAs(UnmanagedType.U1)] get => this._enablePrinting; [param: MarshalAs(UnmanagedType.U1)] set => this._enablePrinting = value; }

        /// <summary>
        /// Values outside 0..100 throw and leave the stored quality unchanged; the exception names
        /// the parameter "quality" in lower case.
        /// </summary>
        public int Quality
        {
            get => this._quality;
            set
            {
                if ((value < 0) || (value > 100))
                {
                    throw new ArgumentOutOfRangeException("quality");
                }
                this._quality = value;
            }
        }

        /// <summary>
        /// The document-information strings; InitProperties sets them to empty strings, so they
        /// start out non-null.
        /// </summary>
        public string Title
        {
            get => this._title;
            set => this._title = value;
        }

        /// <summary>
        /// Like Title, this setter stores any value, including null, without checks.
        /// </summary>
        public string Author
        {
            get => this._author;
            set => this._author = value;
        }

        public string Subject
        {
            get => this._subject;
            set => this._subject = value;
        }

        public string Creator
        {
            get => this._creator;
            set => this._creator = value;
        }

        public string Keywords
        {
            get => this._keywords;
            set => this._keywords = value;
        }

        public string Metadata =>
            this._metadata;

        /// <summary>
        /// Acts only when settings.Format is Pdf, and casts the settings to PdfSettings on that
        /// basis. Compression goes through the Compression property before quality is
        /// range-checked. A bad quality such as -5 therefore throws after compression has changed
        /// but before the printing flag is copied.
        /// </summary>
        internal sealed override void Setup(WriterSettings settings)
        {
            if (settings.Format == FileFormat.Pdf)
            {
                PdfSettings settings2 = (PdfSettings) settings;
                this.Compression = settings2.Compression;
                int quality = settings2.Quality;
                if ((quality < 0) || (quality > 100))
                {
                    throw new ArgumentOutOfRangeException("quality");
                }
                this._quality = quality;
                this._enablePrinting = settings2.IsPrintingEnabled;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same mapping as the EPS writer. Grayscale becomes 8-bit grayscale, Cmyk becomes
        /// 32-bit CMYK, and every other color space becomes 24-bit RGB. For example, a 48-bit RGB
        /// input returns Format24bppRgb.
        /// </summary>
        public sealed override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            if (format.ColorSpace == Dalrivex.GraphicsMill.ColorSpace.Grayscale)
            {
                PixelFormat format1 = PixelFormatEnum.Format8bppGrayscale;
                GC.KeepAlive(this);
                return format1;
            }
            if (format.ColorSpace == Dalrivex.GraphicsMill.ColorSpace.Cmyk)
            {
                PixelFormat format2 = PixelFormatEnum.Format32bppCmyk;
                GC.KeepAlive(this);
                return format2;
            }
            PixelFormat format3 = PixelFormatEnum.Format24bppRgb;
            GC.KeepAlive(this);
            return format3;
        }

        /// <summary>
        /// Wraps artBox in a RectangleF? that always has a value and forwards everything to the
        /// ten-argument overload. The seven overloads that follow differ only in passing null for
        /// color or profile and in fixing dpi at 72.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, dpiX, dpiY, color, profile, cropBox, trimBox, bleedBox, nullable);
            // Keeps this writer reachable until the forwarded call has returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same as above, with null passed as the profile.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, dpiX, dpiY, color, null, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same as above, with null passed as the color.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, dpiX, dpiY, null, profile, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        public void AddPage(float width, float height, float dpiX, float dpiY, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, dpiX, dpiY, null, null, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Without resolution arguments, both dpi values are fixed at 72.
        /// </summary>
        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, 72f, 72f, color, profile, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, 72f, 72f, color, null, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        public void AddPage(float width, float height, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, 72f, 72f, null, profile, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        public void AddPage(float width, float height, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF artBox)
        {
            RectangleF? nullable = new RectangleF?(artBox);
            this.AddPage(width, height, 72f, 72f, null, null, cropBox, trimBox, bleedBox, nullable);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes an art box with no value. The overloads above always pass one whose HasValue is
        /// true, even when the caller gives RectangleF.Empty.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, dpiX, dpiY, color, profile, cropBox, trimBox, bleedBox, artBox);
        }

        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, dpiX, dpiY, color, null, cropBox, trimBox, bleedBox, artBox);
        }

        public void AddPage(float width, float height, float dpiX, float dpiY, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, dpiX, dpiY, null, profile, cropBox, trimBox, bleedBox, artBox);
        }

        /// <summary>
        /// Passes null for both color and profile, along with the three boxes.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, dpiX, dpiY, null, null, cropBox, trimBox, bleedBox, artBox);
        }

        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, 72f, 72f, color, profile, cropBox, trimBox, bleedBox, artBox);
        }

        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, 72f, 72f, color, null, cropBox, trimBox, bleedBox, artBox);
        }

        public void AddPage(float width, float height, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, 72f, 72f, null, profile, cropBox, trimBox, bleedBox, artBox);
        }

        /// <summary>
        /// Uses 72 dpi, no color, no profile and no art box; only the crop, trim and bleed boxes
        /// are given.
        /// </summary>
        public void AddPage(float width, float height, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox)
        {
            RectangleF? artBox = null;
            this.AddPage(width, height, 72f, 72f, null, null, cropBox, trimBox, bleedBox, artBox);
        }

        /// <summary>
        /// Pages without any boxes go to the six-argument overload; this one passes null as the
        /// profile.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color)
        {
            this.AddPage(width, height, dpiX, dpiY, color, null);
        }

        public void AddPage(float width, float height, float dpiX, float dpiY, ColorProfile profile)
        {
            this.AddPage(width, height, dpiX, dpiY, null, profile);
        }

        /// <summary>
        /// Passes null for both color and profile.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY)
        {
            this.AddPage(width, height, dpiX, dpiY, null, null);
        }

        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color, ColorProfile profile)
        {
            this.AddPage(width, height, 72f, 72f, color, profile);
        }

        public void AddPage(float width, float height, Dalrivex.GraphicsMill.Color color)
        {
            this.AddPage(width, height, 72f, 72f, color, null);
        }

        public void AddPage(float width, float height, ColorProfile profile)
        {
            this.AddPage(width, height, 72f, 72f, null, profile);
        }

        /// <summary>
        /// The simplest form: size only, 72 dpi on both axes, with neither color nor profile.
        /// </summary>
        public void AddPage(float width, float height)
        {
            this.AddPage(width, height, 72f, 72f, null, null);
        }

        /// <summary>
        /// Builds a new Graphics around this writer on every call.
        /// </summary>
        public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics GetGraphics() =>
            new Dalrivex.GraphicsMill.AdvancedDrawing.Graphics(this);


        /// <summary>
        /// No validation, so any PdfTextOutputMode value is stored as given, including an undefined
        /// numeric one.
        /// </summary>
        public PdfTextOutputMode TextOutputMode
        {
            get => this._textOutputMode;
            set => this._textOutputMode = value;
        }

        /// <summary>
        /// Without this call the strings would be null, quality 0 and the text mode the enum's zero
        /// value, so it has to run before the properties are relied on. Compression is set through
        /// its property rather than through a field.
        /// </summary>
        private void InitProperties()
        {
            this._enablePrinting = false;
            this.Compression = CompressionType.Zip;
            this._quality = 0x55;
            // Text is written as vector paths unless TextOutputMode is changed afterwards.
            this._textOutputMode = PdfTextOutputMode.VectorPath;
            this._title = string.Empty;
            this._author = string.Empty;
            this._subject = string.Empty;
            this._creator = string.Empty;
            this._keywords = string.Empty;
        }
    }
}
