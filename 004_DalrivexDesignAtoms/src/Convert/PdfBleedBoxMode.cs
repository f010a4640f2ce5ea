/*
 * Three ways to treat a PDF bleed box: apply, crop or ignore.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    public enum PdfBleedBoxMode
    {
        Apply,
        Crop,
        Ignore
    }
}
