using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents soft mask for compositing operations.
    /// </summary>
    /// <remarks>
    /// <para>SoftMask class utilize implicit conversion from <see cref="GraphicsContainer"/>
    /// instance (that is used as a transparency mask).</para>
    /// </remarks>
    /// <seealso cref="GraphicsContainer">GraphicsContainer</seealso>
    public sealed class SoftMask
    {
        private GraphicsContainer _mask;
        private SoftMaskMethod _method;
        private double? _backdrop;

        /// <summary>
        /// Defaults are the Luminocity method with no backdrop; null is rejected here, while the
        /// implicit conversion maps null to null.
        /// </summary>
        public SoftMask(GraphicsContainer mask)
        {
            if (mask == null)
                throw new ArgumentNullException("mask");

            _mask = mask;
            _method = SoftMaskMethod.Luminocity;
            _backdrop = null;
        }

        /// <summary>
        /// Lets a GraphicsContainer be passed wherever a SoftMask is expected. Each conversion
        /// creates a new mask with default method and backdrop.
        /// </summary>
        public static implicit operator SoftMask(GraphicsContainer mask)
        {
            return mask == null ? null : new SoftMask(mask);
        }

        /// <summary>
        /// Gets graphics container that belong to this mask.
        /// </summary>
        public GraphicsContainer Mask
        {
            get { return _mask; }
        }

        /// <summary>
        /// Gets or sets a method of mask calculation (how to produce values from this mask graphics container).
        /// </summary>
        public SoftMaskMethod Method
        {
            get { return _method; }

            set
            {
                // Rejects values not defined in SoftMaskMethod, such as integer casts outside the
                // enum.
                Validator.ValidateEnum("value", typeof(SoftMaskMethod), value);
                _method = value;
            }
        }

        /// <summary>
        /// Gets or sets a double value that denotes a brightness of the backdrop if transparency type
        /// is not type A. Type A mattes don't take this parameter into account - only alpha channel value is used for matte calculation.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>Value is less that 0.</para>
        /// <para>-or-</para>
        /// <para>Value is greater than 1.</para>
        /// </exception>
        public double? Backdrop
        {
            get { return _backdrop; }

            set
            {
                // Null means no backdrop is set; only non-null values are range-checked, inclusive
                // of 0 and 1.
                if (value != null)
                {
                    // NaN passes this check, because both comparisons are false for it.
                    if (value.Value < 0 || value.Value > 1)
                    {
                        throw new ArgumentOutOfRangeException("value", ExceptionMessages.SOFT_MASK_BACKDROP_OUT_OF_RANGE);
                    }
                }

                _backdrop = value;
            }
        }
    }
}
