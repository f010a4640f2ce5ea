using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>Base class of the readers: opens an image file through a decoder and hands its frames to a pipeline.</summary>
    public abstract unsafe partial class ImageReader : PipelineElement, IImageParams
    {
        private protected ImagingFramework.ImageDecoder* _pIfwDecoder;
        private protected FrameCollectionBase _frames;
        private Stream _ownStream;

        /// <summary>The interface of a decoder restored by deserialization; null for a reader that opens its own decoder.</summary>
        private protected void* _internalInterface;
        private FileFormat _fileFormat;

        protected ImageReader(string name)
            : base(name, true, false, true)
        {
        }

        /// <summary>Gets or sets whether disposing the reader closes the file it opened; true by default.</summary>
        public bool CloseOnDispose { get; set; } = true;

        /// <summary>Gets a pipeline that starts with the reader.</summary>
        public static implicit operator Pipeline(ImageReader reader)
        {
            return reader == null ? null : new Pipeline(reader);
        }

        /// <summary>Creates a reader for the image data of the stream.</summary>
        public static ImageReader Create(Stream stream)
        {
            return CodecsRegistry.CreateReader(stream);
        }

        /// <summary>Creates a reader for the image file.</summary>
        public static ImageReader Create(string fileName)
        {
            return CodecsRegistry.CreateReader(fileName);
        }

        /// <summary>Recognizes the format of the image data of the stream; the stream position is kept.</summary>
        public static FileFormat RecognizeFormat(Stream stream)
        {
            return CodecsRegistry.RecognizeFormat(stream);
        }

        /// <summary>Recognizes the format of the image file.</summary>
        public static FileFormat RecognizeFormat(string fileName)
        {
            using (Stream stream = CodecsRegistry.OpenRead(fileName))
            {
                return CodecsRegistry.RecognizeFormat(stream);
            }
        }

        internal void SetupInternalDecoder(ImagingFramework.ImageDecoder* decoder)
        {
            if (decoder == null)
                throw new InvalidSourceException(ExceptionMessages.INTERNAL_DECODER_ABSENT);
            _pIfwDecoder = decoder;
        }

        internal void SetupInternalDecoder(ImagingFramework.ImageDecoder* decoder, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            SetupInternalDecoder(decoder);
            Open(() => ImagingHelper.ImageDecoder_Open(_pIfwDecoder, stream));
        }

        internal void SetupInternalDecoder(ImagingFramework.ImageDecoder* decoder, string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            SetupInternalDecoder(decoder);
            _ownStream = CodecsRegistry.OpenRead(fileName);
            Open(() => ImagingHelper.ImageDecoder_Open(_pIfwDecoder, _ownStream));
        }

        private void Open(Action open)
        {
            try
            {
                open();
            }
            catch (InvalidDataException e)
            {
                throw new MediaCorruptedException(e.Message, e);
            }
        }

        private ImagingFramework.EngineDecoder Decoder
        {
            get
            {
                ValidateState();
                return ImagingHelper.Decoder(_pIfwDecoder);
            }
        }

        /// <summary>Gets whether the reader is open.</summary>
        public bool IsOpened
        {
            get { return !_isDisposed && _pIfwDecoder != null; }
        }

        internal int FrameCount
        {
            get { return Decoder.FrameCount; }
        }

        internal ImagingFramework.EngineBitmap ReadFrame(int index)
        {
            try
            {
                return Decoder.ReadFrame(index);
            }
            catch (ArgumentException e)
            {
                throw new MediaCorruptedException(e.Message, e);
            }
        }

        /// <summary>Gets the format of the file.</summary>
        public FileFormat FileFormat
        {
            get { return _fileFormat; }
            internal set { _fileFormat = value; }
        }

        private Frame FirstFrame
        {
            get
            {
                if (_frames == null)
                    _frames = new FrameCollectionBase(this);
                return _frames.GetFrame(0);
            }
        }

        public virtual int Width
        {
            get { return FirstFrame.Width; }
        }

        public virtual int Height
        {
            get { return FirstFrame.Height; }
        }

        public virtual PixelFormat PixelFormat
        {
            get { return FirstFrame.PixelFormat; }
        }

        public virtual float DpiX
        {
            get { return FirstFrame.DpiX; }
        }

        public virtual float DpiY
        {
            get { return FirstFrame.DpiY; }
        }

        public virtual ColorProfile ColorProfile
        {
            get { return FirstFrame.ColorProfile; }
        }

        public virtual ColorPalette Palette
        {
            get { return FirstFrame.Palette; }
        }

        public virtual Ink Ink
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the EXIF tags of the file, keyed as the ExifDictionary constants are (0xF0000000 with
        /// the directory and the tag id: Orientation is 0xF0000112): text as strings, integers as
        /// numbers, rationals as doubles, several values as arrays, other types as their bytes.
        /// </summary>
        public ExifDictionary Exif
        {
            get
            {
                ExifDictionary exif = new ExifDictionary();
                foreach (Tuple<int, short, byte[]> tag in Decoder.GetTags())
                {
                    long key = ExifKeyBase | (uint)tag.Item1;
                    object value = DecodeTag(tag.Item2, tag.Item3);
                    if (value != null && !exif.Contains(key))
                        exif.Add(key, value);
                }
                return exif;
            }
        }

        private const long ExifKeyBase = 0xF0000000L;

        /// <summary>
        /// Gets the tags of an EXIF dictionary as the engine writes them: directory and tag id, TIFF
        /// type and little-endian value bytes. Strings are written as text, bytes as undefined
        /// data, unsigned 16-bit numbers as shorts, other integers as longs, fractions as rationals.
        /// </summary>
        internal static List<Tuple<int, short, byte[]>> EncodeTags(ExifDictionary exif)
        {
            List<Tuple<int, short, byte[]>> tags = new List<Tuple<int, short, byte[]>>();
            foreach (object key in exif.Keys)
            {
                object value = exif[key];
                object[] values = value as object[] ?? new object[] { value };
                if (values.Length == 0 || values[0] == null)
                    continue;
                object first = values[0];
                short type;
                List<byte> bytes = new List<byte>();
                if (first is string)
                {
                    type = 2;
                    bytes.AddRange(System.Text.Encoding.ASCII.GetBytes((string)first + "\0"));
                }
                else if (first is byte[])
                {
                    type = 7;
                    bytes.AddRange((byte[])first);
                }
                else if (first is ushort || first is byte)
                {
                    type = 3;
                    foreach (object item in values)
                        bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt16(item)));
                }
                else if (first is double || first is float || first is decimal)
                {
                    bool signed = Array.Exists(values, item => Convert.ToDouble(item) < 0);
                    type = (short)(signed ? 10 : 5);
                    foreach (object item in values)
                    {
                        double number = Convert.ToDouble(item);
                        uint denominator = 1;
                        while (denominator < 100000 && Math.Abs(number * denominator - Math.Round(number * denominator)) > 1e-6)
                            denominator *= 10;
                        bytes.AddRange(signed ? BitConverter.GetBytes((int)Math.Round(number * denominator)) : BitConverter.GetBytes((uint)Math.Round(number * denominator)));
                        bytes.AddRange(BitConverter.GetBytes(denominator));
                    }
                }
                else
                {
                    bool signed = Array.Exists(values, item => Convert.ToInt64(item) < 0);
                    type = (short)(signed ? 9 : 4);
                    foreach (object item in values)
                        bytes.AddRange(signed ? BitConverter.GetBytes(Convert.ToInt32(item)) : BitConverter.GetBytes(Convert.ToUInt32(item)));
                }
                tags.Add(Tuple.Create((int)(Convert.ToInt64(key) & ~ExifKeyBase), type, bytes.ToArray()));
            }
            return tags;
        }

        private static object DecodeTag(short type, byte[] bytes)
        {
            switch (type)
            {
                case 2:
                    return System.Text.Encoding.ASCII.GetString(bytes).TrimEnd('\0');
                case 3:
                    return Values(bytes.Length / 2, i => (object)BitConverter.ToUInt16(bytes, i * 2));
                case 4:
                    return Values(bytes.Length / 4, i => (object)BitConverter.ToUInt32(bytes, i * 4));
                case 9:
                    return Values(bytes.Length / 4, i => (object)BitConverter.ToInt32(bytes, i * 4));
                case 5:
                    return Values(bytes.Length / 8, i => (object)((double)BitConverter.ToUInt32(bytes, i * 8) / Math.Max(1u, BitConverter.ToUInt32(bytes, i * 8 + 4))));
                case 10:
                    return Values(bytes.Length / 8, i => (object)((double)BitConverter.ToInt32(bytes, i * 8) / (BitConverter.ToInt32(bytes, i * 8 + 4) == 0 ? 1 : BitConverter.ToInt32(bytes, i * 8 + 4))));
                default:
                    return bytes;
            }
        }

        private static object Values(int count, Func<int, object> read)
        {
            if (count == 1)
                return read(0);
            object[] values = new object[count];
            for (int i = 0; i < count; i++)
                values[i] = read(i);
            return values;
        }

        /// <summary>Gets the frames of the file.</summary>
        public FrameCollectionBase Frames
        {
            get { return _frames ?? (_frames = new FrameCollectionBase(this)); }
        }

        /// <summary>A reader starts a pipeline with its first frame.</summary>
        internal override Bitmap Produce()
        {
            return FirstFrame.GetBitmap();
        }

        /// <summary>Closes the reader and its file.</summary>
        public void Close()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (_pIfwDecoder != null)
            {
                ImagingHelper.ImageDecoder_Delete(_pIfwDecoder);
                _pIfwDecoder = null;
            }
            if (_ownStream != null)
            {
                if (CloseOnDispose)
                    _ownStream.Dispose();
                _ownStream = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads JPEG files.</summary>
    public sealed unsafe class JpegReader : ImageReader
    {
        public JpegReader(Stream stream) : base("JpegReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("JPEG"), stream); _frames = new FrameCollectionBase(this); }

        public JpegReader(string fileName) : base("JpegReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("JPEG"), fileName); _frames = new FrameCollectionBase(this); }
    }

    /// <summary>Reads GIF files.</summary>
    public sealed unsafe class GifReader : ImageReader
    {
        public GifReader(Stream stream) : base("GifReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("GIF"), stream); _frames = new FrameCollectionBase(this); }

        public GifReader(string fileName) : base("GifReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("GIF"), fileName); _frames = new FrameCollectionBase(this); }
    }

    /// <summary>Reads TIFF files.</summary>
    public sealed unsafe class TiffReader : ImageReader
    {
        public TiffReader(Stream stream) : base("TiffReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("TIFF"), stream); _frames = new FrameCollection<TiffFrame>(this); }

        public TiffReader(string fileName) : base("TiffReader") { SetupInternalDecoder(ImagingHelper.NewDecoder("TIFF"), fileName); _frames = new FrameCollection<TiffFrame>(this); }

        public new FrameCollection<TiffFrame> Frames
        {
            get { return (FrameCollection<TiffFrame>)_frames; }
        }
    }
}
