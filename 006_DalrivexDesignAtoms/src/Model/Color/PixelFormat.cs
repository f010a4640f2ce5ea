namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// Pixel formats of the design model; GmConverters.PixelFormatConverter maps each one to the
    /// imaging library's format of the same name.
    /// </summary>
    public enum PixelFormat
    {
        Undefined,
        Format1bppIndexed,
        Format4bppIndexed,
        Format8bppIndexed,
        Format8bppGrayscale,
        Format16bppAgrayscale,
        Format16bppGrayscale,
        Format32bppAgrayscale,
        Format24bppRgb,
        Format32bppArgb,
        Format32bppRgb,
        Format48bppRgb,
        Format64bppArgb,
        Format32bppCmyk,
        Format40bppAcmyk,
        Format64bppCmyk,
        Format80bppAcmyk,
        Format8bppSpot,
        Format16bppAspot,
        Format24bppLab,
        Format48bppLab,
        Format32bppAlab,
        Format64bppAlab
    }
}
