using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.ImageProcessing.Effects;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.DesignAtoms.Canvas.Effects
{
    /// <summary>
    /// Turns image effects into pipeline elements appended after the pipeline that reads the image.
    /// </summary>
    public static class EffectsHandler
    {
        /// <summary>
        /// Black-and-white effects dither to one bit per pixel, so the image is brought to the
        /// high-resolution size first or the dots would show.
        /// </summary>
        public static bool IsUpscaleRequired(ImageEffect effect)
        {
            return effect == ImageEffect.BlackAndWhite || effect == ImageEffect.BlackAndWhiteWithColorDataset;
        }

        /// <summary>
        /// Every effect except none works on pixels, so vector content is rasterized before it.
        /// </summary>
        public static bool IsRasterizationRequired(ImageEffect effect)
        {
            return effect != ImageEffect.None;
        }

        /// <summary>
        /// Black and white: the legacy threshold when the configuration asks for it, otherwise
        /// dithering; the contone variant keeps grey levels instead of dithering.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElementsBlackAndWhite(IConfiguration configuration, IImageParams source,
            Pipeline currentPipeline, bool contone)
        {
            if (configuration.LegacyBlackAndWhiteEffectEnabled)
                return BlackAndWhiteLegacy.GetPipelineElements(source, currentPipeline, false);

            var lastPixelFormat = currentPipeline.GetLastPixelFormat(source, out _);
            var resultPixelFormat = lastPixelFormat.HasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            if (contone)
                return new List<PipelineElement> { new ColorConverter(PixelFormat.Format8bppGrayscale), new ColorConverter(resultPixelFormat) };

            return BlackAndWhite.GetPipelineElements(currentPipeline, resultPixelFormat, DitheringType.FloydSteinberg, 0.7f, false);
        }

        /// <summary>
        /// Colorize: the image loses its colour and the effect colour, converted into the target
        /// pixel format, is multiplied over the grey levels.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElements(ColorizeEffect effect, Pipeline currentPipeline,
            IColorManagement colorManagement, ISourceColorProfiles sourceProfiles, ColorProfile targetDeviceProfile,
            IGmColorConverter gmColorConverter, IColorProfilesProvider profilesProvider, IList<IDisposable> deps)
        {
            var colorSettings = new RenderingColorSettings(sourceProfiles, targetDeviceProfile, null);
            var color = colorManagement.ConvertColor(gmColorConverter.ToGmColor(effect.Color, profilesProvider), colorSettings,
                effect.DestinationPixelFormat);
            deps?.Add(color);

            return new List<PipelineElement>
            {
                new Desaturate(),
                new ColorOverlay(color, BlendMode.Multiply)
            };
        }

        /// <summary>
        /// Filters: brightness, contrast, hue and saturation when set, then grayscale or sepia.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElements(FiltersEffect effect, IImageParams source, Pipeline currentPipeline,
            IColorManagement colorManagement, IRenderingColorSettings colorSettings)
        {
            var result = new List<PipelineElement>();

            if (effect.Brightness != 0)
                result.Add(new Brightness(effect.Brightness / 100f));
            if (effect.Contrast != 0)
                result.Add(new Contrast(effect.Contrast / 100f));
            if (effect.Hue != 0 || effect.Saturation != 0)
                result.Add(new AdjustHsl(effect.Hue / 360f, effect.Saturation / 100f, 0f));

            if (effect.Grayscale || effect.Sepia)
                result.Add(new Desaturate());

            if (effect.Sepia)
            {
                var sepia = colorManagement.ConvertColor(RgbColor.FromRgb(112, 66, 20), colorSettings,
                    currentPipeline.GetLastPixelFormat(source, out _).ToModel());
                result.Add(new ColorOverlay(sepia, BlendMode.Color));
            }

            return result;
        }

        /// <summary>
        /// How far, from 0 to 1 of the full range, a channel may differ from a picked colour and
        /// still be erased by auto erase.
        /// </summary>
        public const float AutoEraseThreshold = 0.1f;

        /// <summary>
        /// Auto erase: the colour picked at each point becomes transparent all over the image.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElements(AutoEraseEffect effect)
        {
            var result = new List<PipelineElement>();
            foreach (var point in effect.Points)
                result.Add(new Transparentize(point.PointColor) { Threshold = AutoEraseThreshold });

            return result;
        }

        /// <summary>
        /// Picks the elements for one effect of a list: colorize, filters, crop, auto erase; other
        /// effects add none.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElements(BaseImageEffect effect, IConfiguration configuration, IImageParams source,
            Pipeline currentPipeline, IColorManagement colorManagement, IRenderingColorSettings colorSettings,
            IGmColorConverter gmColorConverter, IColorProfilesProvider profilesProvider, IList<IDisposable> deps)
        {
            switch (effect)
            {
                case ColorizeEffect colorize:
                    return GetPipelineElements(colorize, currentPipeline, colorManagement, colorSettings.SourceProfiles,
                        colorSettings.TargetDeviceProfile, gmColorConverter, profilesProvider, deps);
                case FiltersEffect filters:
                    return GetPipelineElements(filters, source, currentPipeline, colorManagement, colorSettings);
                case CropEffect crop:
                    return new List<PipelineElement> { new Crop(crop.X, crop.Y, crop.AfterCropWidth, crop.AfterCropHeight) };
                case AutoEraseEffect autoErase:
                    return GetPipelineElements(autoErase);
                default:
                    return new List<PipelineElement>();
            }
        }

        /// <summary>
        /// The elements for one effect an image is edited with: the colours are read with the
        /// default source profiles and no target device is simulated, as for print output.
        /// </summary>
        public static IEnumerable<PipelineElement> GetPipelineElements(BaseImageEffect effect, IConfiguration configuration, IImageParams source,
            Pipeline currentPipeline, IColorManagement colorManagement, IList<IDisposable> deps)
        {
            // The profile is loaded on the thread pool, so a request's synchronization context
            // cannot block its continuation.
            var profilesProvider = effect is ColorizeEffect colorize
                ? Task.Run(() => ColorProfilesPreloader.LoadProfileOf(colorManagement.ColorProfileManager, colorize.Color)).GetAwaiter().GetResult()
                : ColorProfilesPreloader.Empty;

            return GetPipelineElements(effect, configuration, source, currentPipeline, colorManagement,
                new RenderingColorSettings(colorManagement.DefaultSourceColorProfiles, null, null), new GmColorConverter(),
                profilesProvider, deps);
        }
    }
}
