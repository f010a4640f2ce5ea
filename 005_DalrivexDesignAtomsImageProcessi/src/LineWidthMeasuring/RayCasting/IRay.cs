/*
 * Ray over integer positions. It exposes a float basis, an integer origin and the current
 * position, plus GetNext for advancing to another position.
 */
using Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.RayCasting
{
    public interface IRay
    {
        VectorF Basis { get; }

        VectorInt Origin { get; }

        VectorInt Current { get; }

        VectorInt GetNext();
    }
}
