/*
 * Declares one abstract Visit overload for each of 18 item types, and a subclass must implement
 * all of them to perform its operation on every kind of design item.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using Dalrivex.DesignAtoms.Model.Items;

    public abstract class ItemVisitor
    {
        /// <summary>
        /// The overload that runs is chosen from the argument's compile-time type, not its runtime
        /// type.
        /// </summary>
        public abstract void Visit(SmartItem smart);

        public abstract void Visit(BarcodeItem barcode);

        public abstract void Visit(ImageItem image);

        public abstract void Visit(DashedLineItem dashedLine);
        
        public abstract void Visit(LineItem line);
        
        public abstract void Visit(EllipseItem ellipse);
        
        public abstract void Visit(PolylineItem polyline);
        
        public abstract void Visit(RectangleItem rectangle);
        
        public abstract void Visit(PlainTextItem plainText);

        public abstract void Visit(BoundedTextItem boundedText);

        public abstract void Visit(CurvedTextItem curvedText);

        public abstract void Visit(GridItem grid);

        public abstract void Visit(PlaceholderItem placeholder);

        public abstract void Visit(ShapeItem shape);

        public abstract void Visit(PathBoundedTextItem pathBoundedText);

        public abstract void Visit(AutoScaledTextItem autoScaledText);

        public abstract void Visit(GroupItem groupItem);

        public abstract void Visit(ClipartItem clipartItem);
    }
}
