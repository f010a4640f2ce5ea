/*
 * Contract that creates an IRay from an integer origin and a float basis vector.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting.Factories
{
    public interface IRayFactory
    {
        IRay Create(VectorInt origin, VectorF basis);
    }
}
