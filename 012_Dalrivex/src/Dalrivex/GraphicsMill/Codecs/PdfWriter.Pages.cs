using System;
using System.Drawing;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class PdfWriter
    {
        private CompressionType _compression;
        private OutputIntent _outputIntent;

        /// <summary>Creates a writer whose document is produced by the engine without a stream of its own.</summary>
        public PdfWriter()
            : base("PdfWriter")
        {
            InitProperties();
        }

        public PdfWriter(Stream stream)
            : base("PdfWriter", "PDF", stream)
        {
            InitProperties();
        }

        public PdfWriter(string fileName)
            : base("PdfWriter", "PDF", fileName)
        {
            InitProperties();
        }

        public PdfWriter(string fileName, OutputIntent outputIntent)
            : this(fileName)
        {
            _outputIntent = outputIntent;
        }

        public PdfWriter(Stream stream, OutputIntent outputIntent)
            : this(stream)
        {
            _outputIntent = outputIntent;
        }

        /// <summary>Gets or sets the compression of the raster images of the document.</summary>
        public CompressionType Compression
        {
            get { return _compression; }
            set { _compression = value; }
        }

        /// <summary>Gets the output intent of the document.</summary>
        public OutputIntent OutputIntent
        {
            get { return _outputIntent; }
        }

        private readonly ImagingFramework.EnginePdfDocument _document = new ImagingFramework.EnginePdfDocument();
        private Bitmap _page;

        /// <summary>Gets the page being drawn, or null before the first page.</summary>
        internal Bitmap Page
        {
            get { return _page; }
        }

        /// <summary>
        /// Starts a page of the size in pixels at the resolution, filled with the background (none
        /// is transparent); what the page's graphics draw is drawn at the page's resolution. The
        /// engine's PDF encoder writes each page as its pixels, with no boxes of its own.
        /// </summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF? artBox)
        {
            ValidateState();
            AddPendingPage();
            Dalrivex.GraphicsMill.Color background = color == null ? RgbColor.Transparent : color.Convert(PixelFormat.Format32bppArgb);
            _page = new Bitmap(Math.Max(1, (int)Math.Round(width)), Math.Max(1, (int)Math.Round(height)), PixelFormat.Format32bppArgb, background);
            _page.DpiX = dpiX;
            _page.DpiY = dpiY;
        }

        /// <summary>A writer at the end of a pipeline adds a page holding the image, of its size and resolution.</summary>
        internal override void Consume(Bitmap image)
        {
            ValidateState();
            AddPendingPage();
            PixelFormat format = image.PixelFormat.HasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            if (image.PixelFormat == format)
            {
                _document.AddPage(image.EngineBitmap);
                return;
            }
            using (Bitmap page = new Transforms.ColorConverter(format).Process(image))
                _document.AddPage(page.EngineBitmap);
        }

        private void AddPendingPage()
        {
            if (_page == null)
                return;
            _document.AddPage(_page.EngineBitmap);
            _page.Dispose();
            _page = null;
        }

        /// <summary>Writes the document, with its pages and information, when the writer is closed.</summary>
        private protected override void Finish(Stream stream)
        {
            AddPendingPage();
            _document.SetInfo(Title, Author, Subject, Creator, Keywords);
            _document.Save(stream);
        }

        /// <summary>Starts a page of the size, resolution and background, with no boxes.</summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile)
        {
            RectangleF page = new RectangleF(0, 0, width, height);
            this.AddPage(width, height, dpiX, dpiY, color, profile, page, page, page, (RectangleF?)null);
        }
    }
}
