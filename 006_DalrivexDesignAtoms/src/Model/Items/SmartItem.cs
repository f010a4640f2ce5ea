using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Math;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Path = Dalrivex.DesignAtoms.Model.Math.Path;
    using PointF = System.Drawing.PointF;

    /// <summary>
    /// A smart object of a mockup: the place where the design is drawn onto the mockup picture.
    /// The design is scaled into SmartObjectRectangle (the object's own size is SmartObjectSize at
    /// SmartObjectDpi), warped through WarpControlPoints and ProjectiveTransform and clipped by
    /// VectorMask.
    /// </summary>
    public class SmartItem : Item
    {
        /// <summary>
        /// Resolution of the mockup the smart object is in.
        /// </summary>
        public float SourceDpi { get; set; }

        public float SmartObjectDpi { get; set; }

        /// <summary>
        /// Storage id of the smart object's own content.
        /// </summary>
        public string SmartObjectStorageId { get; set; }

        public Rectangle SmartObjectRectangle { get; set; }

        public Size SmartObjectSize { get; set; }

        public PointF[] WarpControlPoints { get; set; }

        public Matrix ProjectiveTransform { get; set; }

        public Path[] VectorMask { get; set; }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        protected bool Equals(SmartItem other)
        {
            return base.Equals(other)
                && Model.Math.Utils.EqualsOfFloatNumbers(SourceDpi, other.SourceDpi)
                && Model.Math.Utils.EqualsOfFloatNumbers(SmartObjectDpi, other.SmartObjectDpi)
                && SmartObjectStorageId == other.SmartObjectStorageId
                && SmartObjectRectangle == other.SmartObjectRectangle
                && SmartObjectSize == other.SmartObjectSize;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SmartItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ (SmartObjectStorageId?.GetHashCode() ?? 0);
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new SmartItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as SmartItem;
            typedClone.SourceDpi = SourceDpi;
            typedClone.SmartObjectDpi = SmartObjectDpi;
            typedClone.SmartObjectStorageId = SmartObjectStorageId;
            typedClone.SmartObjectRectangle = SmartObjectRectangle;
            typedClone.SmartObjectSize = SmartObjectSize;
            typedClone.WarpControlPoints = (PointF[])WarpControlPoints?.Clone();
            if (ProjectiveTransform != null)
            {
                typedClone.ProjectiveTransform = new Matrix();
                ProjectiveTransform.Elements.CopyTo(typedClone.ProjectiveTransform.Elements, 0);
            }
            typedClone.VectorMask = VectorMask?.Select(path => path.Clone()).ToArray();
            return clone;
        }
    }
}
