/*
 * Caches RGB previews of colours; both get and add use the same key of profile id, colour and
 * target device profile.
 */
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IColorPreviewCache
    {
        RgbColor GetColorPreview(string profileId, Color color, ColorProfile targetDevice);

        void AddColorPreview(string profileId, Color color, ColorProfile targetDevice, RgbColor colorPreview);
    }
}
