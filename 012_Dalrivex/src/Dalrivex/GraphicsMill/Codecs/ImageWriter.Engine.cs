using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    public abstract unsafe partial class ImageWriter
    {
        private Stream _stream;
        private bool _ownsStream;
        private string _engineFormat;

        /// <summary>Creates a writer of the engine format to a stream.</summary>
        private protected ImageWriter(string name, string engineFormat, Stream stream)
            : base(name, false, true, false)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            _engineFormat = engineFormat;
            _stream = stream;
        }

        /// <summary>Creates a writer of the engine format to a file.</summary>
        private protected ImageWriter(string name, string engineFormat, string fileName)
            : base(name, false, true, false)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            _engineFormat = engineFormat;
            try
            {
                _stream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (IOException e)
            {
                throw new MediaProviderException(e.Message, e);
            }
            _ownsStream = true;
        }

        /// <summary>Creates a writer whose encoding is done by the derived class.</summary>
        private protected ImageWriter()
            : this("ImageWriter")
        {
        }

        /// <summary>Creates a writer whose encoding is done by the derived class.</summary>
        private protected ImageWriter(string name)
            : base(name, false, true, false)
        {
        }

        /// <summary>Takes over an encoder block made by a derived writer, writing to the stream.</summary>
        private protected void SetupInternalEncoder(ImagingFramework.ImageEncoder* encoder, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            _pIfwEncoder = (NativeLayouts.IfwEncoder*)encoder;
            _engineFormat = ImagingHelper.EncoderFormat(encoder);
            _stream = stream;
        }

        /// <summary>Takes over an encoder block made by a derived writer, writing to the file.</summary>
        private protected void SetupInternalEncoder(ImagingFramework.ImageEncoder* encoder, string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            _pIfwEncoder = (NativeLayouts.IfwEncoder*)encoder;
            _engineFormat = ImagingHelper.EncoderFormat(encoder);
            try
            {
                _stream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (IOException e)
            {
                throw new MediaProviderException(e.Message, e);
            }
            _ownsStream = true;
        }

        /// <summary>Gets whether the writer is open.</summary>
        public bool IsOpened
        {
            get { return !_isDisposed && _stream != null; }
        }

        /// <summary>Gets whether the writer accepts the pixel format as it is.</summary>
        public override bool IsPixelFormatSupported(PixelFormat format)
        {
            return _engineFormat != null && ImagingFramework.EngineDecoder.CanEncode(_engineFormat, (int)format);
        }

        /// <summary>Gets the quality a JPEG encoder uses.</summary>
        private protected virtual long EncoderQuality
        {
            get { return 75; }
        }

        /// <summary>Gets the EXIF tags the encoder writes with the image, or null for none.</summary>
        private protected virtual IList<Tuple<int, short, byte[]>> EncoderTags
        {
            get { return null; }
        }

        /// <summary>A writer at the end of a pipeline encodes the image, converting it first when its format is not accepted.</summary>
        internal override void Consume(Bitmap image)
        {
            ValidateState();
            if (_engineFormat == null)
                throw new NotSupportedException(string.Format("The imaging engine stand-in cannot encode {0} images.", Name));

            Bitmap source = image;
            if (!IsPixelFormatSupported(image.PixelFormat))
            {
                Transforms.ColorConverter converter = new Transforms.ColorConverter(GetAppropriatePixelFormat(image.PixelFormat));
                source = converter.Process(image);
                converter.Dispose();
            }
            try
            {
                IList<Tuple<int, short, byte[]>> tags = EncoderTags;
                if (tags == null)
                {
                    ImagingFramework.EngineDecoder.Encode(source.EngineBitmap, _engineFormat, _stream, EncoderQuality);
                }
                else
                {
                    using (MemoryStream encoded = new MemoryStream())
                    {
                        ImagingFramework.EngineDecoder.Encode(source.EngineBitmap, _engineFormat, encoded, EncoderQuality);
                        ImagingFramework.ExifSegment.Write(encoded.ToArray(), tags, _stream);
                    }
                }
                _stream.Flush();
            }
            finally
            {
                if (!ReferenceEquals(source, image))
                    source.Dispose();
            }
        }

        /// <summary>A writer inside a pipeline writes the image and passes it on.</summary>
        internal override Bitmap Process(Bitmap image)
        {
            Consume(image);
            return image;
        }

        /// <summary>Closes the writer; a file it opened is closed.</summary>
        public void Close()
        {
            try
            {
                if (_stream != null)
                    Finish(_stream);
            }
            finally
            {
                if (_stream != null && _ownsStream)
                    _stream.Dispose();
                _stream = null;
            }
        }

        /// <summary>Writes what the writer keeps until it is closed; a writer that encodes each image at once keeps nothing.</summary>
        private protected virtual void Finish(Stream stream)
        {
        }

        private void DestroyIImageWriter()
        {
            Close();
            DestroyCometComponent();
        }

        private void DestroyCometComponent()
        {
            _pIfwEncoder = null;
        }
    }

    /// <summary>Writes PNG files.</summary>
    public sealed class PngWriter : ImageWriter
    {
        public PngWriter(Stream stream) : base("PngWriter", "PNG", stream) { }

        public PngWriter(string fileName) : base("PngWriter", "PNG", fileName) { }

        public override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            return format.HasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
        }
    }

    /// <summary>Writes JPEG files.</summary>
    public sealed class JpegWriter : ImageWriter
    {
        private int _quality = 75;

        public JpegWriter(Stream stream) : base("JpegWriter", "JPEG", stream) { }

        public JpegWriter(string fileName) : base("JpegWriter", "JPEG", fileName) { }

        public JpegWriter(Stream stream, int quality) : this(stream) { Quality = quality; }

        public JpegWriter(string fileName, int quality) : this(fileName) { Quality = quality; }

        /// <summary>Gets or sets the quality, from 0 to 100.</summary>
        public int Quality
        {
            get { return _quality; }
            set
            {
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException("quality");
                _quality = value;
            }
        }

        private protected override long EncoderQuality
        {
            get { return _quality; }
        }

        /// <summary>Gets or sets the EXIF tags written into the file, or null for none.</summary>
        public ExifDictionary Exif { get; set; }

        private protected override IList<Tuple<int, short, byte[]>> EncoderTags
        {
            get { return Exif == null || Exif.Count == 0 ? null : ImageReader.EncodeTags(Exif); }
        }

        internal override void Setup(WriterSettings settings)
        {
            JpegSettings jpeg = settings as JpegSettings;
            if (jpeg != null)
            {
                Quality = jpeg.Quality;
                Exif = jpeg.Exif;
            }
        }

        public override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            return PixelFormat.Format24bppRgb;
        }
    }

    /// <summary>Writes GIF files.</summary>
    public sealed class GifWriter : ImageWriter
    {
        public GifWriter(Stream stream) : base("GifWriter", "GIF", stream) { }

        public GifWriter(string fileName) : base("GifWriter", "GIF", fileName) { }

        public override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            return PixelFormat.Format8bppIndexed;
        }
    }

    /// <summary>Writes BMP files.</summary>
    public sealed class BmpWriter : ImageWriter
    {
        public BmpWriter(Stream stream) : base("BmpWriter", "BMP", stream) { }

        public BmpWriter(string fileName) : base("BmpWriter", "BMP", fileName) { }

        public override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            return PixelFormat.Format24bppRgb;
        }
    }

    /// <summary>Writes TIFF files.</summary>
    public sealed class TiffWriter : ImageWriter
    {
        public TiffWriter(Stream stream) : base("TiffWriter", "TIFF", stream) { }

        public TiffWriter(string fileName) : base("TiffWriter", "TIFF", fileName) { }

        /// <summary>Gets or sets the compression of the TIFF data.</summary>
        public CompressionType Compression { get; set; } = CompressionType.None;

        internal override void Setup(WriterSettings settings)
        {
            TiffSettings tiff = settings as TiffSettings;
            if (tiff != null)
                Compression = tiff.Compression;
        }

        public override PixelFormat GetAppropriatePixelFormat(PixelFormat format)
        {
            return format.HasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
        }
    }
}
