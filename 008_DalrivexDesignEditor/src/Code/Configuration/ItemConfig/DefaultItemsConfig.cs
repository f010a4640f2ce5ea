/*
 * Groups one default configuration per design item kind. Plain, rich and arched text share
 * TextConfig, while images use the gallery settings, which add placeholder and content options.
 */
namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes default design items config during parse notebook
    /// </summary>
    public class DefaultItemsConfig
    {
        public GalleryItemConfig Image;
        public TextConfig Text;
        public TextConfig RichText;
        public TextConfig ArchedText;
        public BarcodeItemDefaultConfig Barcode;
        public LineItemDefaultConfig Line;
        public RectangleItemDefaultConfig Rectangle;
        public EllipseItemDefaultConfig Ellipse;
        public PlaceholderItemDefaultConfig Placeholder;
        public ShapeItemDefaultConfig Shape;
    }
}
