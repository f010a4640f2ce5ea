/*
 * Writes EPS output to a stream or a file through a natively allocated encoder, and holds the
 * compression, quality and alpha-threshold options plus an Adobe resource dictionary. Each
 * constructor follows the same steps. It checks its arguments, reserves a raw block with
 * Module.New, builds the encoder in that block for the current AppDomain's context, and hands it
 * to the base class with SetupInternalEncoder. Only after that does it store the option defaults.
 * If anything throws, the outer catch calls base.Dispose(true) before rethrowing. After
 * construction, Setup can overwrite compression and quality from EPS-format settings.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    using Dalrivex.GraphicsMill;
    using Dalrivex.GraphicsMill.AdvancedDrawing;
    using System;
    using System.IO;

    public sealed class EpsWriter : ImageWriter
    {
        /// <summary>
        /// Kept in 0..100 by both the Quality setter and Setup; every constructor starts it at
        /// 0x55, which is 85.
        /// </summary>
        private int _quality;
        /// <summary>
        /// Only Jpeg, Zip or None are ever stored here, because the Compression setter and Setup
        /// both reject every other value; the constructors start it at Zip.
        /// </summary>
        private CompressionType _compression;
        /// <summary>
        /// A fraction in 0..1 inclusive; the constructors start it at 0.5.
        /// </summary>
        private float _alphaThreshold;
        /// <summary>
        /// No constructor assigns this field, so it is null until the AdobeResources setter is
        /// called.
        /// </summary>
        private AdobeResourceDictionary _adobeResources;

        /// <summary>
        /// Stream constructor with explicit size and resolution. Every argument is checked before
        /// any native memory is reserved, so a bad width, for example 0, throws before New runs.
        /// That exception still passes through the outer catch, which calls base.Dispose(true)
        /// first.
        /// </summary>
        public unsafe EpsWriter(Stream stream, int width, int height, float dpiX, float dpiY)
        {
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }
                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException("width");
                }
                if (height <= 0)
                {
                    throw new ArgumentOutOfRangeException("height");
                }
                if (dpiX <= 0f)
                {
                    throw new ArgumentOutOfRangeException("dpiX");
                }
                if (dpiY <= 0f)
                {
                    throw new ArgumentOutOfRangeException("dpiY");
                }
                // The raw block is 0x1C8 bytes, and the same size is passed to Delete when
                // construction fails, so the two constants must be changed together.
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                // This inner try guards only the native construction: if GetContextId or
                // ConstructEpsEncoder throws, the raw block is freed here and the exception goes
                // on to the outer catch.
                try
                {
                    // When New returns null, construction is skipped and encoder stays null.
                    if (encoderBlock != null)
                    {
                        // The encoder receives a context looked up from the current AppDomain's
                        // id.
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, (uint) width, (uint) height, dpiX, dpiY, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                // The base writer takes the encoder together with the stream, and the option
                // defaults below are set only once this call returns without throwing.
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, stream);
                // These defaults are the same in every constructor: Zip compression, quality 85
                // and alpha threshold 0.5.
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Same steps as the stream constructor above, but it checks a file name and passes it to
        /// SetupInternalEncoder instead of a stream.
        /// </summary>
        public unsafe EpsWriter(string fileName, int width, int height, float dpiX, float dpiY)
        {
            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }
                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException("width");
                }
                if (height <= 0)
                {
                    throw new ArgumentOutOfRangeException("height");
                }
                if (dpiX <= 0f)
                {
                    throw new ArgumentOutOfRangeException("dpiX");
                }
                if (dpiY <= 0f)
                {
                    throw new ArgumentOutOfRangeException("dpiY");
                }
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                try
                {
                    if (encoderBlock != null)
                    {
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, (uint) width, (uint) height, dpiX, dpiY, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, fileName);
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Takes no resolution, so the encoder is built with 72 dpi on both axes; width and height
        /// are still required to be above zero.
        /// </summary>
        public unsafe EpsWriter(Stream stream, int width, int height)
        {
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }
                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException("width");
                }
                if (height <= 0)
                {
                    throw new ArgumentOutOfRangeException("height");
                }
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                try
                {
                    if (encoderBlock != null)
                    {
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, (uint) width, (uint) height, 72.0, 72.0, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, stream);
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// File-name form of the constructor above: size is checked, and resolution is fixed at 72
        /// dpi on both axes.
        /// </summary>
        public unsafe EpsWriter(string fileName, int width, int height)
        {
            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }
                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException("width");
                }
                if (height <= 0)
                {
                    throw new ArgumentOutOfRangeException("height");
                }
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                try
                {
                    if (encoderBlock != null)
                    {
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, (uint) width, (uint) height, 72.0, 72.0, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, fileName);
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Takes only a stream and checks nothing but null. The encoder is built with width and
        /// height 0 and 72 dpi on both axes.
        /// </summary>
        public unsafe EpsWriter(Stream stream)
        {
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                try
                {
                    if (encoderBlock != null)
                    {
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        // Width and height of 0 are passed here, even though the sized
                        // constructors reject values of 0 or below.
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, 0, 0, 72.0, 72.0, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, stream);
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// File-name form of the stream-only constructor: size 0 by 0 and 72 dpi, with only the
        /// null check on the name.
        /// </summary>
        public unsafe EpsWriter(string fileName)
        {
            try
            {
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }
                ImagingFramework.EpsEncoder* encoderBlock = (ImagingFramework.EpsEncoder*) Dalrivex.GraphicsMill.Module.New(0x1C8uL);
                ImagingFramework.EpsEncoder* encoder;
                try
                {
                    if (encoderBlock != null)
                    {
                        ImagingFramework.ContextId contextId = Dalrivex.GraphicsMill.Module.GetContextId((uint) AppDomain.CurrentDomain.Id);
                        encoder = Dalrivex.GraphicsMill.Module.ConstructEpsEncoder(encoderBlock, 0, 0, 72.0, 72.0, contextId);
                    }
                    else
                    {
                        encoder = null;
                    }
                }
                catch
                {
                    Dalrivex.GraphicsMill.Module.Delete(encoderBlock, 0x1C8uL);
                    throw;
                }
                base.SetupInternalEncoder((ImagingFramework.ImageEncoder*) encoder, fileName);
                this._compression = CompressionType.Zip;
                this._quality = 0x55;
                this._alphaThreshold = 0.5f;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Both ends of 0..100 are allowed. A value such as 101 or -1 throws
        /// ArgumentOutOfRangeException, and the stored quality keeps its old value.
        /// </summary>
        public int Quality
        {
            get => 
                this._quality;
            set
            {
                if ((value < 0) || (value > 100))
                {
                    throw new ArgumentOutOfRangeException("Quality");
                }
                this._quality = value;
            }
        }

        /// <summary>
        /// Any CompressionType other than Jpeg, Zip or None throws ArgumentException, and the
        /// previous compression stays in place.
        /// </summary>
        public CompressionType Compression
        {
            get => 
                this._compression;
            set
            {
                CompressionType type = value;
                switch (type)
                {
                    case CompressionType.Jpeg:
                    case CompressionType.Zip:
                    case CompressionType.None:
                        this._compression = value;
                        return;

                    default:
                        throw new ArgumentException("Compression");
                }
            }
        }

        /// <summary>
        /// Both limits are inclusive, so 0 and 1 are accepted while 1.5 throws and leaves the
        /// stored threshold unchanged.
        /// </summary>
        public float AlphaThreshold
        {
            get => 
                this._alphaThreshold;
            set
            {
                if ((value < 0f) || (value > 1f))
                {
                    throw new ArgumentOutOfRangeException("AlphaThreshold");
                }
                this._alphaThreshold = value;
            }
        }

        /// <summary>
        /// Acts only when settings.Format is Eps; any other format leaves the writer untouched. The
        /// settings object is cast to EpsSettings on the strength of that format check. Compression
        /// is stored before quality is checked, so an out-of-range quality such as 150 throws after
        /// the compression has already changed. AlphaThreshold and AdobeResources are not read from
        /// the settings.
        /// </summary>
        internal sealed override void Setup(WriterSettings settings)
        {
            if (settings.Format == FileFormat.Eps)
            {
                EpsSettings settings2 = (EpsSettings) settings;
                CompressionType compression = settings2.Compression;
                switch (compression)
                {
                    case CompressionType.Jpeg:
                    case CompressionType.Zip:
                    case CompressionType.None:
                    {
                        this._compression = compression;
                        int quality = settings2.Quality;
                        if ((quality < 0) || (quality > 100))
                        {
                            throw new ArgumentOutOfRangeException("Quality");
                        }
                        this._quality = quality;
                        break;
                    }
                    default:
                        throw new ArgumentException("Compression");
                }
            }
            // Keeps this writer reachable until the method ends, so it cannot be collected while
            // the call is still running.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses the output format from the color space alone. Grayscale becomes 8-bit grayscale,
        /// Cmyk becomes 32-bit CMYK, and every other color space becomes 24-bit RGB. Input bit
        /// depth and alpha are not carried over, so a 16-bit grayscale input maps to
        /// Format8bppGrayscale.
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
        /// Builds a new Graphics around this writer on every call; nothing is cached.
        /// </summary>
        public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics GetGraphics() =>
            new Dalrivex.GraphicsMill.AdvancedDrawing.Graphics(this);

        /// <summary>
        /// A plain get and set with no checks, so null is accepted; null is also its value until
        /// something is assigned.
        /// </summary>
        public AdobeResourceDictionary AdobeResources
        {
            get => 
                this._adobeResources;
            set => 
                this._adobeResources = value;
        }
    }
}
