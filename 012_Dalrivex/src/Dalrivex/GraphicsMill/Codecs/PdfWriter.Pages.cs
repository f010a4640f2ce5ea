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

        /// <summary>Starts a page of the size, resolution, background and boxes; pages are laid out by the engine's PDF encoder.</summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile, RectangleF cropBox, RectangleF trimBox, RectangleF bleedBox, RectangleF? artBox)
        {
            ValidateState();
            throw new NotSupportedException("The imaging engine stand-in cannot encode PDF documents.");
        }

        /// <summary>Starts a page of the size, resolution and background, with no boxes.</summary>
        public void AddPage(float width, float height, float dpiX, float dpiY, Dalrivex.GraphicsMill.Color color, ColorProfile profile)
        {
            RectangleF page = new RectangleF(0, 0, width, height);
            this.AddPage(width, height, dpiX, dpiY, color, profile, page, page, page, (RectangleF?)null);
        }
    }
}
