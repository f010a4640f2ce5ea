/*
 * Groups the source profiles used for RGB, CMYK and grayscale colour data.
 */
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface ISourceColorProfiles
    {
        ColorProfile Rgb { get; }

        ColorProfile Cmyk { get; }

        ColorProfile Grayscale { get; }
    }
}
