/*
 * Known image file formats; Unknown is 0, so an unset value reads as unknown.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    public enum FileFormat
    {
        Unknown = 0,
        Jpeg = 1,
        Bmp = 2,
        Png = 3,
        Tiff = 4,
        Gif = 5,
        Psd = 6,
        Pdf = 7,
        Raw = 8,
        Eps = 9,
        WebP = 10,
        Tga = 11,
        Svg = 12,
        Idml = 13,
        Ai = 14,
        Custom = 15,
        /// <summary>
        /// Gif87A, Gif89A and GifMultiple are separate members from Gif (5), not aliases of it.
        /// </summary>
        Gif87A = 16,
        Gif89A = 17,
        GifMultiple = 18,
        Jp2 = 19,
        Wmf = 20,
        Emf = 21,
        Icon = 22,
        Ico = 23,
        Exif = 24,
        Cdr = 25
    }
}
