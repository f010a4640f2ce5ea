/*
 * Works out the pixel format and color profile a pipeline will produce. It checks for a generator
 * in the pipeline first, then for the last color converter, and otherwise falls back to the source
 * image's own parameters.
 */
namespace Dalrivex.DesignAtoms.Common
{
    using System.Linq;
    using Dalrivex.GraphicsMill;
    using Dalrivex.GraphicsMill.Transforms;

    public static class PipelineUtils
    {
        public static PixelFormat GetLastPixelFormat(IImageParams source, Pipeline currentPipeline, out ColorProfile colorProfile)
        {
            var generator = currentPipeline.OfType<ImageGenerator>().FirstOrDefault();
            if (generator != null)
            {
                colorProfile = generator.ColorProfile;
                return generator.PixelFormat;
            }

            // The last converter is taken because later conversions decide the final output
            // format.
            var colorConverter = currentPipeline.OfType<ColorConverter>().LastOrDefault();
            if (colorConverter != null)
            {
                colorProfile = colorConverter.DestinationProfile;
                return colorConverter.DestinationPixelFormat;
            }

            colorProfile = source.ColorProfile;
            return source.PixelFormat;
        }
    }
}
