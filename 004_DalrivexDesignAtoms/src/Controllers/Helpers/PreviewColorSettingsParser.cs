/*
 * Turns the profile names in a preview settings object into rendering color settings. It loads the
 * RGB, CMYK and grayscale source profiles through the or-default loader, one per color space, and
 * bundles them. It loads a destination profile only when a name is given. The result pairs these
 * with the service's sRGB profile.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Controllers.Data;
using Dalrivex.DesignAtoms.Model.Color;
using System.Threading.Tasks;

namespace Dalrivex.DesignAtoms.Controllers.Helpers
{
    public class PreviewColorSettingsParser
    {
        private readonly IColorManagement _colorManagement;

        public PreviewColorSettingsParser(IColorManagement colorManagement)
        {
            _colorManagement = colorManagement;
        }

        /// <summary>
        /// colorSettings must not be null, because its properties are read directly.
        /// </summary>
        public async Task<IRenderingColorSettings> Parse(PreviewColorSettings colorSettings)
        {
            // The three loads run one after another, since each await finishes before the next
            // call starts. ConfigureAwait(false) resumes without the captured context.
            var sourceRgbProfile = await _colorManagement.LoadColorProfileOrDefaultAsync(colorSettings.RgbColorProfileName, ColorSpace.Rgb).ConfigureAwait(false);
            var sourceCmykProfile = await _colorManagement.LoadColorProfileOrDefaultAsync(colorSettings.CmykColorProfileName, ColorSpace.Cmyk).ConfigureAwait(false);
            var sourceGrayscaleProfile = await _colorManagement.LoadColorProfileOrDefaultAsync(colorSettings.GrayscaleColorProfileName, ColorSpace.Grayscale).ConfigureAwait(false);

            var sourceProfiles = new SourceColorProfiles(sourceRgbProfile, sourceCmykProfile, sourceGrayscaleProfile);

            // A null, empty or whitespace-only name gives a null destination. Any other name goes
            // through LoadColorProfileAsync, which has no default fallback, and nothing here
            // catches its failures.
            var destinationProfile = string.IsNullOrWhiteSpace(colorSettings.HiResDestinationColorProfileName)
                ? null
                : await _colorManagement.LoadColorProfileAsync(colorSettings.HiResDestinationColorProfileName).ConfigureAwait(false);

            return new RenderingColorSettings(sourceProfiles, destinationProfile, _colorManagement.Srgb);
        }
    }
}
