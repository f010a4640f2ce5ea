using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using NLog;
using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
using ModelFileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// File extensions, MIME types and writer settings of image formats, and image sizes read from
    /// the file cache or a stream. Formats are matched by name, so the imaging library's formats
    /// and the model's formats share one table.
    /// </summary>
    public static class ImageUtils
    {
        private const long ExifOrientationId = 4026532114L;

        private static readonly Dictionary<string, string> _extensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Jpeg", "jpg" }, { "Png", "png" }, { "Png24", "png" }, { "PngPsd", "png" },
            { "Gif", "gif" }, { "Gif87A", "gif" }, { "Gif89A", "gif" }, { "GifMultiple", "gif" },
            { "Tiff", "tif" }, { "Bmp", "bmp" }, { "Psd", "psd" }, { "Pdf", "pdf" },
            { "Svg", "svg" }, { "SvgUncompressed", "svg" }, { "Eps", "eps" }, { "Tga", "tga" },
            { "WebP", "webp" }, { "Jp2", "jp2" }, { "Wmf", "wmf" }, { "Emf", "emf" },
            { "Icon", "ico" }, { "Ico", "ico" }, { "Idml", "idml" }, { "Ai", "ai" }
        };

        private static readonly Dictionary<string, string> _mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "jpg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" }, { "tif", "image/tiff" },
            { "bmp", "image/bmp" }, { "psd", "image/vnd.adobe.photoshop" }, { "pdf", "application/pdf" },
            { "svg", "image/svg+xml" }, { "eps", "application/postscript" }, { "ai", "application/postscript" },
            { "tga", "image/x-tga" }, { "webp", "image/webp" }, { "jp2", "image/jp2" }, { "wmf", "image/wmf" },
            { "emf", "image/emf" }, { "ico", "image/x-icon" }, { "idml", "application/vnd.adobe.indesign-idml-package" }
        };

        /// <summary>
        /// The extension without its dot, or null for a format without one.
        /// </summary>
        public static string GetImageExtension(FileFormat format)
        {
            return GetExtension(format.ToString());
        }

        public static string GetImageExtension(this ModelFileFormat format)
        {
            return GetExtension(format.ToString());
        }

        /// <summary>
        /// Recognizes the format from the stream's content; the stream position is restored.
        /// </summary>
        public static string GetImageExtension(Stream stream)
        {
            var position = stream.Position;
            try
            {
                return GetImageExtension(ImageReader.RecognizeFormat(stream));
            }
            finally
            {
                stream.Position = position;
            }
        }

        public static string GetImageMimeType(FileFormat format)
        {
            return GetMimeType(GetImageExtension(format));
        }

        public static string GetImageMimeType(ModelFileFormat format)
        {
            return GetMimeType(GetImageExtension(format));
        }

        public static WriterSettings GetWriterSettings(FileFormat format)
        {
            return GetWriterSettings(GetImageExtension(format));
        }

        public static WriterSettings GetWriterSettings(ModelFileFormat format)
        {
            return GetWriterSettings(GetImageExtension(format));
        }

        /// <summary>
        /// Size in pixels and resolution of a page of an image in the file cache.
        /// </summary>
        public static void GetImageSize(IFileCacheImageParamsReader reader, string fileId, int pageIndex, out Size size, out float dpiX, out float dpiY)
        {
            var imageParams = reader.GetSourceImageParams(fileId, pageIndex);
            size = new Size(imageParams.Width, imageParams.Height);
            dpiX = imageParams.DpiX;
            dpiY = imageParams.DpiY;
        }

        public static Size GetPageSize(IFileCacheImageParamsReader reader, string fileId, int pageIndex)
        {
            GetImageSize(reader, fileId, pageIndex, out var size, out _, out _);
            return size;
        }

        public static void GetImageSize(Stream stream, out Size size, out float dpiX, out float dpiY)
        {
            using (var reader = ImageReader.Create(stream))
            {
                size = new Size(reader.Width, reader.Height);
                dpiX = reader.DpiX;
                dpiY = reader.DpiY;
            }
        }

        /// <summary>
        /// True when the SVG document has a text element, i.e. its look depends on fonts.
        /// </summary>
        public static bool IsSvgContainsText(Stream stream)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "text")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the image turned upright as its EXIF orientation tells, in its own format, and
        /// returns the new stream positioned at its start. Orientations 2-8 are the mirror and
        /// quarter-turn cases of the EXIF specification; the turns are clockwise.
        /// </summary>
        public static Stream RotateByExif(ImageReader imageReader, ILogger logger)
        {
            var orientation = 1;
            if (imageReader.Exif != null && imageReader.Exif.Contains(ExifOrientationId))
            {
                var value = imageReader.Exif[ExifOrientationId];
                int.TryParse(((value as object[])?[0] ?? value)?.ToString(), out orientation);
            }

            var transforms = new List<PipelineElement>();
            var angle = orientation == 3 ? 180 : orientation == 5 || orientation == 6 ? 90 : orientation == 7 || orientation == 8 ? 270 : 0;
            if (angle != 0)
                transforms.Add(new Rotate(angle));
            if (orientation == 2 || orientation == 5 || orientation == 7)
                transforms.Add(new Flip(FlipType.Horizontal));
            if (orientation == 4)
                transforms.Add(new Flip(FlipType.Vertical));

            logger.Debug("Rotating image by EXIF orientation {0}.", orientation);

            var result = new MemoryStream();
            using (var writer = ImageWriter.Create(result, GetWriterSettings(imageReader.FileFormat)))
            {
                var pipeline = new Pipeline(imageReader);
                transforms.ForEach(pipeline.Add);
                pipeline.Add(writer);
                pipeline.Run();
            }

            transforms.ForEach(transform => transform.Dispose());
            result.Position = 0;
            return result;
        }

        private static string GetExtension(string formatName)
        {
            return _extensions.TryGetValue(formatName, out var extension) ? extension : null;
        }

        private static string GetMimeType(string extension)
        {
            return extension != null && _mimeTypes.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }

        private static WriterSettings GetWriterSettings(string extension)
        {
            switch (extension)
            {
                case "jpg": return new JpegSettings();
                case "png": return new PngSettings();
                case "gif": return new GifSettings();
                case "tif": return new TiffSettings();
                case "bmp": return new BmpSettings();
                case "tga": return new TgaSettings();
                case "webp": return new WebPSettings();
                case "pdf": return new PdfSettings();
                case "eps": return new EpsSettings();
                case "svg": return new SvgSettings();
                default: throw new NotSupportedException($"Writing images of type '{extension}' is not supported.");
            }
        }
    }
}
