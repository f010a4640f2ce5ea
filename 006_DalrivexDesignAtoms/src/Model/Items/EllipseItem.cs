/*
 * Models an ellipse shape whose geometry is held only as SourcePath. Reading SourceRectangle
 * returns the path's bounds, and writing it rebuilds the path with Path.CreateEllipsePath.
 */
using System.Drawing;
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Shape item whose ellipse is described entirely by the path it stores.
    /// </summary>
    public class EllipseItem : ShapeItem
    {
        /// <summary>
        /// Leaves SourcePath as the base class sets it; DeepClone uses this constructor before
        /// copying state.
        /// </summary>
        public EllipseItem()
        {
            
        }

        /// <summary>
        /// Creates ellipse with specified coordinates and size
        /// </summary>
        public EllipseItem(float x, float y, float width, float height)
            : this(new RectangleF(x, y, width, height))
        {
        }

        /// <summary>
        /// Creates ellipse with specified rectangle
        /// </summary>
        public EllipseItem(RectangleF rectangle)
        {
            // Goes through the setter, so an empty rectangle is replaced before the path is built.
            SourceRectangle = rectangle;
        }

        /// <summary>
        /// Bounds of the ellipse
        /// </summary>
        public RectangleF SourceRectangle
        {
            get
            {
                return SourcePath.GetBounds();
            }
            set
            {
                // Only RectangleF.Empty is replaced. A default rectangle becomes (0, 0, 10, 10),
                // while a zero-size rectangle at (5, 5) is not Empty and passes through unchanged.
                value = value != RectangleF.Empty ? value : new RectangleF(0, 0, 10, 10);
                SourcePath = Path.CreateEllipsePath(value);
            }
        }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new EllipseItem() as TItem;
            // All state lives in the shared shape data, so the base copy completes the clone.
            return base.DeepClone(clone, keepIds);
        }
    }
}
