/*
 * Internal tag for PDF/VT value kinds; String is 0.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
    internal enum PdfVtValueType
    {
        String = 0,
        Name = 1,
        Int = 2,
        Dictionary = 3,
        Boolean = 4
    }
}
