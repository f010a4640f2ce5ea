using System;

using ImagingFramework.StripeTransforms;
using System.ComponentModel;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Makes an image look like a texture.
    /// </summary>
    public sealed class Texturize : MaskTransform
    {
        /// <summary>
        /// The constructor of the <see cref="Texturize"/> class.
        /// </summary>
        /// <param name="columnCount">See <see cref="ColumnCount"/>.</param>
        /// <param name="rowCount">See <see cref="RowCount"/>.</param>
        /// <param name="horizontalIntersection">See <see cref="HorizontalIntersection"/>.</param>
        /// <param name="verticalIntersection">See <see cref="VerticalIntersection"/>.</param>
        /// <param name="flipMode">See <see cref="FlipMode"/>.</param>
        /// <param name="fadeType">See <see cref="Fade"/>.</param>
        /// <param name="interpolationMode">See <see cref="InterpolationMode"/>.</param>
        /// <exception cref="System.ArgumentException"><paramref name="columnCount"/> is negative.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="rowCount"/> is negative.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="horizontalIntersection"/> is negative.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="verticalIntersection"/> is negative.</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Texturize(int columnCount, int rowCount, int horizontalIntersection, int verticalIntersection, FlipType flipMode, FadeType fadeType, InterpolationMode interpolationMode)
            : base("Texturize")
        {
            // If any check below throws, the finally block disposes this instance, because the
            // caller never gets a reference it could dispose.
            bool fullyInitialized = false;

            try
            {
                // Negative counts are rejected and zero is accepted, the same rule the ColumnCount
                // setter keeps. Each value is checked before its field is written.
                if (columnCount < 0)
                    throw new ArgumentException("columnCount");
                this._columnCount = columnCount;

                if (rowCount < 0)
                    throw new ArgumentException("rowCount");
                this._rowCount = rowCount;

                // Intersection sizes must be non-negative. Zero is allowed.
                if (horizontalIntersection < 0)
                    throw new ArgumentException("horizontalIntersection");
                this._horizontalIntersection = horizontalIntersection;

                if (verticalIntersection < 0)
                    throw new ArgumentException("verticalIntersection");
                this._verticalIntersection = verticalIntersection;

                // The enum settings go through their property setters, so each one is validated
                // before it is stored.
                this.FlipMode = flipMode;

                this.Fade = fadeType;

                this.InterpolationMode = interpolationMode;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        /// <summary>
        /// The constructor with default parameters <see cref="FlipMode"/>,
        /// <see cref="Fade"/>, and <see cref="InterpolationMode"/>.
        /// </summary>
        /// <param name="columnCount">See <see cref="ColumnCount"/>.</param>
        /// <param name="rowCount">See <see cref="RowCount"/>.</param>
        /// <exception cref="System.ArgumentException"><paramref name="columnCount"/> is negative.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="rowCount"/> is negative.</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Texturize(int columnCount, int rowCount)
            : base("Texturize")
        {
            // The same dispose-on-failure pattern as the full constructor applies here.
            bool fullyInitialized = false;

            try
            {
                // Only the two counts come from the caller here, so only they need range checks.
                if (columnCount < 0)
                    throw new ArgumentException("columnCount");
                this._columnCount = columnCount;

                if (rowCount < 0)
                    throw new ArgumentException("rowCount");
                this._rowCount = rowCount;

                // These defaults match the ones used by the parameterless constructor:
                // intersections of 20, no flip, linear fade and medium interpolation.
                this._horizontalIntersection = 20;
                this._verticalIntersection = 20;
                this.FlipMode = FlipType.None;
                this.Fade = FadeType.Linear;
                this.InterpolationMode = InterpolationMode.Medium;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <remarks>The following table shows the initial values of corresponding object propertyies:<para /><para />
        /// <list type="table">
        /// <listheader>
        ///     <term><b>Property</b></term>
        ///     <description><b>Initial Value</b></description>
        /// </listheader>
        /// <item>
        ///     <term><see cref="ColumnCount"/></term>
        ///     <description>4
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="RowCount"/></term>
        ///     <description>4
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="HorizontalIntersection"/></term>
        ///     <description>20
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="VerticalIntersection"/></term>
        ///     <description>20
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="FlipMode"/></term>
        ///     <description><b>FlipType.None</b>
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="Fade"/></term>
        ///     <description><b>FadeType.Linear</b>
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="InterpolationMode"/></term>
        ///     <description><b>InterpolateMode.Medium</b>
        ///     </description>
        /// </item>
        /// </list>
        /// <para />
        /// Source code for sample 'Texturize':
        /// <code>
        /// using System;
        /// using Dalrivex.GraphicsMill;
        /// using Dalrivex.GraphicsMill.Transforms;
        /// class Program
        /// {
        /// 
        ///     static void Main(string[] args)
        ///     {
        ///         // Load the source image
        ///         using (Bitmap sourceBitmap = new Bitmap("img.jpg", "JPEG"))
        ///         {
        ///             // Save the source image
        ///             sourceBitmap.Save("source.jpg", 100, true);
        ///             // Create and apply the transform
        ///             Texturize transform = new Texturize();
        ///             transform.Apply(sourceBitmap);
        ///             sourceBitmap.Save("result.jpg", 90, true);
        ///         }
        ///     }
        /// }
        /// </code>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Texturize() : base("Texturize")
        {
            // The same dispose-on-failure pattern as the other constructors applies here.
            bool fullyInitialized = false;

            try
            {
                // The defaults are non-negative constants, so the fields are written directly
                // without the range checks.
                this._columnCount = 4;
                this._rowCount = 4;
                this._horizontalIntersection = 20;
                this._verticalIntersection = 20;
                // These still go through the setters, so the default enum values are validated as
                // well.
                this.FlipMode = FlipType.None;
                this.Fade = FadeType.Linear;
                this.InterpolationMode = InterpolationMode.Medium;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        private int _columnCount;
        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        /// <exception cref="System.ArgumentException">The value is negative.</exception>
        /// <remarks>The default value is 4.</remarks>
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                // Zero passes this check. Only negative values throw.
                if (value < 0)
                    throw new ArgumentException("columnCount");

                _columnCount = value;
            }
        }


        private int _rowCount;
        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        /// <exception cref="System.ArgumentException">The value is negative.</exception>
        /// <remarks>The default value is 4.</remarks>
        public int RowCount
        {
            get
            {
                return _rowCount;
            }
            set
            {
                // Zero passes this check. Only negative values throw.
                if (value < 0)
                    throw new ArgumentException("rowCount");

                this._rowCount = value;
            }
        }


        private int _horizontalIntersection;
        /// <summary>
        /// Gets or sets the horizontal intersection size.
        /// </summary>
        /// <exception cref="System.ArgumentException">The value is negative.</exception>
        /// <remarks>The default value is 20.</remarks>
        public int HorizontalIntersection
        {
            get
            {
                return _horizontalIntersection;
            }
            set
            {
                // Zero passes this check. Only negative values throw.
                if (value < 0)
                    throw new ArgumentException("horizontalIntersection");

                this._horizontalIntersection = value;
            }
        }


        private int _verticalIntersection;
        /// <summary>
        /// Gets or sets the vertical intersection size.
        /// </summary>
        /// <exception cref="System.ArgumentException">The value is negative.</exception>
        /// <remarks>The default value is 20.</remarks>
        public int VerticalIntersection
        {
            get
            {
                return _verticalIntersection;
            }
            set
            {
                // Zero passes this check. Only negative values throw.
                if (value < 0)
                    throw new ArgumentException("verticalIntersection");

                this._verticalIntersection = value;
            }
        }


        private FlipType _flipMode;
        /// <summary>
        /// Gets or sets a value indicating whether to perform mirror after rotate.
        /// </summary>
        /// <remarks>The default value is <see cref="FlipType.None"/>.</remarks>
        public FlipType FlipMode
        {
            get
            {
                return _flipMode;
            }
            set
            {
                // The name passed to the validator matches the constructor parameter, so the
                // exception names the argument the caller supplied.
                Validator.ValidateEnum("flipMode", typeof(FlipType), value);
                this._flipMode = value;
            }
        }


        private FadeType _fadeType;
        /// <summary>
        /// Gets or sets the fade type.
        /// </summary>
        /// <remarks>The default value is <see cref="FadeType.Linear"/>.</remarks>
        public FadeType Fade
        {
            get
            {
                return _fadeType;
            }
            set
            {
                // The name passed to the validator matches the constructor parameter fadeType, not
                // the property name Fade.
                Validator.ValidateEnum("fadeType", typeof(FadeType), value);
                this._fadeType = value;
            }
        }


        private InterpolationMode _interpolationMode;
        /// <summary>
        /// Gets or sets the interpolation mode.
        /// </summary>
        /// <remarks>The default value is <see cref="InterpolationMode.Medium"/>.</remarks>
        public InterpolationMode InterpolationMode
        {
            get
            {
                return _interpolationMode;
            }
            set
            {
                Validator.ValidateEnum("intepolationMode", typeof(InterpolationMode), value);
                this._interpolationMode = value;
            }
        }

        /// <summary>
        /// Fills the image with a grid of the columns and rows of copies of itself, shrunk so that
        /// neighbouring copies overlap by the intersection sizes; in an overlap one copy fades into
        /// the next (linearly or exponentially). The flip mode mirrors every other column
        /// (horizontal), row (vertical), both, or every other copy (diagonal).
        /// </summary>
        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            int width = image.Width, height = image.Height;
            int columns = Math.Max(1, _columnCount), rows = Math.Max(1, _rowCount);
            int overlapX = Math.Min(_horizontalIntersection, Math.Max(0, width - 1)), overlapY = Math.Min(_verticalIntersection, Math.Max(0, height - 1));
            int tileWidth = Math.Max(1, (width + (columns - 1) * overlapX) / columns), tileHeight = Math.Max(1, (height + (rows - 1) * overlapY) / rows);
            ResizeInterpolationMode resizeMode = _interpolationMode == InterpolationMode.NearestNeighbor ? ResizeInterpolationMode.NearestNeighbour : ResizeInterpolationMode.Medium;
            Bitmap result = new Bitmap(image);
            using (Bitmap tile = new Resize(tileWidth, tileHeight, resizeMode).Process(image))
            {
                PixelAccess from = new PixelAccess(tile), to = new PixelAccess(result);
                int channels = to.Channels;
                double[] sums = new double[width * height * channels], weights = new double[width * height];
                ushort[] values = new ushort[channels];
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        bool diagonal = _flipMode == FlipType.Diagonal && (row + column) % 2 == 1;
                        bool mirrorX = diagonal || (_flipMode == FlipType.Horizontal || _flipMode == FlipType.Both) && column % 2 == 1;
                        bool mirrorY = diagonal || (_flipMode == FlipType.Vertical || _flipMode == FlipType.Both) && row % 2 == 1;
                        int left = column * (tileWidth - overlapX), top = row * (tileHeight - overlapY);
                        for (int ty = 0; ty < tileHeight && top + ty < height; ty++)
                        {
                            double wy = Weight(ty, tileHeight, overlapY, row > 0, row < rows - 1);
                            for (int tx = 0; tx < tileWidth && left + tx < width; tx++)
                            {
                                double w = wy * Weight(tx, tileWidth, overlapX, column > 0, column < columns - 1);
                                if (w <= 0)
                                    continue;
                                from.Get(mirrorX ? tileWidth - 1 - tx : tx, mirrorY ? tileHeight - 1 - ty : ty, values);
                                int index = (top + ty) * width + left + tx;
                                weights[index] += w;
                                for (int c = 0; c < channels; c++)
                                    sums[index * channels + c] += values[c] * w;
                            }
                        }
                    }
                }
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int index = y * width + x;
                        if (weights[index] <= 0)
                            continue;
                        for (int c = 0; c < channels; c++)
                            values[c] = (ushort)Math.Round(sums[index * channels + c] / weights[index]);
                        to.Set(x, y, values);
                    }
                }
            }
            if (!ReferenceEquals(image, source))
            {
                image.Dispose();
            }
            return result;
        }

        /// <summary>Gets the weight of a copy at the position along its side: it rises across the overlap with the copy before and falls across the one with the copy after.</summary>
        private double Weight(int position, int size, int overlap, bool before, bool after)
        {
            double weight = 1;
            if (overlap > 0 && before && position < overlap)
                weight = (position + 0.5) / overlap;
            else if (overlap > 0 && after && position >= size - overlap)
                weight = (size - position - 0.5) / overlap;
            return _fadeType == FadeType.Exponential ? weight * weight : weight;
        }
    }
}
