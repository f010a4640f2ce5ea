using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Dalrivex.DesignAtoms.Exceptions;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// A file read for download: its content, MIME type and name.
    /// </summary>
    public class CcFile
    {
        public CcFile(Stream stream, string mimeType, string name)
        {
            Stream = stream;
            MimeType = mimeType;
            Name = name;
        }

        public Stream Stream { get; }
        public string MimeType { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Reads a gallery file as it is, or, when a crop area, a size or an angle is given, as the
    /// image cut to the crop area, turned by the angle (degrees, clockwise) and scaled to the size
    /// (an empty crop area is the whole image, an empty size the cut part's size). PNG and GIF
    /// images stay PNG, the others become JPEG.
    /// </summary>
    public class CcFileReader : ICcFileReader
    {
        public CcFile GetFile(string filePath, Rectangle cropArea, Size fileSize, float angle)
        {
            var name = Path.GetFileName(filePath);
            if (!File.Exists(filePath))
            {
                throw new CcArgumentException($"File {name} not found", nameof(filePath), name);
            }

            if (cropArea.IsEmpty && fileSize.IsEmpty && angle == 0)
            {
                return new CcFile(File.OpenRead(filePath), MimeMapping.GetMimeMapping(filePath), name);
            }

            if (cropArea.Width < 0 || cropArea.Height < 0 || fileSize.Width < 0 || fileSize.Height < 0)
            {
                throw new CcArgumentException("The crop area and the size must not be negative", nameof(cropArea), name);
            }

            Bitmap source;
            try
            {
                source = new Bitmap(filePath);
            }
            catch (ArgumentException)
            {
                throw new CcArgumentException($"File {name} is not a raster image", nameof(filePath), name);
            }

            using (source)
            {
                var crop = cropArea.Width == 0 || cropArea.Height == 0
                    ? new Rectangle(Point.Empty, source.Size)
                    : cropArea;
                if (!new Rectangle(Point.Empty, source.Size).Contains(crop))
                {
                    throw new CcArgumentException("The crop area lies outside the image", nameof(cropArea), name);
                }

                var size = fileSize.Width == 0 || fileSize.Height == 0 ? crop.Size : fileSize;
                using (var result = Draw(source, crop, size, angle))
                {
                    var png = source.RawFormat.Equals(ImageFormat.Png) || source.RawFormat.Equals(ImageFormat.Gif);
                    var stream = new MemoryStream();
                    result.Save(stream, png ? ImageFormat.Png : ImageFormat.Jpeg);
                    stream.Position = 0;
                    var extension = png ? ".png" : ".jpg";
                    return new CcFile(stream, png ? "image/png" : "image/jpeg", Path.GetFileNameWithoutExtension(name) + extension);
                }
            }
        }

        /// <summary>
        /// The crop scaled to size, turned by angle about its centre on a canvas that holds all of
        /// it.
        /// </summary>
        private static Bitmap Draw(Image source, Rectangle crop, Size size, float angle)
        {
            var radians = angle * Math.PI / 180;
            var cos = Math.Abs(Math.Cos(radians));
            var sin = Math.Abs(Math.Sin(radians));
            var width = (int)Math.Ceiling(size.Width * cos + size.Height * sin);
            var height = (int)Math.Ceiling(size.Width * sin + size.Height * cos);

            var result = new Bitmap(Math.Max(width, 1), Math.Max(height, 1), PixelFormat.Format32bppArgb);
            using (var graphics = System.Drawing.Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.TranslateTransform(result.Width / 2f, result.Height / 2f);
                graphics.RotateTransform(angle);
                graphics.DrawImage(source,
                    new Rectangle(-size.Width / 2, -size.Height / 2, size.Width, size.Height),
                    crop, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
