/*
 * Appends a SetAlpha step to a pipeline whose output would otherwise have no alpha channel,
 * judging that output by scanning the elements from the end.
 */
namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    using System.Linq;
    using Dalrivex.GraphicsMill;

    public static partial class PipelineExtensionMethods
    {
        public static void EnsureSetAlphaChannel(this Pipeline pipeline)
        {
            bool? fillAlpha = null;
            // Walking backwards means the ColorConverter or ScaleAlpha nearest the output decides,
            // and elements before it are not inspected.
            foreach (var element in pipeline.Reverse())
            {
                var colorConverter = element as Dalrivex.GraphicsMill.Transforms.ColorConverter;
                if (colorConverter != null)
                {
                    fillAlpha = colorConverter.DestinationPixelFormat.HasAlpha;
                    break;
                }

                if (element is Dalrivex.GraphicsMill.Transforms.ScaleAlpha)
                {
                    // ScaleAlpha makes image with alpha channel.
                    fillAlpha = true;
                    break;
                }
            }

            // If we don't have ColorConverter in pipeline, then check first image.
            if (!fillAlpha.HasValue)
            {
                var image = pipeline.First() as IImageParams;
                // If the first element is not IImageParams, the output is treated as lacking
                // alpha, so SetAlpha gets added.
                fillAlpha = image != null ? image.PixelFormat.HasAlpha : false;
            }

            if (fillAlpha == false)
            {
                pipeline.Add(new Dalrivex.GraphicsMill.Transforms.SetAlpha(1f));
            }
        }
    }
}
