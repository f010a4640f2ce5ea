/*
 * Three optional flags for changing barcode type, color and content; null means unset.
 */
namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    public class BarcodePermissionsDefault
    {
        public bool? AllowChangeBarcodeType;

        public bool? AllowChangeBarcodeColor;

        public bool? AllowChangeBarcodeContent;
    }
}
