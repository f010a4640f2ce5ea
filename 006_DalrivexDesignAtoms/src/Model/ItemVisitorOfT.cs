/*
 * An abstract visitor whose result type is T, with one Visit overload for each of eighteen item
 * types, so each concrete visitor must return a T for every one of them.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Model
{
  /// <summary>
  /// Overloads are bound at compile time by the argument's static type, so a call to Visit needs a
  /// reference typed as one of the listed item classes.
  /// </summary>
  public abstract class ItemVisitor<T>
  {
    public abstract T Visit(SmartItem smart);
    public abstract T Visit(BarcodeItem barcode);
    public abstract T Visit(ImageItem image);
    public abstract T Visit(DashedLineItem dashedLine);
    public abstract T Visit(LineItem line);
    public abstract T Visit(EllipseItem ellipse);
    public abstract T Visit(PolylineItem polyline);
    public abstract T Visit(RectangleItem rectangle);
    public abstract T Visit(PlainTextItem plainText);
    public abstract T Visit(BoundedTextItem boundedText);
    public abstract T Visit(CurvedTextItem curvedText);
    public abstract T Visit(GridItem grid);
    public abstract T Visit(PlaceholderItem placeholder);
    public abstract T Visit(ShapeItem shape);
    public abstract T Visit(PathBoundedTextItem pathBoundedText);
    public abstract T Visit(AutoScaledTextItem autoScaledText);
    public abstract T Visit(GroupItem groupItem);
    public abstract T Visit(ClipartItem clipartItem);
  }
}
