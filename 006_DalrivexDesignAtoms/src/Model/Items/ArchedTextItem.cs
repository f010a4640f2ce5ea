namespace Dalrivex.DesignAtoms.Model.Items
{
    using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;

    /// <summary>
    /// Text set along an arc around Center; Bend sets how strongly the line is curved (0 is
    /// straight, the sign picks the direction). Visitors treat it as plain text.
    /// </summary>
    public class ArchedTextItem : PlainTextItem
    {
        private PointF _center = new PointF(0, 0);
        private float _bend;

        public ArchedTextItem() : this("", null, null, 10)
        {
        }

        public ArchedTextItem(string text, PointF center, string fontPostScriptName, float fontSize)
            : base(text, new System.Drawing.PointF(), fontPostScriptName, fontSize)
        {
            if (center != null)
                _center = center;
        }

        public PointF Center
        {
            get => _center;
            set
            {
                if (Equals(_center, value))
                    return;
                _center = value;
                OnPropertyChanged(nameof(Center));
            }
        }

        public float Bend
        {
            get => _bend;
            set
            {
                if (Model.Math.Utils.EqualsOfFloatNumbers(_bend, value))
                    return;
                _bend = value;
                OnPropertyChanged(nameof(Bend));
            }
        }

        protected bool Equals(ArchedTextItem other)
        {
            return base.Equals(other)
                && Equals(Center, other.Center)
                && Model.Math.Utils.EqualsOfFloatNumbers(Bend, other.Bend);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ArchedTextItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ Bend.GetHashCode();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new ArchedTextItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as ArchedTextItem;
            typedClone.Center = Center?.Clone();
            typedClone.Bend = Bend;
            return clone;
        }
    }
}
