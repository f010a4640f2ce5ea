/*
 * Looks up a colour profile by its description, with a default fallback.
 */
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IColorProfilesProvider
    {
        ColorProfile GetColorProfileOrDefault(string profileDescription);
    }
}
