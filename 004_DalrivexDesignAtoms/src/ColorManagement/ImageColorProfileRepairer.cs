/*
 * Detects images whose embedded color profile cannot be used and writes a profile-free copy to a
 * temporary file. FixFile reads the image, and flags the profile if its color space differs from
 * the pixel format's or if a one-pixel conversion to sRGB through LittleCms rejects it. Only a
 * flagged image has its stream re-decoded and saved without a profile. The temp file path is
 * returned when a copy was written and null otherwise, and the stream is rewound to its starting
 * position before a normal return.
 */
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Transforms;

using Logger = Dalrivex.DesignAtoms.Services.Logger.ILogger;

using GmPixelFormat = Dalrivex.GraphicsMill.PixelFormat;

using System;
using System.IO;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class ImageColorProfileRepairer : IFileRepairer
    {
        public ImageColorProfileRepairer(IConfiguration configuration, IColorManagement colorManagement, Logger logger)
        {
            _configuration = configuration;
            _colorManagement = colorManagement;
            _logger = logger;
        }

        /// <summary>
        /// Opens the file read-only with shared read access and disposes it once the stream
        /// overload returns.
        /// </summary>
        public string FixFile(string filePath)
        {
            using (var fileData = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return FixFile(fileData);
            }
        }

        public string FixFile(Stream fileData)
        {
            return FixColorProfile(fileData, null);
        }

        private string FixColorProfile(Stream fileData, string filename)
        {
            string fixedFilePath = null;

            // Saved so that both the re-decode and the caller see the stream from where it
            // started, since reading the image advances it.
            long originalFilePosition = fileData.Position;

            using (var imageReader = new CcImageReader(fileData))
            {
                // An image without a profile is left alone and yields null.
                if (imageReader.ColorProfile != null && IsColorProfileIncorrectOrCorrupted(imageReader))
                {
                    _logger.Warning($"Image {filename} contains incorrect or corrupted color profile. The profile will be deleted.");

                    fileData.Position = originalFilePosition;
                    fixedFilePath = RemoveImageColorProfile(fileData, FileFormatConverter.ToModel(imageReader.FileFormat));
                }
            }

            fileData.Position = originalFilePosition;

            return fixedFilePath;
        }

        /// <summary>
        /// Two checks run in order. A color space mismatch is decided without touching the engine.
        /// Otherwise a 1x1 transparent pixel tagged with the profile is converted to 32bpp ARGB
        /// sRGB. Only CMInappropriateProfileException counts as a bad profile, and any other
        /// exception propagates to the caller.
        /// </summary>
        private bool IsColorProfileIncorrectOrCorrupted(IImageParams image)
        {
            if (image.PixelFormat.ColorSpace != image.ColorProfile.ColorSpace)
            {
                return true;
            }

            var pipeline = new Pipeline();
            try
            {
                pipeline.Add(new ImageGenerator(1, 1, image.PixelFormat, _colorManagement.GetTransparentColor(PixelFormatConverter.ToModel(image.PixelFormat)))
                { ColorProfile = image.ColorProfile });

                pipeline.Add(new ColorConverter
                {
                    DestinationPixelFormat = GmPixelFormat.Format32bppArgb,
                    DestinationProfile = _colorManagement.Srgb,
                    ColorManagementEngine = ColorManagementEngine.LittleCms
                });

                pipeline.Add(new Dalrivex.GraphicsMill.Bitmap());
                pipeline.Run();
            }
            catch (CMInappropriateProfileException)
            {
                return true;
            }
            finally
            {
                // Runs whether the conversion succeeded or threw, so the generator, converter and
                // bitmap are released on every path.
                pipeline.DisposeAllElements();
            }

            return false;
        }

        /// <summary>
        /// Decodes the whole image, drops its profile and saves it in the original format with that
        /// format's writer settings into the configured temp directory. Any failure, including from
        /// temp path generation, is rethrown as InvalidOperationException with the original as
        /// inner exception.
        /// </summary>
        private string RemoveImageColorProfile(Stream image, FileFormat format)
        {
            try
            {
                var tempFilePath = FsUtils.GetTempFilePath(_configuration.TempDirectory, format);

                using (var bitmap = new Bitmap(image))
                {
                    bitmap.ColorProfile = null;

                    bitmap.Save(tempFilePath, ImageUtils.GetWriterSettings(format));
                }

                return tempFilePath;
            }
            catch (System.Exception ex)
            {
                throw new InvalidOperationException("Unable to delete incorrect or corrupted color profile.", ex);
            }
        }

        private readonly IConfiguration _configuration;
        private readonly IColorManagement _colorManagement;
        private readonly Logger _logger;
    }
}
