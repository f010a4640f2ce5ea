/*
 * Decides from a GraphicsMill pipeline's element chain what pixel data leaves its end, and appends
 * the emboss steps to a pipeline. Both query methods walk the elements from last to first and stop
 * at the first element that fixes the answer. They fall back to a source description when nothing
 * in the chain decides. The Emboss extension hands its work to ImageProcessing.Emboss.
 */
using System.Linq;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static partial class PipelineExtensionMethods
    {
        public static bool HasAlphaChannel(this Pipeline pipeline)
        {
            // Walking backwards lets the element nearest the output win. For reader (RGB) →
            // SetAlpha → ColorConverter to a format without alpha, the converter is met first and
            // the answer is false.
            foreach (PipelineElement element in pipeline.Reverse())
            {
                if (element is ColorConverter colorConverter)
                {
                    return colorConverter.DestinationPixelFormat.HasAlpha;
                }
                
                if (element is SetAlpha)
                {
                    return true;
                }

                if (element is ScaleAlpha)
                {
                    return true;
                }
            }

            // No element changed alpha, so the answer comes from the first element, which is the
            // source when it describes image parameters; otherwise false.
            if (!(pipeline.First() is IImageParams imageParams))
            {
                return false;
            }
            
            return imageParams.PixelFormat.HasAlpha;
        }

        public static PixelFormat GetLastPixelFormat(this Pipeline pipeline, IImageParams source, out ColorProfile colorProfile)
        {
            // SetAlpha and ScaleAlpha are not checked here, so unlike HasAlphaChannel they do not
            // affect the result; only converters, bitmaps and generators fix format and profile.
            foreach (var element in pipeline.Reverse())
            {
                if (element is ColorConverter converter)
                {
                    colorProfile = converter.DestinationProfile;
                    return converter.DestinationPixelFormat;
                }
						
                if (element is Bitmap bitmap)
                {
                    colorProfile = bitmap.ColorProfile;
                    return bitmap.PixelFormat;
                }
						
                if (element is ImageGenerator generator)
                {
                    colorProfile = generator.ColorProfile;
                    return generator.PixelFormat;
                }
            }
					
            // No element in the chain set a format, so the caller-supplied source description
            // supplies both the format and the profile.
            colorProfile = source.ColorProfile;
            return source.PixelFormat;
        }

        public static Pipeline Emboss(this Pipeline pipeline, DesignAtoms.ImageProcessing.EmbossSettings settings)
        {
            DesignAtoms.ImageProcessing.Emboss.AddToPipeline(pipeline, settings);
            
            // Returns the same pipeline so calls can be chained.
            return pipeline;
        }
    }
}
