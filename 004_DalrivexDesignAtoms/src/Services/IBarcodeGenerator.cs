/*
 * Draws barcode bitmaps in a ZXing BarcodeFormat at a given dpi and size, either from real content
 * or as a sample showing caption text in a named font.
 */
namespace Dalrivex.DesignAtoms.Services
{
    using Dalrivex.GraphicsMill;

    using ZXing;

    public interface IBarcodeGenerator
    {
        Bitmap CreateBarcodeImage(string content, BarcodeFormat barcodeFormat, float dpi, int size);

        Bitmap CreateBarcodeSampleImage(BarcodeFormat barcodeFormat, float dpi, int size, string text, string postScriptName);
    }
}
