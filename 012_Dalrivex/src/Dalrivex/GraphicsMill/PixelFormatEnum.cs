/*
 * Names each pixel format by bit depth, channel layout and colour model, each with its own integer
 * code, so one value names exactly one format. FormatUnknown is 0, so a field of this type left at
 * its default reads as unknown. Renumbering a member changes the value that any code already using
 * it sees.
 */
namespace Dalrivex.GraphicsMill
{
    public enum PixelFormatEnum
    {
        FormatUnknown = 0,
        Format1bppIndexed = 16974081,
        Format4bppIndexed = 16974850,
        Format8bppIndexed = 16975875,
        Format16bppGrayscale = 303042564,
        Format24bppRgb = 21108744,
        Format32bppRgb = 21110793,
        Format32bppArgb = 23470090,
        Format48bppRgb = 17838092,
        Format64bppArgb = 20201485,
        Format32bppCmyk = 335552527,
        Format40bppAcmyk = 335816724,
        Format8bppGrayscale = 301991952,
        Format16bppAgrayscale = 302256145,
        Format32bppAgrayscale = 303308818,
        Format64bppCmyk = 336609299,
        Format80bppAcmyk = 336875541,
        Format24bppLab = 553654294,
        Format48bppLab = 554709015,
        Format32bppAlab = 553918488,
        Format64bppAlab = 554975257,
        Format8bppSpot = 1157629978,
        Format16bppAspot = 1157894171,
        Format16bppSpot = 1157632028,
        Format32bppAspot = 1157898269
    }
}
