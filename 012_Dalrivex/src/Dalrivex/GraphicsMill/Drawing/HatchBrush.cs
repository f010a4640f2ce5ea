using System.Drawing.Drawing2D;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Encapsulates a hatched brush.
    /// </summary>
    public sealed partial class HatchBrush : Brush
    {
        /// <summary>
        /// Converts the specified Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush to System.Drawing.Drawing2D.HatchBrush.
        /// </summary>
        /// <param name="brush">The Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush to convert.</param>
        /// <returns>A System.Drawing.Drawing2D.HatchBrush that results from the conversion.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="brush"/> is <see langword="null"/></exception>
        public static implicit operator System.Drawing.Drawing2D.HatchBrush(HatchBrush brush)
        {
            // A null source throws instead of converting to a null GDI+ brush.
            if (brush == null)
                throw new System.ArgumentNullException("brush");

            // The cast cannot fail, since ToGdiplusBrush always creates a Drawing2D.HatchBrush.
            return (System.Drawing.Drawing2D.HatchBrush)brush.ToGdiplusBrush();
        }

        /// <summary>
        /// Converts the specified System.Drawing.Drawing2D.HatchBrush to Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.
        /// </summary>
        /// <param name="brush">The System.Drawing.Drawing2D.HatchBrush to convert.</param>
        /// <returns>An Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush that results from the conversion.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="brush"/> is <see langword="null"/></exception>
        public static implicit operator HatchBrush(System.Drawing.Drawing2D.HatchBrush brush)
        {
            if (brush == null)
                throw new System.ArgumentNullException("brush");

            return new HatchBrush(brush);
        }

        /// <summary>
        /// Used for the empty marker brush. It gets the same defaults as the parameterless
        /// constructor, and in this class only _Export reads the empty flag.
        /// </summary>
        internal HatchBrush(bool empty)
            : base(empty)
        {
            m_enBrushType = BrushType.Hatch;

            this.HatchStyle = HatchStyle.Horizontal;
            this.ForegroundColor = Dalrivex.GraphicsMill.Color.FromRgb(255, 255, 255);
            // BackgroundColor must be set before TransparentBackground, because transparency is
            // stored as the background's alpha; setting the colour afterwards would replace that
            // alpha with the new colour's own.
            this.BackgroundColor = Dalrivex.GraphicsMill.Color.FromRgb(0, 0, 0);
            this.TransparentBackground = true;
        }

        /// <summary>
        /// Initializes a new instance of the Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush class using the specified style and colors.
        /// </summary>
        /// <param name="hatchStyle">The Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle enumeration that represents the hatch pattern for this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.</param>
        /// <param name="foreColor">The RgbColor that represents the color of lines drawn with this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.</param>
        /// <param name="backColor">The RgbColor that represents the color of spaces between the lines drawn with this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.</param>
        /// <exception cref="System.ArgumentException"><paramref name="hatchStyle"/> is not a member of Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle</exception>
        public HatchBrush(HatchStyle hatchStyle, RgbColor foreColor, RgbColor backColor)
        {
            // There is no explicit null check here; the property setters throw
            // ArgumentNullException for a null colour.
            m_enBrushType = BrushType.Hatch;

            this.HatchStyle = hatchStyle;
            this.ForegroundColor = foreColor;
            this.BackgroundColor = backColor;
        }

        /// <summary>
        /// Initializes a new instance of the Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush class using the specified style and color.
        /// </summary>
        /// <param name="hatchStyle">The Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle enumeration that represents the hatch pattern for this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.</param>
        /// <param name="foreColor">The RgbColor that represents the color of lines drawn with this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush. The default background color (the color of the spaces between the lines drawn with this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush) is black (0%, 0%, 0%).</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="foreColor"/> is <see langword="null"/></exception>
        /// <exception cref="System.ArgumentException"><paramref name="hatchStyle"/> is not a member of Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle</exception>
        public HatchBrush(HatchStyle hatchStyle, RgbColor foreColor)
        {
            if (foreColor == null)
                throw new System.ArgumentNullException("foreColor");

            m_enBrushType = BrushType.Hatch;

            this.HatchStyle = hatchStyle;
            this.ForegroundColor = foreColor;

            // Same order as in the other constructors: the colour first, then the flag that
            // rewrites its alpha.
            this.BackgroundColor = Dalrivex.GraphicsMill.Color.FromRgb(0, 0, 0);
            this.TransparentBackground = true;
        }

        /// <summary>
        /// Initializes a new instance of the Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush class based on the specified System.Drawing.Drawing2D.HatchBrush.
        /// </summary>
        /// <param name="brush">The System.Drawing.Drawing2D.HatchBrush on which to base this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="brush"/> is <see langword="null"/></exception>
        public HatchBrush(System.Drawing.Drawing2D.HatchBrush brush)
        {
            if (brush == null)
                throw new System.ArgumentNullException("brush");

            m_enBrushType = BrushType.Hatch;

            this.HatchStyle = Encoder.ConvertGdiplusHatchStyleToHatchStyleEnum(brush.HatchStyle);
            this.ForegroundColor = Dalrivex.GraphicsMill.Color.FromGdiplusColor(brush.ForegroundColor);
            this.BackgroundColor = Dalrivex.GraphicsMill.Color.FromGdiplusColor(brush.BackgroundColor);
            // Re-applying the flag normalises alpha to 0 or 255. For example, a GDI+ background
            // with alpha 128 ends up fully opaque with alpha 255, while alpha 0 stays transparent.
            this.TransparentBackground = m_pBackColor.A == 0;
        }

        /// <summary>
        /// Initializes a new instance of the Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush class using the <see cref="Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle.Horizontal"/> style
        /// and <see cref="Dalrivex.GraphicsMill.Color.White"/> color.
        /// </summary>
        public HatchBrush()
        {
            m_enBrushType = BrushType.Hatch;

            this.HatchStyle = HatchStyle.Horizontal;
            this.ForegroundColor = Dalrivex.GraphicsMill.Color.FromRgb(255, 255, 255);
            this.BackgroundColor = Dalrivex.GraphicsMill.Color.FromRgb(0, 0, 0);
            this.TransparentBackground = true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the color of the hatch lines drawn by this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="value"/> is <see langword="null"/>.
        /// </exception>
        public RgbColor ForegroundColor
        {
            get { return m_pForeColor; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("foregroundColor");
                m_pForeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the spaces between the hatch lines drawn by this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="value"/> is <see langword="null"/>.
        /// </exception>
        public RgbColor BackgroundColor
        {
            get { return m_pBackColor; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("backgroundColor");
                m_pBackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the hatch pattern of this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush.
        /// </summary>
        /// <exception cref="System.ArgumentException"><paramref name="value"/> is not an Dalrivex.GraphicsMill.AdvancedDrawing.HatchStyle enumeration.</exception>
        public HatchStyle HatchStyle
        {
            get { return m_enHatchStyle; }
            set
            {
                // If validation throws, the previous style stays in place because the field is
                // assigned only afterwards.
                Validator.ValidateEnum("hatchStyle", typeof(HatchStyle), value);
                m_enHatchStyle = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether it is necessery to draw hatch using transparent background.
        /// </summary>
        public bool TransparentBackground
        {
            get
            {
                // Only an alpha of exactly 0 counts as transparent; any other alpha is treated as
                // opaque.
                return (m_pBackColor.A == 0);
            }
            set
            {
                // The flag has no field of its own. It rewrites the background alpha to 255 or 0
                // and keeps R, G and B, so a partly transparent background colour becomes opaque
                // once this is set to false.
                if (value == false)
                    m_pBackColor = Dalrivex.GraphicsMill.Color.FromArgb(255, m_pBackColor.R, m_pBackColor.G, m_pBackColor.B);
                else
                    m_pBackColor = Dalrivex.GraphicsMill.Color.FromArgb(0, m_pBackColor.R, m_pBackColor.G, m_pBackColor.B);
            }
        }

        #endregion Properties

        /// <summary>
        /// Converts the Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush object to the System.Drawing.Drawing2D.HatchBrush object
        /// using <see cref="HatchStyle"/>, <see cref="ForegroundColor"/> and <see cref="BackgroundColor"/> and <see cref="TransparentBackground"/> properties.
        /// </summary>
        /// <returns>
        /// System.Drawing.Brush object.
        /// </returns>
        public sealed override System.Drawing.Brush ToGdiplusBrush()
        {
            // Each call returns a new GDI+ brush; the caller owns it and must dispose it.
            System.Drawing.Brush brush;

            // With a transparent background the stored background RGB is ignored and GDI+ gets
            // Color.Transparent. The RGB is kept so that clearing the flag later restores it.
            if (this.TransparentBackground)
            {
                System.Drawing.Color gdiplusForegroundColor = m_pForeColor.ToGdiplusColor();
                brush = new System.Drawing.Drawing2D.HatchBrush(Encoder.Encode_HatchStyle(m_enHatchStyle), gdiplusForegroundColor, System.Drawing.Color.Transparent);
            }
            else
            {
                System.Drawing.Color gdiplusBackgroundColor = m_pBackColor.ToGdiplusColor();
                System.Drawing.Color gdiplusForegroundColor = m_pForeColor.ToGdiplusColor();
                brush = new System.Drawing.Drawing2D.HatchBrush(Encoder.Encode_HatchStyle(m_enHatchStyle), gdiplusForegroundColor, gdiplusBackgroundColor);
            }

            return brush;
        }

        /// <summary>
        /// Creates a copy of this Dalrivex.GraphicsMill.AdvancedDrawing.HatchBrush object.
        /// </summary>
        public sealed override object Clone()
        {
            HatchBrush hatchBrush = null;

            hatchBrush = new HatchBrush(this.HatchStyle, this.ForegroundColor, this.BackgroundColor);
            // The constructor takes the background with its alpha as is; setting the flag again
            // normalises that alpha to 0 or 255, matching what the other constructors produce.
            hatchBrush.TransparentBackground = this.TransparentBackground;

            return hatchBrush;
        }

        internal sealed override unsafe void _Export(ImagingFramework.BrushSettings* settings, System.Drawing.Drawing2D.FillMode mode)
        {
            if (settings == null)
                throw new System.ArgumentNullException("settings");

            // An empty brush writes only brushType; the other fields of settings keep whatever the
            // caller left in them.
            if (!m_bEmpty)
            {
                settings->brushType = (int)BrushType.Hatch;
                settings->foregroundColor = m_pForeColor.ToInt32();
                settings->backgroundColor = m_pBackColor.ToInt32();
                settings->hatchStyle = (int)Encoder.Encode_HatchStyle(m_enHatchStyle);
                // The native side receives -1 for true and 0 for false, not 1.
                settings->transparentBackground = (this.TransparentBackground == true) ? -1 : 0;
                settings->fillMode = (int)Encoder.Encode_FillMode(mode);
            }
            else
            {
                settings->brushType = (int)BrushType.Empty;
            }
        }
    }
}
