namespace Dalrivex.GraphicsMill.Codecs
{
    #region TiffEncoderOptions

    /// <summary>
    /// Represents options specific for encoding to TIFF format.
    /// </summary>
    public 
    sealed 
    class TiffEncoderOptions : EncoderOptions
    {

        #region Members

        /// <summary>
        /// The Exif, Iptc and AdobeResources properties below store into fields of the base class.
        /// Only quality, alpha, compression, extra channels and XMP are held here.
        /// </summary>
        int m_intQuality;
        /// <summary>
        /// No constructor sets this flag, so it starts at the C# default of false.
        /// </summary>
        bool m_bAlphaPremultiplied;
        CompressionType m_enCompressionType;
        TiffExtraChannelCollection m_pExtraChannels;
        string m_pXmp;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a newly created <b>TiffEncoderOptions</b> using the specified quality.
        /// </summary>
        /// <param name="quality">Tiff frame extensive quality.</param>
        public TiffEncoderOptions(int quality)
        {               
            // Each instance gets its own collection, so separate options objects never share extra
            // channels.
            m_pExtraChannels                = new TiffExtraChannelCollection();               

            // Quality applies only to JPEG compression, so the quality overload selects Jpeg.
            Compression     = CompressionType.Jpeg;        
            Quality         = quality;

            Exif             = null;
            Iptc             = null;
            Xmp              = null;
            AdobeResources   = null;

            // Every constructor stores this same media format value last.
            m_intMediaFormat           = 4;
        }


        /// <summary>
        /// Initializes a newly created <b>TiffEncoderOptions</b> using the specified compression type.
        /// </summary>
        /// <param name="compression">Compression type.</param>
        public TiffEncoderOptions(CompressionType compression)
        {                      
            m_pExtraChannels                = new TiffExtraChannelCollection();               

            Compression     = compression;        
            // A quality of 75 is stored even when the compression ignores it, so a later switch to
            // Jpeg starts from a valid value.
            Quality         = 75;            

            Exif             = null;
            Iptc             = null;
            Xmp              = null;
            AdobeResources   = null;

            m_intMediaFormat           = 4;
        }


        /// <summary>
        /// Initializes a newly created <b>TiffEncoderOptions</b>.
        /// </summary>
        public TiffEncoderOptions()
        {               
            m_pExtraChannels                = new TiffExtraChannelCollection();                

            Compression     = CompressionType.None;        
            Quality         = 75;            

            Exif             = null;
            Iptc             = null;
            Xmp              = null;
            AdobeResources   = null;

            m_intMediaFormat           = 4;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value representing the quality of saving. Applies only to Jpeg compression type.
        /// </summary>
        public int Quality
        {
            get
            {
                return m_intQuality;
            }
            set
            {
                // Both ends are inclusive: 0 and 100 pass, while 101 throws.
                if (value < 0 || value > 100)
                {
                    throw new System.ArgumentOutOfRangeException("quality", "Quality should be in the range of [0, 100].");
                }

                m_intQuality = value;
            }
        }

        /// <summary>
        /// Gets a value specifying a compression to one of the CompressionType values.
        /// </summary>
        public CompressionType Compression
        {
            get
            {
                return m_enCompressionType;
            }
            set
            {
                Validator.ValidateEnum("compression", typeof(CompressionType), value);

                // Only these eight kinds are accepted. Other CompressionType members, such as
                // WaveletLossy, pass ValidateEnum but throw ArgumentException here.
                switch (value)
                {
                    case CompressionType.None:
                    case CompressionType.CcittRle:
                    case CompressionType.Ccitt3:
                    case CompressionType.Ccitt4:
                    case CompressionType.Lzw:
                    case CompressionType.Zip:
                    case CompressionType.Jpeg:
                    case CompressionType.Rle:
                        m_enCompressionType = value;
                         break;
                    default:
                        throw new System.ArgumentException("The compression type you specified is not supported by tiff format.", "compression");
                }
            }
        }

        #endregion

        #region Methods

        public
        sealed
        override Frame ToFrame()
        {
            // Only quality and compression go into the frame. Metadata, extra channels and the
            // alpha flag are not copied by this method.
            TiffFrame frame = new TiffFrame();

            frame.Quality = m_intQuality;
            frame.Compression = m_enCompressionType;

            return frame;
        }

        #endregion

        #region PublicProperties

        /// <summary>
        /// Gets a value specifying a whether Alpha is premultiplied.
        /// </summary>
        public bool AlphaPremultiplied
        {
            get
            {
                return m_bAlphaPremultiplied;
            }
            set
            {
                m_bAlphaPremultiplied = value;
            }
        }

        /// <summary>
        /// Gets or sets the EXIF metadata.
        /// </summary>
        public ExifDictionary Exif
        {
            get
            {
                return m_pExif;
            }
            set
            {                
                m_pExif = value;
            }
        }

        /// <summary>
        /// Gets or sets the IPTC metadata.
        /// </summary>
        public IptcDictionary Iptc
        {
            get
            {
                return m_pIptc;
            }
            set
            {
                m_pIptc = value;
            }
        }

        /// <summary>
        /// Gets or sets the XMP metadata.
        /// </summary>
        public string Xmp
        {
            get
            {
                return m_pXmp;
            }
            set
            {
                m_pXmp = value;
            }
        }

        /// <summary>
        /// Gets or sets the Adobe resources.
        /// </summary>
        public AdobeResourceDictionary AdobeResources
        {
            get
            {
                return m_pAdobeResources;
            }
            set
            {
                m_pAdobeResources = value;
            }
        }

        /// <summary>
        /// Gets a  collection of tiff extra channel.
        /// </summary>
        public TiffExtraChannelCollection ExtraChannels
        {
            get
            {
                return m_pExtraChannels;
            }
            set
            {
                m_pExtraChannels = value;
            }
        }

        #endregion

    }

    #endregion
}
