/*
 * Validates the effective high-resolution output settings of every print area of a product.
 * ValidateConfig resolves each print area's settings through the merge utility and compares each
 * one with the first to warn about differing output parameters. It also checks each one for a PDF
 * and Indexed color space pairing, which throws ColorSpaceNotSupportedException. Differences only
 * produce a warning, while the unsupported pairing stops validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;

using NLog;
using ColorSpace = Dalrivex.GraphicsMill.ColorSpace;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;

namespace Dalrivex.DesignAtoms.Validators
{
    internal class RenderingConfigValidator
    {
        private readonly ILogger _logger;
        private readonly IMergeUtil _mergeUtil;

        public RenderingConfigValidator(ILogger logger, IMergeUtil mergeUtil)
        {
            _logger = logger;
            _mergeUtil = mergeUtil;
        }

        public void ValidateConfig(RenderingConfig renderingConfig, Product product)
        {
            // Get effective configs for all print areas
            var configs = product
                .Surfaces
                .SelectMany(surface => surface.PrintAreas)
                .Select(
                    x => renderingConfig.GetHiResOutputRendering(_mergeUtil, x))
                .ToArray();
            
            // No configs - nothing to validate
            if (!configs.Any())
            {
                // A product with no print areas yields no configs and passes.
                return;
            }
            
            var first = configs.First();
            // Each config is compared with the first one, not with its neighbour, so with three
            // areas the pairs are (1,2) and (1,3); with one area the loop does not run.
            foreach (var other in configs.Skip(1))
            {
                CheckNoInconsistentParams(first, other);
                CheckCompatibilityColorSpacesAndFileFormats(other);
            }

            // The first config is checked after the loop, so a later print area with the
            // unsupported pairing throws before the first is examined.
            CheckCompatibilityColorSpacesAndFileFormats(first);
        }
        
        private void CheckNoInconsistentParams(
            RenderingConfig.HiResOutputRendering first,
            RenderingConfig.HiResOutputRendering other)
        {
            var wrongParams = new List<string>();

            // Dpi goes through a nullable float comparison helper instead of the != operator used
            // for the other fields.
            if (!Model.Math.Utils.EqualsOfNullableFloats(first?.Dpi, other?.Dpi))
            {
                wrongParams.Add(nameof(RenderingConfig.HiResOutputRendering.Dpi));
            }

            if (first?.FileFormat != other.FileFormat)
            {
                wrongParams.Add(nameof(RenderingConfig.HiResOutputRendering.FileFormat));
            }

            if (first?.ColorSpace != other.ColorSpace)
            {
                wrongParams.Add(nameof(RenderingConfig.HiResOutputRendering.ColorSpace));
            }

            if (first?.Compression != other.Compression)
            {
                wrongParams.Add(nameof(RenderingConfig.HiResOutputRendering.Compression));
            }

            if (first?.JpegCompressionQuality != other.JpegCompressionQuality)
            {
                wrongParams.Add(
                    nameof(RenderingConfig.HiResOutputRendering.JpegCompressionQuality));
            }

            // The comparison against true counts a null first, and so a null result, as a
            // mismatch.
            if (first?.PdfMetadata.Equals(other.PdfMetadata) != true)
            {
                wrongParams.Add(nameof(RenderingConfig.HiResOutputRendering.PdfMetadata));
            }

            if (wrongParams.Count <= 0)
            {
                return;
            }

            // Mismatches only warn, listing the parameter names, e.g. "Wrong params: Dpi,
            // ColorSpace.".
            _logger.Warn("Inconsistent rendering params between surfaces / print areas." +
                "Wrong params: " + string.Join(", ", wrongParams) + ".");
        }

        private void CheckCompatibilityColorSpacesAndFileFormats(RenderingConfig.HiResOutputRendering config)
        {
            // PDF format with Indexed color space is not supported 
            if (config.FileFormat.Value == FileFormat.Pdf && config.ColorSpace == ColorSpace.Indexed)
            {
                var logMessage = $"{config.FileFormat} format does not support {config.ColorSpace} color space";
                _logger.Warn(logMessage);
                // The same message is both logged and carried by the exception, e.g. "Pdf format
                // does not support Indexed color space".
                throw new ColorSpaceNotSupportedException(logMessage);
            }
        }
    }
}
