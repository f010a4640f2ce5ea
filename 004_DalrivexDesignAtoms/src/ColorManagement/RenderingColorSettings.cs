/*
 * Immutable bundle of the source profiles, an optional target device profile and a destination
 * profile used for rendering. The With methods return new instances that share the same source
 * profiles object.
 */
using GmColorProfile = Dalrivex.GraphicsMill.ColorProfile;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class RenderingColorSettings : IRenderingColorSettings
    {
        public RenderingColorSettings(ISourceColorProfiles sourceColorProfiles, GmColorProfile targetDevice, GmColorProfile destination)
        {
            SourceProfiles = sourceColorProfiles;
            TargetDeviceProfile = targetDevice;
            DestinationProfile = destination;
        }

        /// <summary>
        /// Builds a fresh instance on every access, with all three source profiles and both other
        /// profiles null.
        /// </summary>
        public static RenderingColorSettings Empty => new RenderingColorSettings(new SourceColorProfiles(null, null, null), null, null);

        public ISourceColorProfiles SourceProfiles { get; }

        public GmColorProfile TargetDeviceProfile { get; }

        public GmColorProfile DestinationProfile { get; }

        public IRenderingColorSettings WithDestination(GmColorProfile destination)
        {
            return new RenderingColorSettings(SourceProfiles, TargetDeviceProfile, destination);
        }

        public IRenderingColorSettings WithTargetDevice(GmColorProfile targetDevice)
        {
            return new RenderingColorSettings(SourceProfiles, targetDevice, DestinationProfile);
        }
    }
}
