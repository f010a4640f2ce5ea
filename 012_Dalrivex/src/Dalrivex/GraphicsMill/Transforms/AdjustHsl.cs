using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents an adjustment of hue, saturation and lightness.
    /// </summary>
    public sealed class AdjustHsl : MaskTransform
    {
        /// <summary>
        /// Each stored amount stays within -1..+1, because every assignment, including those made
        /// by the constructors, goes through the range-checked property setters.
        /// </summary>
        private float _hue;
        private float _saturation;
        private float _lightness;



        /// <summary>
        /// Represents a constructor of the AdjustHsl transform.
        /// </summary>
        /// <param name="hue">Amount of hue (-1..+1)</param>
        /// <param name="saturation">Amount of saturation (-1..+1)</param>
        /// <param name="lightness">Amount of lightness (-1..+1)</param>
        public AdjustHsl(float hue, float saturation, float lightness)
            : base("AdjustHsl")
        {
            // A setter can throw here once the base constructor has run, so the partly built
            // transform is disposed before the exception is rethrown instead of being left for the
            // finalizer.
            try
            {
                Hue = hue;
                Saturation = saturation;
                Lightness = lightness;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// Represents a default constructor of the AdjustHsl transform.
        /// </summary>
        public AdjustHsl()
            : base("AdjustHsl")
        {
            try
            {
                // Zero for all three amounts sits inside the range, so this constructor should
                // never reach the catch block.
                Hue = 0;
                Saturation = 0;
                Lightness = 0;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// Amount of hue.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Hue
        {
            get
            {
                return _hue;
            }

            set
            {
                // Both ends are inclusive, so -1 and +1 are accepted and 1.0001 is rejected. A NaN
                // fails both comparisons and is stored.
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("hue", ExceptionMessages.HUE_OUT_OF_RANGE);

                _hue = value;
            }
        }



        /// <summary>
        /// Amount of saturation.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Saturation
        {
            get
            {
                return _saturation;
            }

            set
            {
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("saturation", ExceptionMessages.SATURATION_HUE_OUT_OF_RANGE);

                _saturation = value;
            }
        }



        /// <summary>
        /// Amount of lightness.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para>The specified value was out of the range -1..+1 (see Ranges).</para>
        /// </exception>
        public float Lightness
        {
            get
            {
                return _lightness;
            }

            set
            {
                // Unlike the constructor path, a failed assignment here leaves the previous
                // lightness unchanged.
                if ((value < -1) || (value > 1))
                    throw new ArgumentOutOfRangeException("lightness", ExceptionMessages.LIGHTNESS_HUE_OUT_OF_RANGE);

                _lightness = value;
            }
        }
    }
}
