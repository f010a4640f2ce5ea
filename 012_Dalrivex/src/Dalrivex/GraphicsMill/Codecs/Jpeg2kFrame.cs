/*
 * Holds the JPEG 2000 settings of one frame: target rate, tile size, compression type and
 * progression order. Each public property wraps an internal underscore property in the base
 * class's Lock and Unlock. The underscore properties do the range and enum checks, and the
 * encoder-options import and export below use them directly without taking the lock. Frames
 * created by a reader start with the compression type not loaded, and the first read of
 * _Compression asks the Jpeg2kReader to supply it. Frames built by the public constructors set it
 * at once. Jpeg2kEncoderOptions.ToFrame builds a frame from options, and CreateEmptyEncoderOptions
 * with OnExportEncoderOptions turns a frame back into options.
 */
using System.Runtime.InteropServices;
namespace Dalrivex.GraphicsMill.Codecs
{
    #region Jpeg2kFrame

    /// <summary>
    /// Represents a Jpeg2000 frame.
    /// </summary>
    public
    sealed
    class Jpeg2kFrame : Frame
    {

        #region Members

        float m_fRate;
        int m_intTileWidth;
        int m_intTileHeight;
        /// <summary>
        /// The _Compression getter checks this flag before returning m_enCompression; only the
        /// _Compression setter turns it true, and only for a value it accepts.
        /// </summary>
        bool m_bComressionTypeLoaded;
        CompressionType m_enCompression;
        Jpeg2kProgressionOrder m_enProgressionOrder;

        #endregion

        #region Constructors

        /// <summary>
        /// Used for frames obtained from a reader. Rate, tiles and progression order get fixed
        /// defaults here rather than values from the file, and the compression flag is left false
        /// so the type is fetched lazily through the reader on first read.
        /// </summary>
        internal Jpeg2kFrame(FormatReader reader, int index)
            : base(reader, index)
        {
            // Becomes true only after every setter has succeeded, so the finally block calls
            // Cleanup only when an exception is leaving the constructor, and the exception still
            // propagates afterwards.
            bool blnCalled = false;

            try
            {
                this.Rate = 1;
                this.TileWidth = 0;
                this.TileHeight = 0;
                m_bComressionTypeLoaded = false;
                // Compression is deliberately not assigned here; assigning it would set the loaded
                // flag and stop the reader from ever being asked.
                this.ProgressionOrder = Jpeg2kProgressionOrder.RateScalable;

                blnCalled = true;
            }
            finally
            {
                if (!blnCalled)
                {
                    Cleanup();
                }
            }
        }

        /// <summary>
        /// Initializes a newly created <b>Jpeg2kFrame</b> using the specified rate, tile width, tile height, 
        /// and progression order.
        /// </summary>
        public Jpeg2kFrame(float rate, int tileWidth, int tileHeight, Jpeg2kProgressionOrder progressionOrder)
        {
            // Uses the same guard as the reader constructor: if rate is 1.5, _Rate throws
            // ArgumentOutOfRangeException, blnCalled stays false, Cleanup runs and the exception
            // reaches the caller.
            bool blnCalled = false;

            try
            {
                this.Rate                        = rate;
                this.TileWidth                   = tileWidth;
                this.TileHeight                  = tileHeight;
                // Assigning through the setter marks the compression as loaded, so the
                // _Compression getter never goes to a format reader for this frame.
                this.Compression                 = CompressionType.WaveletLossy;
                this.ProgressionOrder            = progressionOrder;
                
                blnCalled = true;
            }
            finally
            {
                if (!blnCalled)
                {
                    Cleanup();
                }
            }
        }


        /// <summary>
        /// Initializes a newly created <b>Jpeg2kFrame</b> using the specified tile width, tile height, 
        /// progression order, and lossless compression.
        /// </summary>
        public Jpeg2kFrame(int tileWidth, int tileHeight, Jpeg2kProgressionOrder progressionOrder)
        {
            bool blnCalled = false;

            try
            {
                // A rate of 1 is paired with WaveletLossless; the documented range treats 1.0 as
                // lossless.
                this.Rate                        = 1;
                this.TileWidth                   = tileWidth;
                this.TileHeight                  = tileHeight;
                this.Compression                 = CompressionType.WaveletLossless;
                this.ProgressionOrder            = progressionOrder;
                
                blnCalled = true;
            }
            finally
            {
                if (!blnCalled)
                {
                    Cleanup();
                }
            }
        }

        /// <summary>
        /// Initializes a newly created <b>Jpeg2kFrame</b> based on the specifeid rate.
        /// </summary>
        /// <remarks>
        /// The constructor forces parameters default values, that is, TileWidth and TileHeight proerties are set to zero
        /// (tiling parameter, means not used) and ProgressionOrder property is set to RateScalable.
        /// </remarks>
        public Jpeg2kFrame(float rate)
        {
            bool blnCalled = false;

            try
            {
                // The caller's rate is used as given with WaveletLossy; nothing here requires it
                // to be below 1, only within [0, 1].
                this.Rate                        = rate;
                this.TileWidth                   = 0;
                this.TileHeight                  = 0;
                this.Compression                 = CompressionType.WaveletLossy;
                this.ProgressionOrder            = Jpeg2kProgressionOrder.RateScalable;

                blnCalled = true;
            }
            finally
            {
                if (!blnCalled)
                {
                    Cleanup();
                }
            }
        }


        /// <summary>
        /// Initializes a newly created <b>Jpeg2kFrame</b>.
        /// </summary>
        /// <remarks>
        /// In the constructor the default values of properties are used:   Rate = 1, TileWidth and TileHeight properties = 0 (not used),
        /// ProgressionOrder = RateScalable, Compresssion = WaveletLossless.
        /// </remarks>
        public Jpeg2kFrame()
        {
            bool blnCalled = false;

            try
            {
                this.Rate                        = 1;
                this.TileWidth                   = 0;
                this.TileHeight                  = 0;
                this.Compression                 = CompressionType.WaveletLossless;
                this.ProgressionOrder            = Jpeg2kProgressionOrder.RateScalable;

                blnCalled = true;
            }
            finally
            {
                if (!blnCalled)
                {
                    Cleanup();
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a target rate, that sets a fixed size of compressed data.
        /// </summary>
        /// <value>
        /// The range is [<b>0.0</b>,<b>1.0</b>], where:
        /// <b>1.0</b> is the lossless compression (no compression),
        /// <b>0.0</b> is the heaviest possible compression,
        /// </value>
        public float Rate
        {
            get
            {
                // Unlock sits in finally so the lock is released even when reading the value
                // throws; Compression relies on this most, because its read can call into the
                // reader.
                Lock();
                try
                {
                    return _Rate;
                }
                finally
                {
                    Unlock();
                }
            }
            set
            {            
                // The setter holds the lock for the whole validation and assignment, so a rejected
                // value leaves the old rate in place and the lock released.
                Lock();
                try
                {
                    _Rate = value;
                }
                finally
                {
                    Unlock();
                }                
            }
        }


        /// <summary>
        /// Gets the tile width for partitioning the source image into areas to compress.
        /// </summary>
        public int TileWidth
        {
            get
            {
                Lock();
                try
                {
                    return _TileWidth;
                }
                finally
                {
                    Unlock();
                }
            }
            set
            {
                Lock();
                try
                {
                    _TileWidth = value;
                }
                finally
                {
                    Unlock();
                }
            }
        }


        /// <summary>
        /// Gets the tile height for partitioning the source image into areas to compress
        /// </summary>
        public int TileHeight
        {
            get
            {
                Lock();
                try
                {
                    return _TileHeight;
                }
                finally
                {
                    Unlock();
                }
            }
            set
            {
                Lock();
                try
                {
                    _TileHeight = value;
                }
                finally 
                {
                    Unlock();
                }
            }
        }


        /// <summary>
        /// Gets the compressed data are univerally accessible in nature without progression (i.e. Rate = 1,
        /// and no progression in the bit-stream). In lossy mode quality progression is used (Rate less than 1),
        /// so the data can be easily transcoded and dynamically changed without decompression and recompression.
        /// </summary>
        /// <value>
        /// The default value is <b>CompressionType.WaveletLossless</b>.
        /// </value>
        public CompressionType Compression
        {
            get
            {
                Lock();
                try
                {
                    return _Compression;
                }
                finally
                {
                    Unlock();
                }
            }
            set
            {
                Lock();
                try
                {
                    _Compression = value;
                }
                finally 
                {
                    Unlock();
                }
            }
        }


        /// <summary>
        /// Gets how the data is ordered in the lossy compressed data stream.
        /// </summary>
        /// <value>
        /// The default value is <b>Jpeg2kProgressionOrder.RateScalable</b>.
        /// </value>
        public Jpeg2kProgressionOrder ProgressionOrder
        {
            get
            {
                Lock();
                try
                {
                    return _ProgressionOrder;
                }
                finally 
                {
                    Unlock();
                }
            }
            set
            {
                Lock();
                try
                {
                    _ProgressionOrder = value;
                }
                finally 
                {
                    Unlock();
                }
            }
        }


        /// <summary>
        /// Unlocked variant used by the constructors' callers inside this class and by
        /// Jpeg2kEncoderOptions.ToFrame. Example: 0.5 is stored, while -0.1 or 1.01 throws
        /// ArgumentOutOfRangeException and the field keeps its previous value.
        /// </summary>
        internal
        float _Rate
        {
            get
            {
                return m_fRate;
            }
            set 
            {
                if (value < 0 || value > 1)
	            {
                    throw new System.ArgumentOutOfRangeException("rate", "Rate should be in the range of [0, 1]");
	            }

                m_fRate = value;
            }
        }


        internal
        int _TileWidth
        {
            get
            {
                return m_intTileWidth;
            }
            set 
            {
                // Zero is accepted and is the value the default constructors use for a tile size
                // that is not set.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("tileWidth", "The value should be non-negative.");
                }

                m_intTileWidth = value;
            }
        }


        internal
        int _TileHeight
        {
            get
            {
                return m_intTileHeight;
            }
            set 
            {
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("tileHeight", "The value should be non-negative.");
                }

                m_intTileHeight = value;
            }
        }


        internal
        CompressionType _Compression
        {
            // For a frame not yet loaded, this casts the base class's m_pFormatReader to
            // Jpeg2kReader and calls _FrameLoadCompression(this) before returning the field. A
            // frame whose compression was set through the setter skips the call entirely.
            get 
            {
                if (!m_bComressionTypeLoaded)
                {
                    Jpeg2kReader jpeg2kReader = (Jpeg2kReader)m_pFormatReader;
                    jpeg2kReader._FrameLoadCompression(this);
                }

                return m_enCompression;
            }
            set 
            {
                // ValidateEnum first rejects values that are not defined in CompressionType. The
                // switch then narrows the accepted set to the two wavelet types, so a defined
                // value such as Jpeg still fails with ArgumentException.
                Validator.ValidateEnum("compression", typeof(CompressionType), value);

                switch (value)
                {
                    case CompressionType.WaveletLossless:
                    case CompressionType.WaveletLossy:
                        // The flag is raised only inside the accepted cases, so a rejected
                        // assignment leaves both the flag and the stored type unchanged.
                        m_bComressionTypeLoaded = true;
                        m_enCompression = value;
                        break;
                    default:
                        throw new System.ArgumentException("The compression type you specified is not supported by jpeg2000 format.", "compression");
                }
            }
        }

        internal
        Jpeg2kProgressionOrder _ProgressionOrder
        {
            get
            {
                return m_enProgressionOrder;
            }
            set 
            {
                // Only checks that the value is a defined Jpeg2kProgressionOrder; there is no link
                // to compression type, even though the documentation ties progression to the lossy
                // stream.
                Validator.ValidateEnum(
                    "progressionOrder", 
                    typeof(Jpeg2kProgressionOrder),
                    value
                );

                m_enProgressionOrder = value;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns options built by the parameterless constructor, with rate 1, no tiles,
        /// RateScalable and WaveletLossless; the export method is then expected to overwrite them
        /// with this frame's values.
        /// </summary>
        protected internal
        sealed 
        override IEncoderOptions CreateEmptyEncoderOptions()
        {
            Jpeg2kEncoderOptions encoderOptions = new Jpeg2kEncoderOptions();           
            
            return encoderOptions;
        }

        protected internal 
        sealed
        override void OnImportEncoderOptions(IEncoderOptions options)
        {
            // The null check comes before the cast, so a null argument reports
            // ArgumentNullException naming options rather than failing later.
            if (options == null)
            {
                throw new System.ArgumentNullException("options");
            }

            Jpeg2kEncoderOptions jpeg2kEncoderOptions = (Jpeg2kEncoderOptions)options;
            // The base class imports its share of the options first, then the JPEG 2000 values are
            // copied through the underscore setters, so each one is validated again without taking
            // the frame lock.
            base.OnImportEncoderOptions(jpeg2kEncoderOptions);

            _Rate                       = jpeg2kEncoderOptions.Rate;
            _TileWidth                  = jpeg2kEncoderOptions.TileWidth;
            _TileHeight                 = jpeg2kEncoderOptions.TileHeight;
            // Assigning _Compression here also marks the type as loaded, so after an import the
            // reader is no longer consulted for it.
            _Compression                = jpeg2kEncoderOptions.Compression;
            _ProgressionOrder           = jpeg2kEncoderOptions.ProgressionOrder;
        }


        protected internal
        sealed
        override void OnExportEncoderOptions(IEncoderOptions options)
        {
            if (options == null)
            {
                throw new System.ArgumentNullException("options");
            }

            // Values are written through the options' public setters, which repeat the same range
            // and enum checks as the frame.
            Jpeg2kEncoderOptions jpeg2kEncoderOptions = (Jpeg2kEncoderOptions)options;
           
            jpeg2kEncoderOptions.Rate                   = _Rate;
            jpeg2kEncoderOptions.TileWidth              = _TileWidth;
            jpeg2kEncoderOptions.TileHeight             = _TileHeight;
            // Reading _Compression here can trigger the lazy load from the reader for a frame that
            // came from a file and has not yet had its type read.
            jpeg2kEncoderOptions.Compression            = _Compression;
            jpeg2kEncoderOptions.ProgressionOrder       = _ProgressionOrder;            
        }

        #endregion

        #region IDispose

        public
        void Dispose() 
        {
            // Tells the runtime not to run this object's finalizer, then releases through Cleanup,
            // the same routine the constructors call when they fail.
            System.GC.SuppressFinalize(this);
            Cleanup();
        }
        #endregion

    }

    #endregion
}
