using System;

using ImagingFramework.StripeTransforms;
using System.ComponentModel;
using System.Drawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Performs an horizontal or/and a vertical mirroring of an image.
    /// </summary>
    public sealed class Flip : MaskTransform
    {
        /// <summary>
        /// The single constructor of the <see cref="Flip"/> class.
        /// </summary>
        /// <param name="type">The type of flipping. See <see cref="Flip.Type"/>.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Flip(FlipType type) : base("Flip") 
        {
            // If the setter below throws, the caller never receives a reference to this object, so
            // the finally block disposes the partly built instance.
            bool fullyInitialized = false;

            try
            {
                // The value goes through the Type setter so that it is validated in the same way
                // as later assignments.
                this.Type = type;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        /// <summary>
        /// The constructor that sets the default type of flipping.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Flip() : base("Flip") 
        {
            bool fullyInitialized = false;

            try
            {
                // Horizontal is the default flipping mode.
                this.Type = FlipType.Horizontal;

                fullyInitialized = true;
            }
            finally
            {
                if (!fullyInitialized)
                    this.Dispose(true);
            }
        }


        private FlipType _type;


        /// <summary>
        /// Gets or sets an horizontal/vertical flipping mode.
        /// </summary>
        public FlipType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                // Validation runs before the field is written, so a rejected value leaves the
                // previous type in place.
                Validator.ValidateEnum("type", typeof(FlipType), value);

                this._type = value;
            }
        }


        /// <summary>
        /// Flips the specified image horizontally, vertically or both - depending on the
        /// specified value of the <paramref name="type"/> parameter.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="type">Flips bitmap horizontally or vertically.</param>
        /// <returns>The transformed bitmap.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is <b>null</b>.</exception>
        public static Bitmap Apply(Bitmap source, FlipType type)
        {
            // The temporary Flip is disposed inside ApplyAndDeleteTransform once the image has
            // been produced.
            return ApplyAndDeleteTransform(source, new Flip(type));
        }


        #region Private stuff

        /// <summary>
        /// The public enum is mapped case by case rather than cast, so its numeric values need not
        /// match those of FlipTransform.FlipType.
        /// </summary>
        internal static FlipTransform.FlipType ConvertFlipType(FlipType flipType)
        {
            switch (flipType)
            {
                case FlipType.Horizontal:
                    return FlipTransform.FlipType.Horizontal;

                case FlipType.Vertical:
                    return FlipTransform.FlipType.Vertical;

                case FlipType.Both:
                    return FlipTransform.FlipType.Both;

                default:
                    return (FlipTransform.FlipType)(-1);
            }
        }

        #endregion
    
        /// <summary>Mirrors the pixels left to right, top to bottom, or both.</summary>
        internal override Bitmap Process(Bitmap image)
        {
            bool horizontal = _type == FlipType.Horizontal || _type == FlipType.Both;
            bool vertical = _type == FlipType.Vertical || _type == FlipType.Both;
            bool diagonal = _type == FlipType.Diagonal;
            int width = diagonal ? image.Height : image.Width;
            int height = diagonal ? image.Width : image.Height;
            Bitmap result = TransformHelper.CreateLike(image, width, height, image.PixelFormat);
            PixelAccess from = new PixelAccess(image);
            PixelAccess to = new PixelAccess(result);
            ushort[] values = new ushort[from.Channels];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    from.Get(x, y, values);
                    if (diagonal)
                    {
                        to.Set(y, x, values);
                    }
                    else
                    {
                        to.Set(horizontal ? image.Width - 1 - x : x, vertical ? image.Height - 1 - y : y, values);
                    }
                }
            }
            GC.KeepAlive(image);
            return result;
        }
    }
}
