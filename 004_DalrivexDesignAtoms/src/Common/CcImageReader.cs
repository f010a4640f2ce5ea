using System;
using System.IO;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using NLog;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Wraps a Graphics Mill ImageReader and reports Width, Height, DpiX and DpiY as they are after
    /// the EXIF orientation is applied.
    /// </summary>
    public class CcImageReader : IImageParams, IDisposable
    {
        private readonly ImageReader _reader;

        private readonly int _angle;
        private readonly bool _swapSides;
        private readonly bool _disposeReader;

        /// <summary>
        /// disposeReader is true only for readers created here from a file or stream. A reader
        /// passed in stays the caller's to dispose.
        /// </summary>
        private CcImageReader(ImageReader reader, bool disposeReader)
        {
            _reader = reader;
            _angle = GetExifRotateAngle(_reader);
            // A quarter turn either way swaps the axes, so width/height and the DPI pair are
            // exchanged. 180 degrees keeps them.
            _swapSides = Math.Abs(_angle) == 90;
            _disposeReader = disposeReader;
        }

        public CcImageReader(ImageReader reader)
            : this(reader, false)
        {
        }

        public CcImageReader(string fileName)
            : this(ImageReader.Create(fileName), true)
        {
        }

        public CcImageReader(Stream stream)
            : this(ImageReader.Create(stream), true)
        {
        }

        /// <summary>
        /// Gets a collection of image inks. Reader reads inks if the overall number of channels minus one (alpha-channel) equals to the number of inks.
        /// </summary>
        public Ink Ink => _reader.Ink;

        /// <summary>
        /// Gets an image color palette. Reader reads a palette if the image pixel format is indexed.
        /// </summary>
        public ColorPalette Palette => _reader.Palette;

        /// <summary>
        /// Gets an image color profile. Reader reads a color profile if the image has one.
        /// </summary>
        public ColorProfile ColorProfile => _reader.ColorProfile;

        /// <summary>
        /// Gets the vertical resolution of the image.
        /// </summary>
        public float DpiY => _swapSides ? _reader.DpiX : _reader.DpiY;

        /// <summary>
        /// Gets the horizontal resolution of the image.
        /// </summary>
        public float DpiX => _swapSides ? _reader.DpiY : _reader.DpiX;

        /// <summary>
        /// Gets the pixel format of the image (if the image has several channels then returns pixel format for the dominant channel).
        /// </summary>
        public PixelFormat PixelFormat => _reader.PixelFormat;

        /// <summary>
        /// Gets height of the image.
        /// </summary>
        public int Height => _swapSides ? _reader.Width : _reader.Height;

        /// <summary>
        /// Gets width of the image.
        /// </summary>
        public int Width => _swapSides ? _reader.Height : _reader.Width;
        public FileFormat FileFormat => _reader.FileFormat;
        public void Dispose()
        {
            if (_disposeReader)
                _reader.Dispose();
        }

        /// <summary>
        /// Each call adds another Rotate receiver to the reader, so build one pipeline per reader.
        /// </summary>
        public Pipeline GetPipeline()
        {
            if (_angle != 0)
                _reader.Receivers.Add(new Rotate(-_angle));

            // A PSD is read from its merged frame. One without a merged frame is rejected.
            if (_reader is PsdReader reader)
            {
                if (reader.MergedImageFrame == null)
                    throw new MediaUnsupportedException("Cannot read merged image frame from PSD.");

                return reader.MergedImageFrame;
            }

            return _reader;
        }

        public static IdmlReader CreateIdmlReader(string filename, FontRegistry fontRegistry, float dpiX, float dpiY, IExternalConverter externalConverter, Logger logger=null)
        {
            return CreateIdmlReader(new IdmlReader(filename, fontRegistry, dpiX, dpiY), externalConverter, logger);
        }

        public static IdmlReader CreateIdmlReader(Stream designStream, FontRegistry fontRegistry, float dpiX, float dpiY, IExternalConverter externalConverter, Logger logger=null)
        {
            return CreateIdmlReader(new IdmlReader(designStream, fontRegistry, dpiX, dpiY), externalConverter, logger);
        }

        private static IdmlReader CreateIdmlReader(IdmlReader reader, IExternalConverter externalConverter, Logger logger = null)
        {
            // Without a converter no handler is attached, and unknown images get the reader's
            // default handling.
            if (externalConverter != null)
                reader.UnknownImageRead += (sender, args) =>
                {
                    // Images with no data, or in a format the converter cannot take, leave the
                    // args unset.
                    if (args.Stream == null) return;

                    if (!externalConverter.CanConvert(args.Stream)) return;

                    var pdfPath = externalConverter.Convert(args.Stream);

                    // A PDF result gives the content of its first page. Any other result is drawn
                    // at the origin of a container built from it.
                    using (var graphicFile = ImageReader.Create(pdfPath))
                    {
                        if (graphicFile is PdfReader pdfReader)
                        {
                            args.GraphicsContainer = pdfReader.Frames[0].GetContent();
                        }
                        else
                        {
                            var gc = new GraphicsContainer(graphicFile);
                            using (var graphics = gc.GetGraphics())
                            {
                                graphics.DrawImage(graphicFile, 0, 0);
                            }
                            args.GraphicsContainer = gc;
                        }
                    }

                    // The delete runs only after the using block has released the file. A failed
                    // delete is logged, not thrown.
                    try
                    {
                        File.Delete(pdfPath);
                    }
                    catch (System.Exception e)
                    {
                        logger?.WarnExt($"Unable to delete temp file {pdfPath}. Reason: {e.Message}");
                    }
                };

            return reader;
        }

        /// <summary>
        /// Returns the rotation in degrees for the EXIF orientation, or 0 when there is no EXIF
        /// data or no orientation entry.
        /// </summary>
        private static int GetExifRotateAngle(ImageReader reader)
        {
            //see: https://www.exif.org/Exif2-2.PDF page 18 for reference and https://exiv2.org/tags.html for constants

            if (reader.Exif == null)
                return 0;

            var gmExifDictionary = new ExifDictionary(reader.Exif);

            const long exifOrientationTag = 4026532114;

            if (gmExifDictionary.Contains(exifOrientationTag) == false)
                return 0;

            var value = (object[])gmExifDictionary.GetItemArray(exifOrientationTag);

            // Only the first item is read. Values other than the four listed give 0: no rotation
            // and no axis swap.
            switch (value[0].ToString())
            {
                case "1":
                    return 0;
                case "8":
                    return 90;
                case "3":
                    return 180;
                case "6":
                    return -90;
                default:
                    return 0;
            }
        }
    }
}
