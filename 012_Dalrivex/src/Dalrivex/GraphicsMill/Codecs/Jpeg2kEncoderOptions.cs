namespace Dalrivex.GraphicsMill.Codecs
{
    #region Jpeg2kEncoderOptions

    /// <summary>
    /// Represents options specific for encoding to jpeg2000 format.
    /// </summary>
    public 
    sealed 
    class Jpeg2kEncoderOptions : EncoderOptions
    {

        #region Members

        /// <summary>
        /// Rate stays within [0, 1], tile sizes of zero mean no tiling, and only the two wavelet
        /// compression kinds are accepted.
        /// </summary>
        float m_fRate;
        int m_intTileWidth;
        int m_intTileHeight;
        CompressionType m_enCompression;
        Jpeg2kProgressionOrder m_enProgressionOrder;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a newly created <b>Jpeg2kEncoderOptions</b> using the specified rate, tile width, tile height, 
        /// and progression order.
        /// </summary>
        public Jpeg2kEncoderOptions(float rate, int tileWidth, int tileHeight, Jpeg2kProgressionOrder progressionOrder)
        {
            Rate                        = rate;
            TileWidth                   = tileWidth;
            TileHeight                  = tileHeight;
            // Overloads that take a rate select lossy compression. Those without a rate use
            // lossless compression with Rate fixed at 1.
            Compression                 = CompressionType.WaveletLossy;
            ProgressionOrder            = progressionOrder;
            
            // Every constructor stores this same media format value last.
            m_intMediaFormat            = 11;
        }


        /// <summary>
        /// Initializes a newly created <b>Jpeg2kEncoderOptions</b> using the specified tile width, tile height, 
        /// progression order, and lossless compression.
        /// </summary>
        public Jpeg2kEncoderOptions(int tileWidth, int tileHeight, Jpeg2kProgressionOrder progressionOrder)
        {
            // Lossless compression is paired with a rate of 1, the top of the Rate range.
            Rate                        = 1;
            TileWidth                   = tileWidth;
            TileHeight                  = tileHeight;
            Compression                 = CompressionType.WaveletLossless;
            ProgressionOrder            = progressionOrder;

            m_intMediaFormat            = 11;
        }

        /// <summary>
        /// Initializes a newly created <b>Jpeg2kEncoderOptions</b> based on the specifeid rate.
        /// </summary>
        /// <remarks>
        /// The constructor forces parameters default values, that is, TileWidth and TileHeight proerties are set to zero
        /// (tiling parameter, means not used) and ProgressionOrder property is set to RateScalable.
        /// </remarks>
        public Jpeg2kEncoderOptions(float rate)
        {
            Rate                        = rate;
            TileWidth                   = 0;
            TileHeight                  = 0;
            Compression                 = CompressionType.WaveletLossy;
            ProgressionOrder            = Jpeg2kProgressionOrder.RateScalable;

            m_intMediaFormat            = 11;
        }


        /// <summary>
        /// Initializes a newly created <b>Jpeg2kEncoderOptions</b>.
        /// </summary>
        /// <remarks>
        /// In the constructor the default values of properties are used:   Rate = 1, TileWidth and TileHeight properties = 0 (not used),
        /// ProgressionOrder = RateScalable, Compresssion = WaveletLossless.
        /// </remarks>
        public Jpeg2kEncoderOptions()
        {
            Rate                        = 1;
            TileWidth                   = 0;
            TileHeight                  = 0;
            Compression                 = CompressionType.WaveletLossless;
            ProgressionOrder            = Jpeg2kProgressionOrder.RateScalable;

            m_intMediaFormat            = 11;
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
                return m_fRate;
            }
            set 
            {
                // Both ends are inclusive: 0.0 and 1.0 pass, while 1.01 or -0.01 throws.
                if (value < 0 || value > 1)
	            {
                    throw new System.ArgumentOutOfRangeException("rate", "Rate should be in the range of [0, 1]");
	            }

                m_fRate = value;            
            }
        }


        /// <summary>
        /// Gets the tile width for partitioning the source image into areas to compress.
        /// </summary>
        public int TileWidth
        {
            get
            {
                return m_intTileWidth;
            }
            set
            {
                // Zero is valid and means the image is not split into tiles.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("tileWidth", "The value should be non-negative.");
                }

                m_intTileWidth = value;
            }
        }


        /// <summary>
        /// Gets the tile height for partitioning the source image into areas to compress
        /// </summary>
        public int TileHeight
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
                return m_enCompression;
            }
            set
            {
                // ValidateEnum runs first, then the switch narrows the values to the two wavelet
                // kinds. Any other CompressionType, such as Jpeg or Lzw, throws ArgumentException
                // rather than ArgumentOutOfRangeException.
                Validator.ValidateEnum("compression", typeof(CompressionType), value);

                switch (value)
                {
                    case CompressionType.WaveletLossless:
                    case CompressionType.WaveletLossy:
                        m_enCompression = value;
                        break;
                    default:
                        throw new System.ArgumentException("The compression type you specified is not supported by jpeg2000 format.", "compression");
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
                return m_enProgressionOrder;
            }
            set
            {
                Validator.ValidateEnum(
                    "progressionOrder", 
                    typeof(Jpeg2kProgressionOrder),
                    value
                );

                m_enProgressionOrder = value;
            }
        }

        #endregion

        #region Methods

        public
        sealed
        override Frame ToFrame()
        {
            // This frame constructor sets lossless compression and a rate of 1. The two
            // assignments below are needed to carry lossy settings over, and they go through the
            // internal accessors, which validate but do not take the frame lock.
            Jpeg2kFrame frame = new Jpeg2kFrame(m_intTileWidth, 
                                                m_intTileHeight, 
                                                m_enProgressionOrder);

            frame._Compression = m_enCompression;
            frame._Rate = m_fRate;

            return frame;
        }

        #endregion
    }

    #endregion
}
