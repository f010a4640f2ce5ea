using System;

using ImagingFramework.StripeTransforms;
using System.ComponentModel;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Adds noise to an image. Works with all supported pixel formats.
    /// </summary>
    public sealed class AddNoise : MaskTransform
    {
        #region Constructor

        /// <summary>
        /// The constructor of the <see cref="AddNoise"/> class.
        /// </summary>
        /// <param name="amount">See <see cref="Amount"/>.</param>
        /// <param name="distributionKind">See <see cref="DistributionKind"/>.</param>
        /// <param name="grayNoise">See <see cref="GrayNoise"/>.</param>
        /// <param name="seed">See <see cref="Seed"/>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="amount"/> is not in the range 0..1.</exception>
        public AddNoise(float amount, DistributionKind distributionKind, bool grayNoise, int seed)
            : base("AddNoise")
        {
            // If a setter below throws, the finally block disposes this instance, because the
            // caller never receives it.
            bool fullyInitialized = false;

            try
            {
                // The Amount setter enforces the inclusive range 0..1. For example, 0.2 and 1.0
                // are stored, while 1.01 throws ArgumentOutOfRangeException.
                this.Amount = amount;

                // The distribution goes through its setter so the enum value is validated.
                this.DistributionKind = distributionKind;

                // GrayNoise and the seed have no constraints, so they are written straight to
                // their fields.
                this._grayNoise = grayNoise;

                this._seed = seed;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        /// <summary>
        /// The constructor with the <paramref name="grayNoise" /> parameter set to <b>false</b>, 
        /// and the <paramref name="seed" /> parameter set to <b>0</b>.
        /// </summary>
        /// <param name="amount">See <see cref="Amount"/>.</param>
        /// <param name="distributionKind">See <see cref="DistributionKind"/>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="amount"/> is not in the range 0..1.</exception>
        public AddNoise(float amount, DistributionKind distributionKind)
            : base("AddNoise")
        {
            bool fullyInitialized = false;

            try
            {
                this.Amount = amount;

                this.DistributionKind = distributionKind;

                // The defaults are gray noise off and a seed of 0, the same as the parameterless
                // constructor.
                this._grayNoise = false;

                this._seed = 0;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        /// <summary>
        /// The constructor with the <paramref name="distributionKind" /> parameter set 
        /// to <b>DistributionKind.Uniform</b>, the <paramref name="grayNoise" /> parameter set
        /// to <b>false</b>, and the <paramref name="seed" /> parameter set to <b>0</b>.
        /// </summary>
        /// <param name="amount">See <see cref="Amount"/>.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="amount"/> is not in the range 0..1.</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AddNoise(float amount)
            : base("AddNoise")
        {
            bool fullyInitialized = false;

            try
            {
                this.Amount = amount;

                // Uniform is the default distribution when none is given.
                this.DistributionKind = DistributionKind.Uniform;

                this._grayNoise = false;

                this._seed = 0;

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
        /// <remarks>
        /// <para /><para />The following table shows the initial values of corresponding object properties:<para />
        /// <para />
        /// <list type="tablebr">
        /// <listheader>
        ///     <term><b>Property</b></term>
        ///     <description><b>Initial Value</b></description>
        /// </listheader>
        /// <item>
        ///     <term><see cref="Amount"/></term>
        ///     <description>0.2
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="DistributionKind"/></term>
        ///     <description><b>DistributionKind.Uniform</b>
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="GrayNoise"/></term>
        ///     <description><b>false</b>
        ///     </description>
        /// </item>
        /// <item>
        ///     <term><see cref="Seed"/></term>
        ///     <description>0
        ///     </description>
        /// </item>
        /// </list>
        /// <para />
        /// Source code for sample 'AddNoise':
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
        ///             AddNoise transform = new AddNoise();
        ///             transform.Apply(sourceBitmap);
        ///             sourceBitmap.Save("result.jpg", 90, true);
        ///         }
        ///     }
        /// }
        /// </code>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AddNoise() : base("AddNoise")
        {
            bool fullyInitialized = false;

            try
            {
                // The default amount of 0.2 lies inside 0..1, so the range check in the setter
                // passes.
                this.Amount = 0.2F;

                this.DistributionKind = DistributionKind.Uniform;

                this._grayNoise = false;

                this._seed = 0;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }

        #endregion


        /// <summary>
        /// Gets or sets the noise amount.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The value is not in the range 0..1.
        /// </exception>
        /// <remarks>The default value is 0.2.</remarks>
        public float Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                // Both ends of the range are inclusive, so 0.0 and 1.0 are valid. A rejected value
                // leaves the previous amount unchanged.
                if (value < 0.0F || value > 1.0F)
                    throw new ArgumentOutOfRangeException("amount", ExceptionMessages.AMOUNT01_OUT_OF_RANGE);

                _amount = value;
            }
        }


        /// <summary>
        /// This field backs the DistributionKind property and is written only through its
        /// validating setter.
        /// </summary>
        private DistributionKind _dk;

        /// <summary>
        /// Gets or sets the value indicating whether the noise will be gray or full color.
        /// </summary>
        /// <remarks>The default value is <b>false</b>.</remarks>
        public bool GrayNoise
        {
            get { return _grayNoise; }
            // Any bool is accepted. There is no validation.
            set { _grayNoise = value; }
        }


        /// <summary>
        /// Gets or sets an initialization value for the noise generator.
        /// </summary>
        /// <remarks>The default value is 0.</remarks>
        public int Seed
        {
            get { return _seed; } 
            // Any int is accepted, including negative values and zero.
            set { _seed = value; }
        }


        /// <summary>
        /// Gets or sets noise distribution.
        /// </summary>
        /// <remarks>The default value is <b>DistributionKind.Uniform</b>.</remarks>
        public DistributionKind DistributionKind
        {
            get { return _dk; }
            set
            {
                // Validation happens before assignment, so an invalid value leaves the current
                // distribution unchanged.
                Validator.ValidateEnum("DistributionKind", typeof(DistributionKind), value);
                _dk = value; 
            }
        }

        /// <summary>
        /// Adds to each colour channel a random value of up to the amount of the full range (uniform),
        /// or with a spread of half the amount (Gaussian); gray noise adds the same value to every
        /// colour channel of a pixel. The same seed gives the same noise; alpha is kept.
        /// </summary>
        internal override Bitmap Process(Bitmap source)
        {
            Bitmap image = TransformHelper.Direct(source);
            Bitmap result = new Bitmap(image);
            PixelAccess access = new PixelAccess(result);
            int colourChannels = access.Channels - (access.AlphaIndex >= 0 ? 1 : 0);
            Random random = new Random(_seed);
            ushort[] values = new ushort[access.Channels];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    access.Get(x, y, values);
                    double noise = 0;
                    for (int c = 0; c < colourChannels; c++)
                    {
                        if (c == 0 || !_grayNoise)
                        {
                            if (_dk == DistributionKind.Gaussian)
                                noise = _amount / 2 * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
                            else
                                noise = _amount * (2 * random.NextDouble() - 1);
                        }
                        values[c] = (ushort)Math.Max(0, Math.Min(65535, Math.Round(values[c] + noise * 65535)));
                    }
                    access.Set(x, y, values);
                }
            }
            if (!ReferenceEquals(image, source))
            {
                image.Dispose();
            }
            return result;
        }

        #region Private stuff

        private float _amount;
        private bool _grayNoise;
        private int _seed;

        #endregion
    }
}
