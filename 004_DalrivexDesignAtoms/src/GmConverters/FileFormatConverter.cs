/*
 * Maps file-format values between the model's configuration enum and the imaging codec library's
 * FileFormat, with one switch per direction. All named members map to the same-named member on the
 * other side, except PngPsd, which the library has no value for and which is written out as Png.
 * ToModel therefore returns Png for it, so PngPsd doesn't survive a round trip, while every other
 * named value does. Formats that no case names throw NotImplementedException with the value in its
 * message.
 */
using Dalrivex.DesignAtoms.Model.Configuration;
using System;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class FileFormatConverter
    {
        /// <summary>
        /// Seventeen library values are reachable. Icon and Ico stay distinct, as do Gif87A, Gif89A
        /// and GifMultiple, because each has its own case.
        /// </summary>
        public static Dalrivex.GraphicsMill.Codecs.FileFormat ToGm(this Dalrivex.DesignAtoms.Model.Configuration.FileFormat source)
        {
            switch (source)
            {
                case FileFormat.Psd:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Psd;

                case FileFormat.Jp2:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Jp2;

                case FileFormat.Wmf:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Wmf;

                case FileFormat.Icon:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Icon;

                case FileFormat.Emf:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Emf;

                case FileFormat.Ico:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Ico;

                case FileFormat.Jpeg:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Jpeg;

                case FileFormat.Exif:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Exif;

                case FileFormat.Png:
                // PngPsd falls through to Png: PngPsd.ToGm() gives Png, and Png.ToModel() gives
                // Png again. Code that must tell the two apart has to keep the model value.
                case FileFormat.PngPsd:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Png;

                case FileFormat.Tga:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Tga;

                case FileFormat.Tiff:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Tiff;

                case FileFormat.Gif87A:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Gif87A;

                case FileFormat.Gif89A:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Gif89A;

                case FileFormat.Bmp:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Bmp;

                case FileFormat.Pdf:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Pdf;

                case FileFormat.Svg:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.Svg;

                case FileFormat.GifMultiple:
                    return Dalrivex.GraphicsMill.Codecs.FileFormat.GifMultiple;

                default:
                    throw new NotImplementedException(string.Format("Unexpected FileFormat: {0}.", source));
            }
        }

        /// <summary>
        /// Inverse mapping for the seventeen library members; it can never produce PngPsd.
        /// </summary>
        public static Dalrivex.DesignAtoms.Model.Configuration.FileFormat ToModel(this Dalrivex.GraphicsMill.Codecs.FileFormat source)
        {
            switch (source)
            {
                case Dalrivex.GraphicsMill.Codecs.FileFormat.Psd:
                    return FileFormat.Psd;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Jp2:
                    return FileFormat.Jp2;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Wmf:
                    return FileFormat.Wmf;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Icon:
                    return FileFormat.Icon;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Emf:
                    return FileFormat.Emf;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Ico:
                    return FileFormat.Ico;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Jpeg:
                    return FileFormat.Jpeg;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Exif:
                    return FileFormat.Exif;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Png:
                    return FileFormat.Png;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Tga:
                    return FileFormat.Tga;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Tiff:
                    return FileFormat.Tiff;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Gif87A:
                    return FileFormat.Gif87A;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Gif89A:
                    return FileFormat.Gif89A;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Bmp:
                    return FileFormat.Bmp;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Pdf:
                    return FileFormat.Pdf;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.Svg:
                    return FileFormat.Svg;

                case Dalrivex.GraphicsMill.Codecs.FileFormat.GifMultiple:
                    return FileFormat.GifMultiple;

                default:
                    // An unnamed library value throws here rather than falling back to some
                    // default format.
                    throw new NotImplementedException(string.Format("Unexpected FileFormat: {0}.", source));
            }
        }
    }
}
