using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math
{
    /// <summary>
    /// A located normal together with the colour gradient at the pixel it starts from.
    /// </summary>
    public class MappedNormal
    {
        public MappedNormal(LocatedVectorF normal, GradientVector gradient)
        {
            Normal = normal;
            Gradient = gradient;
        }

        public LocatedVectorF Normal { get; }

        public GradientVector Gradient { get; }
    }
}
