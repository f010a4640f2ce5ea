/*
 * Holds the input profiles assumed for RGB, CMYK and grayscale content during rendering. Any of
 * them may be null, as RenderingColorSettings.Empty passes nulls for all three.
 */
using GmColorProfile = Dalrivex.GraphicsMill.ColorProfile;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class SourceColorProfiles : ISourceColorProfiles
    {
        public SourceColorProfiles(GmColorProfile rgb, GmColorProfile cmyk, GmColorProfile grayscale)
        {
            Rgb = rgb;
            Cmyk = cmyk;
            Grayscale = grayscale;
        }

        public GmColorProfile Rgb { get; }

        public GmColorProfile Cmyk { get; }

        public GmColorProfile Grayscale { get; }
    }
}
