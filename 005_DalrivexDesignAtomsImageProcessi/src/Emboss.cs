/*
 * Adds an emboss effect to image pipelines, optionally inverting the image first. EmbossSettings
 * carries the four parameters unchanged. GetPipelineElements builds the ordered element list,
 * AddToPipeline appends it, and ApplyToReader runs reader → elements → writer into a stream in one
 * pass.
 */
using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Pipeline = Dalrivex.GraphicsMill.Pipeline;

namespace Dalrivex.DesignAtoms.ImageProcessing
{
    /// <summary>
    /// Immutable after construction; each value goes unchanged to the GraphicsMill Emboss transform
    /// or decides the optional invert.
    /// </summary>
    public class EmbossSettings
    {
        public EmbossSettings(float angle, int depth, int strength, bool shouldInvert = false)
        {
            Angle = angle;
            Depth = depth;
            Strength = strength;
            ShouldInvert = shouldInvert;
        }

        public float Angle { get; }
        
        public int Depth { get; }
        
        public int Strength { get; }
        
        public bool ShouldInvert { get; }
    }

    public class Emboss
    {
        public static List<PipelineElement> GetPipelineElements(EmbossSettings settings)
        {
            var result = new List<PipelineElement>();
            
            // Invert is added before the emboss so that the emboss works on the inverted image;
            // reversing the order would give a different result.
            if (settings.ShouldInvert)
            {
                result.Add(new Invert());
            }

            var embossTransform = new Dalrivex.GraphicsMill.Transforms.Emboss(settings.Angle, settings.Depth, settings.Strength);
            result.Add(embossTransform);

            return result;
        }

        public static void AddToPipeline(Pipeline pipeline, EmbossSettings settings)
        {
            // Elements are appended in list order, so invert stays ahead of emboss and both follow
            // whatever the pipeline already holds.
            foreach (var pipelineElement in GetPipelineElements(settings))
            {
                pipeline.Add(pipelineElement);
            }
        }

        public static void ApplyToReader(ImageReader imageReader, EmbossSettings embossSettings, WriterSettings writerSettings, Stream result)
        {
            var pipeline = new Pipeline();
            
            using (var imageWriter = ImageWriter.Create(result, writerSettings)) 
            {
                // The reader must come first and the writer last so that pixels flow from the
                // source, through the emboss elements, into the stream.
                pipeline.Add(imageReader);
                pipeline.Emboss(embossSettings);
                pipeline.Add(imageWriter);
					
                // Run happens inside the using block because the writer is disposed at its end.
                pipeline.Run();
            }
        }
    }
}
