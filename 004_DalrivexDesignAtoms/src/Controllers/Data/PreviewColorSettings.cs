/*
 * Names of the color profiles used for previews: source RGB, CMYK and grayscale, plus an optional
 * high-resolution destination profile.
 */
namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class PreviewColorSettings
    {
        public string RgbColorProfileName { get; set; }
        public string CmykColorProfileName { get; set; }
        public string GrayscaleColorProfileName { get; set; }
        public string HiResDestinationColorProfileName { get; set; }
    }
}
