namespace Dalrivex.DesignAtoms.Model.Configuration
{
    /// <summary>
    /// Image and document file formats of the design model; GmConverters.FileFormatConverter maps
    /// them to the imaging library's.
    /// </summary>
    public enum FileFormat
    {
        Unknown,
        Bmp,
        Emf,
        Eps,
        Exif,
        Gif87A,
        Gif89A,
        GifMultiple,
        Ico,
        Icon,
        Idml,
        Jp2,
        Jpeg,
        Pdf,
        Png,
        Psd,
        Svg,
        Tga,
        Tiff,
        Wmf,
        Png24,
        PngPsd,
        SvgUncompressed
    }
}
