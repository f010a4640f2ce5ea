/*
 * Builds rendering color settings from hi-res and proof rendering configuration by loading
 * profiles through the color management service. Source profiles always come from the hi-res RGB,
 * CMYK and grayscale profile names. Hi-res output gets only a destination. Proof output also gets
 * a target device profile and uses the proof RGB profile, or sRGB when unnamed, as its
 * destination. A non-blank hi-res destination profile name switches on target device mode: that
 * named profile becomes both the hi-res destination and the proof target device, and it must match
 * the configured rendering color space.
 */
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

using System.Threading.Tasks;

using static Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig;
using static Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig.HiResOutputRendering;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class RenderingColorSettingsFactory : IRenderingColorSettingsFactory, IPreviewColorSettingsFactory
    {
        public RenderingColorSettingsFactory(IColorManagement colorManagement)
        {
            _colorManagement = colorManagement;
        }

        public async Task<IRenderingColorSettings> CreateHiResRenderingColorSettingsAsync(HiResOutputRendering hiResRenderingConfig)
        {
            var destination = await GetHiResDestinationProfile(hiResRenderingConfig).ConfigureAwait(false);

            // No target device profile is set for hi-res output.
            return new RenderingColorSettings(await GetSourceColorProfiles(hiResRenderingConfig).ConfigureAwait(false), null, destination);
        }

        public async Task<IRenderingColorSettings> CreateProofRenderingColorSettingsAsync(ProofImageRendering proofRenderingConfig, HiResOutputRendering hiResRenderingConfig)
        {
            var sourceColorProfiles = await GetSourceColorProfiles(hiResRenderingConfig).ConfigureAwait(false);

            // In target device mode the proof simulates the hi-res destination. Otherwise the
            // target device is the proof RGB profile, the same one used as the destination below.
            var targetDevice = await GetTargetDeviceProfile(hiResRenderingConfig, proofRenderingConfig).ConfigureAwait(false);
            var destination = await GetPreviewProfileByNameOrDefault(proofRenderingConfig.RgbColorProfileFileName).ConfigureAwait(false);

            return new RenderingColorSettings(sourceColorProfiles, targetDevice, destination);
        }

        public Task<IRenderingColorSettings> CreatePreviewColorSettingsAsync(ProofImageRendering proofRenderingConfig, HiResOutputRendering hiResRenderingConfig)
        {
            // Preview settings are exactly the proof settings.
            return CreateProofRenderingColorSettingsAsync(proofRenderingConfig, hiResRenderingConfig);
        }

        private async Task<ISourceColorProfiles> GetSourceColorProfiles(HiResOutputRendering hiResRenderingConfig)
        {
            // Each name is loaded with a default for its color space, so an unset name still
            // yields whatever profile the color management service chooses. The three loads run
            // one after another.
            var rgb = await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.RgbColorProfileName, Model.Color.ColorSpace.Rgb).ConfigureAwait(false);
            var cmyk = await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.CmykColorProfileName, Model.Color.ColorSpace.Cmyk).ConfigureAwait(false);
            var grayscale = await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.GrayscaleColorProfileName, Model.Color.ColorSpace.Grayscale).ConfigureAwait(false);

            return new SourceColorProfiles(rgb, cmyk, grayscale);
        }

        private async Task<Dalrivex.GraphicsMill.ColorProfile> GetHiResDestinationProfile(HiResOutputRendering hiResRenderingConfig)
        {
            // An unset rendering color space is treated as CMYK when picking a source profile
            // below.
            var colorSpace = hiResRenderingConfig.ColorSpace?.ToModel() ?? Model.Color.ColorSpace.Cmyk;
            if (IsTargetDeviceModeEnabled(hiResRenderingConfig))
            {
                var destinationProfile = await _colorManagement.LoadColorProfileAsync(hiResRenderingConfig.DestinationColorProfileName).ConfigureAwait(false);

                // Throws ArgumentException when the loaded profile's color space differs from the
                // configured one.
                ValidateHiResDestinationProfile(hiResRenderingConfig, destinationProfile);

                return destinationProfile;
            }

            // Outside target device mode the destination is the source profile of the output color
            // space. For example, CMYK output renders into the CMYK profile named in the same
            // config. Lab, spot or any other space throws NotSupportedException.
            switch (colorSpace)
            {
                case Model.Color.ColorSpace.Rgb:
                    return await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.RgbColorProfileName, Model.Color.ColorSpace.Rgb).ConfigureAwait(false);
                case Model.Color.ColorSpace.Cmyk:
                    return await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.CmykColorProfileName, Model.Color.ColorSpace.Cmyk).ConfigureAwait(false);
                case Model.Color.ColorSpace.Grayscale:
                    return await _colorManagement.LoadColorProfileOrDefaultAsync(hiResRenderingConfig.GrayscaleColorProfileName, Model.Color.ColorSpace.Grayscale).ConfigureAwait(false);
                default:
                    throw new System.NotSupportedException($"Color space {colorSpace} is not supported");
            }
        }

        private Task<Dalrivex.GraphicsMill.ColorProfile> GetTargetDeviceProfile(HiResOutputRendering hiResRenderingConfig, ProofImageRendering proofRenderingConfig)
        {
            return IsTargetDeviceModeEnabled(hiResRenderingConfig)
                ? this.GetHiResDestinationProfile(hiResRenderingConfig)
                : GetPreviewProfileByNameOrDefault(proofRenderingConfig.RgbColorProfileFileName);
        }

        private async Task<Dalrivex.GraphicsMill.ColorProfile> GetPreviewProfileByNameOrDefault(string profileName)
        {
            // A null or empty name gives the sRGB profile without loading anything. A non-empty
            // name goes through LoadColorProfileAsync with no fallback default.
            return string.IsNullOrEmpty(profileName)
                ? _colorManagement.Srgb
                : await _colorManagement.LoadColorProfileAsync(profileName).ConfigureAwait(false);
        }

        private bool IsTargetDeviceModeEnabled(HiResOutputRendering hiResRenderingConfig)
        {
            // Whitespace-only names count as unset.
            return !string.IsNullOrWhiteSpace(hiResRenderingConfig.DestinationColorProfileName);
        }

        private void ValidateHiResDestinationProfile(HiResOutputRendering hiResRenderingConfig, Dalrivex.GraphicsMill.ColorProfile destination)
        {
            // A null destination compares as a null color space. The configured ColorSpace is
            // compared as given, without the CMYK default applied in GetHiResDestinationProfile,
            // so when it is unset only a null destination passes.
            var destinationColorSpace = destination?.ColorSpace;

            var renderingColorSpace = hiResRenderingConfig.ColorSpace.HasValue
                ? hiResRenderingConfig.ColorSpace.Value
                : (Dalrivex.GraphicsMill.ColorSpace?)null;

            if (destinationColorSpace != renderingColorSpace)
            {
                throw new System.ArgumentException("Destination profile color space must be the same as rendering color space");
            }
        }

        private readonly IColorManagement _colorManagement;
    }
}
