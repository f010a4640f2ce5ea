namespace Dalrivex.GraphicsMill.Codecs
{
    #region GifEncoderOptions

    /// <summary>
    /// Represents options specific for encoding to GIF format.
    /// </summary>
    public
    sealed
    class GifEncoderOptions : EncoderOptions
    {
        #region Members

        /// <summary>
        /// Width and height of zero mean the frame size is not known yet. The size-less
        /// constructors store zero, so the setters reject only negative values.
        /// </summary>
        int m_intWidth;
        int m_intHeight;
        int m_intDelay;
        DisposalMethod m_enDisposalMethod;
        bool m_bInterlaced;
        int m_intBackgroundEntryIndex;
        /// <summary>
        /// Neither field has a setter in this class, so every instance keeps the zero its
        /// constructor stores.
        /// </summary>
        int m_intPlaybackCount;
        bool m_bLocalPaletteEnabled;
        ColorPalette m_pGlobalPalette;
        bool m_bLastFrame;
        /// <summary>
        /// No constructor touches Optimized or BasisOptimizationFrameCount, so they start at the C#
        /// defaults, false and zero.
        /// </summary>
        bool m_bOptimized;
        int m_intBasisOptimizationFrameCount;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified width, height, delay, disposal method,
        /// interlacing flag and last frame flag.
        /// </summary>
        public GifEncoderOptions(int width, int height, int delay, DisposalMethod disposalMethod, bool interlaced, bool lastFrame)
        {
            // Every constructor assigns through the properties, so a negative size or delay or a
            // bad disposal method throws before the object is returned. Only the two read-only
            // fields are written directly.
            this.Width = width;
            this.Height = height;
            this.Delay = delay;
            this.DisposalMethod = disposalMethod;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = lastFrame;

            // Every constructor stores this same media format value last. Keep them in step when
            // adding an overload.
            m_intMediaFormat = 7;
        }

        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified width, height, delay, disposal method, 
        /// and interlacing flag.
        /// </summary>
        public GifEncoderOptions(int width, int height, int delay, DisposalMethod disposalMethod, bool interlaced)
        {
            this.Width = width;
            this.Height = height;
            this.Delay = delay;
            this.DisposalMethod = disposalMethod;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            // Overloads without a lastFrame argument treat the frame as not the last one.
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }

        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified width, height, delay,
        /// and interlacing flag.
        /// </summary>
        public GifEncoderOptions(int width, int height, int delay, bool interlaced)
        {
            this.Width = width;
            this.Height = height;
            this.Delay = delay;
            // Overloads without a disposal method use DisposalMethod.None.
            this.DisposalMethod = DisposalMethod.None;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }


        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified delay, disposal method,
        /// interlacing flag and last frame flag.
        /// </summary>
        /// <remarks>
        /// This contstructor allows to create options with unknown width and height.
        /// </remarks>
        public GifEncoderOptions(int delay, DisposalMethod disposalMethod, bool interlaced, bool lastFrame)
        {
            // Zero size is allowed here and can be set later through Width and Height.
            this.Width = 0;
            this.Height = 0;
            this.Delay = delay;
            this.DisposalMethod = disposalMethod;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = lastFrame;

            m_intMediaFormat = 7;
        }

        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified delay, disposal method,
        /// and interlacing flag.
        /// </summary>
        /// <remarks>
        /// This contstructor allows to create options with unknown width and height.
        /// </remarks>
        public GifEncoderOptions(int delay, DisposalMethod disposalMethod, bool interlaced)
        {
            this.Width = 0;
            this.Height = 0;
            this.Delay = delay;
            this.DisposalMethod = disposalMethod;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }


        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified delay and interlacing flag.
        /// </summary>
        /// <remarks>
        /// This contstructor allows to create options with unknown width and height.
        /// </remarks>
        public GifEncoderOptions(int delay, bool interlaced)
        {
            this.Width = 0;
            this.Height = 0;
            this.Delay = delay;
            this.DisposalMethod = DisposalMethod.None;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }


        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b> with the specified interlacing flag.
        /// </summary>
        /// <remarks>
        /// This contstructor allows to create options with unknown width, height and delay.
        /// </remarks>
        public GifEncoderOptions(bool interlaced)
        {
            this.Width = 0;
            this.Height = 0;
            this.Delay = 0;
            this.DisposalMethod = DisposalMethod.None;
            this.Interlaced = interlaced;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }


        /// <summary>
        /// Initializes a newly created <b>GifEncoderOptions</b>.
        /// </summary>
        /// <remarks>
        /// This contstructor allows to create options with unknown width, height and delay.
        /// </remarks>
        public GifEncoderOptions()
        {
            this.Width = 0;
            this.Height = 0;
            this.Delay = 0;
            this.DisposalMethod = DisposalMethod.None;
            this.Interlaced = false;
            m_intBackgroundEntryIndex = 0;
            m_intPlaybackCount = 0;
            this.LocalPaletteEnabled = true;
            this.GlobalPalette = null;
            this.LastFrame = false;

            m_intMediaFormat = 7;
        }


        #endregion

        #region Properties

        /// <summary>
        /// Gets a value in pixel representing the width of a gif frame.
        /// </summary>
        public int Width
        {
            get
            {
                return m_intWidth;
            }
            set
            {
                if (value < 0)
                {
                    // The parameter name matches the constructor argument, so a failing
                    // constructor call reports the argument the caller passed.
                    throw new System.ArgumentOutOfRangeException("width", "Gif width should be non-negative.");
                }

                m_intWidth = value;
            }
        }


        /// <summary>
        /// Gets a value in pixel representing the height of a gif frame.
        /// </summary>
        public int Height
        {
            get
            {
                return m_intHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("height", "Gif height should be non-negative.");
                }

                m_intHeight = value;
            }
        }

        /// <summary>
        /// Gets a value in milliseconds representing the time duration to show a gif frame.
        /// </summary>
        public int Delay
        {
            get
            {
                return m_intDelay;
            }
            set
            {
                // Zero is valid and is what the overloads without a delay argument store.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("delay", "Gif frame delay should be non-negative.");
                }

                m_intDelay = value;
            }
        }

        /// <summary>
        /// Gets a value specifying how the frame is disposed.
        /// </summary>
        public DisposalMethod DisposalMethod
        {
            get
            {
                return m_enDisposalMethod;
            }
            set
            {
                // Undefined values are left to Validator.ValidateEnum to reject. The name passed
                // matches the constructor argument.
                Validator.ValidateEnum("disposalMethod", typeof(DisposalMethod), value);

                m_enDisposalMethod = value;
            }
        }

        /// <summary>
        /// Gets a value specifying whether this gif frame is interlaced.
        /// </summary>
        public bool Interlaced
        {
            get
            {
                return m_bInterlaced;
            }
            set
            {
                m_bInterlaced = value;
            }
        }

        /// <summary>
        /// Gets the index of the background color entry.
        /// </summary>
        public int BackgroundEntryIndex
        {
            get
            {
                return m_intBackgroundEntryIndex;
            }
        }


        /// <summary>
        /// Gets a value used in Netscape Looping Extension.
        /// </summary>
        public int PlaybackCount
        {
            get
            {
                return m_intPlaybackCount;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether a local color table is used during encoding operation.
        /// </summary>
        public bool LocalPaletteEnabled
        {
            get
            {
                return m_bLocalPaletteEnabled;
            }
            set
            {
                m_bLocalPaletteEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a global color table a used during encoding operation.
        /// </summary>
        public ColorPalette GlobalPalette
        {
            get
            {
                return m_pGlobalPalette;
            }
            set
            {
                m_pGlobalPalette = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a frame specified by this GifEncoderOptions is the last one.
        /// </summary>
        public bool LastFrame
        {
            get
            {
                return m_bLastFrame;
            }
            set
            {
                m_bLastFrame = value;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether all pixels that do not changed between frames are skipped.
        /// </summary>
        public bool Optimized
        {
            get
            {
                return m_bOptimized;
            }
            set
            {
                m_bOptimized = value;
            }
        }


        /// <summary>
        /// Gets or sets a value defining how many frames will be used as a basis. Basis images are used for memory optimization
        /// while optimized saving.
        /// </summary>
        public int BasisOptimizationFrameCount
        {
            get
            {
                return m_intBasisOptimizationFrameCount;
            }
            set
            {
                m_intBasisOptimizationFrameCount = value;
            }
        }


        #endregion

        #region Methods

        public
        sealed
        override Frame ToFrame()
        {
            // The frame receives only position, delay, disposal method, interlacing and the
            // last-frame flag. Size, palettes and optimization settings are not passed on by this
            // method.
            GifFrame frame = new GifFrame();
            frame._Left = m_intLeft;
            frame.Top = m_intTop;
            frame.Delay = m_intDelay;
            frame.DisposalMethod = m_enDisposalMethod;
            frame.Interlaced = m_bInterlaced;
            frame.LastFrame = m_bLastFrame;

            return frame;
        }

        #endregion
    }

    #endregion
}
