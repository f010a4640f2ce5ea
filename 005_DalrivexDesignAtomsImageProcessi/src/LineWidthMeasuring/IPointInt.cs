/*
 * Read-only point with integer X and Y coordinates.
 */
namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring
{
    public interface IPointInt
    {
        int X { get; }

        int Y { get; }
    }
}
