/*
 * Translates colours both ways between the model's colour types and GraphicsMill's; conversion
 * toward GraphicsMill takes a profile provider to look profiles up by description.
 */
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IGmColorConverter
    {
        RgbColor FromGmRgbColor(Dalrivex.GraphicsMill.RgbColor rgb);

        Dalrivex.GraphicsMill.RgbColor ToGmRgbColor(RgbColor rgb, IColorProfilesProvider profilesProvider);

        Color FromGmColor(Dalrivex.GraphicsMill.Color color);

        Dalrivex.GraphicsMill.Color ToGmColor(Color color, IColorProfilesProvider profilesProvider);
    }
}
