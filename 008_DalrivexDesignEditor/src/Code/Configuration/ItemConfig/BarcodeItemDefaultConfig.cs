/*
 * Adds barcode defaults to the shape settings: barcode permissions, a color string, and content
 * and options held as untyped objects.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes barcode default config during parse notebook
    /// </summary>
    public class BarcodeItemDefaultConfig : ShapeItemDefaultConfig
    {
        public BarcodePermissionsDefault BarcodePermissions;
        public string Color;

        public object BarcodeContent;

        public object BarcodeOptions;
    }
}
