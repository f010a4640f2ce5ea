/*
 * Colour settings for rendering: source profiles, target device and destination profiles.
 * WithDestination and WithTargetDevice return settings carrying the given profile in its place.
 */
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public interface IRenderingColorSettings
    {
        ISourceColorProfiles SourceProfiles { get; }

        ColorProfile TargetDeviceProfile { get; }

        ColorProfile DestinationProfile { get; }

        IRenderingColorSettings WithDestination(ColorProfile destination);

        IRenderingColorSettings WithTargetDevice(ColorProfile targetDevice);
    }
}
