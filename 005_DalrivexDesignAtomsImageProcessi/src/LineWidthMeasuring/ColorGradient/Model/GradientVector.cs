using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    /// <summary>
    /// The gradient of one pixel: one vector for the luminance and one for the alpha channel, each
    /// component in -255..255.
    /// </summary>
    public struct GradientVector
    {
        public GradientVector(VectorInt luminance, VectorInt alpha)
        {
            Luminance = luminance;
            Alpha = alpha;
        }

        public VectorInt Luminance { get; }

        public VectorInt Alpha { get; }

        public bool IsZero => Luminance.IsZero && Alpha.IsZero;

        /// <summary>
        /// Direction towards ink: where the image gets more opaque or darker.
        /// </summary>
        public VectorInt InkDirection => Alpha - Luminance;
    }
}
