using System;
using System.IO;
using System.Drawing.Printing;

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Implements the ability to load a PDF image from a stream or a file.
    /// </summary>
    public sealed class PdfReader : ImageReader
    {
        ColorBitDepth _colorBitDepth;
        long _compressedImageThreshold;
        #region Public constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfReader"/> class.
        /// </summary>
        /// <param name="stream">The stream, from which a PDF image will be loaded.</param>
        public unsafe PdfReader(Stream stream)
            : base("PdfReader")
        {
            _colorBitDepth = ColorBitDepth.Bit8;
            _compressedImageThreshold = 0;
            bool constructed = false;
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }

                // Both single-argument constructors rasterize at 72 DPI on both axes; the app
                // domain id goes to the native decoder.
                SetupInternalDecoder(NativeMethods.CreatePdfDecoder(72, 72, (uint)AppDomain.CurrentDomain.Id), stream);

                _frames = new FrameCollection<PdfFrame>(this);
                constructed = true;
            }
            finally
            {
                // If checks or decoder setup throw, the base is disposed so no native decoder is
                // left open.
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfReader"/> class.
        /// </summary>
        /// <param name="fileName">The filename, from which a PDF image will be loaded.</param>
        public unsafe PdfReader(string fileName)
            : base("PdfReader")
        {
            _colorBitDepth = ColorBitDepth.Bit8;
            _compressedImageThreshold = 0;
            bool constructed = false;

            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }

                SetupInternalDecoder(NativeMethods.CreatePdfDecoder(72, 72, (uint)AppDomain.CurrentDomain.Id), fileName);

                _frames = new FrameCollection<PdfFrame>(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfReader"/> class.
        /// </summary>
        /// <param name="stream">The stream, from which a PDF image will be loaded.</param>
        /// <param name="dpiX">The X resolution of the loaded image.</param>
        /// <param name="dpiY">The Y resolution of the loaded image.</param>
        /// <remarks>
        /// If the <c>dpiX</c> parameter is equal to 0 or negative, or the <c>dpiY</c> parameter is equal to 0 or negative, an <see cref="ArgumentException"/>
        /// exception is thrown.
        /// </remarks>
        public unsafe PdfReader(Stream stream, float dpiX, float dpiY)
            : base("PdfReader")
        {
            _colorBitDepth = ColorBitDepth.Bit8;
            _compressedImageThreshold = 0;
            bool constructed = false;

            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }

                // Resolution must be strictly positive; zero is rejected as well as negatives.
                if (dpiX <= 0)
                {
                    string paramName = "dpiX";
                    throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, paramName);
                }

                if (dpiY <= 0)
                {
                    string paramName = "dpiY";
                    throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, paramName);
                }

                // Resolution is checked before the decoder is created so bad arguments never reach
                // native code.
                SetupInternalDecoder(NativeMethods.CreatePdfDecoder(dpiX, dpiY, (uint)AppDomain.CurrentDomain.Id), stream);

                _frames = new FrameCollection<PdfFrame>(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfReader"/> class.
        /// </summary>
        /// <param name="fileName">The file, from which a PDF image will be loaded.</param>
        /// <param name="dpiX">The X resolution of the loaded image.</param>
        /// <param name="dpiY">The Y resolution of the loaded image.</param>
        /// <remarks>
        /// If the <c>dpiX</c> parameter is equal to 0 or negative, or the <c>dpiY</c> parameter is equal to 0 or negative, an <see cref="ArgumentException"/>
        /// exception is thrown.
        /// </remarks>
        public unsafe PdfReader(string fileName, float dpiX, float dpiY)
            : base("PdfReader")
        {
            _colorBitDepth = ColorBitDepth.Bit8;
            _compressedImageThreshold = 0;
            bool constructed = false;

            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }

                if (dpiX <= 0)
                {
                    string paramName = "dpiX";
                    throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, paramName);
                }

                if (dpiY <= 0)
                {
                    string paramName = "dpiY";
                    throw new ArgumentException(ExceptionMessages.NEGATIVE_RESOLUTION, paramName);
                }

                SetupInternalDecoder(NativeMethods.CreatePdfDecoder(dpiX, dpiY, (uint)AppDomain.CurrentDomain.Id), fileName);

                _frames = new FrameCollection<PdfFrame>(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Provides information about frames of a loaded image. For a PDF image, each PDF page is a frame.
        /// </summary>
        public new FrameCollection<PdfFrame> Frames
        {
            // Each page of the document is one frame in this collection.
            get { return (FrameCollection<PdfFrame>)_frames; }
        }

        /// <summary>
        /// Specifies the rasterizing color depth of the current PDF image.
        /// Default value is ColorBitDepth.Bit8.
        /// </summary>
        public ColorBitDepth ColorBitDepth
        {
            get { return _colorBitDepth; }
        }

        /// <summary>
        /// Specifies the compressed image threshold.
        /// </summary>
        public long CompressedImageThreshold
        {
            get
            {
                return _compressedImageThreshold;
            }
        }
        #endregion Public properties
    }
}
