/*
 * Histogram modes: Luminosity (0, the default) or Sum (1).
 */
namespace Dalrivex.GraphicsMill
{
    public enum HistogramMode
    {
        Luminosity = 0,
        Sum = 1
    }
}
