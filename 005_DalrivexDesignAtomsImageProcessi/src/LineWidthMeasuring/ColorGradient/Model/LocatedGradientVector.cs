using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.ColorGradient.Model
{
    public class LocatedGradientVector
    {
        public LocatedGradientVector(GradientVector gradientVector, VectorInt location)
        {
            GradientVector = gradientVector;
            Location = location;
        }

        public GradientVector GradientVector { get; }

        public VectorInt Location { get; }
    }
}
