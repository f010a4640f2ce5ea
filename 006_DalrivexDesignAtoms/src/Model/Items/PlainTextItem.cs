using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using PointF = System.Drawing.PointF;

    /// <summary>
    /// Text on a single baseline that starts at BaselineLocation, with no box around it; the text
    /// runs top to bottom when IsVertical is set.
    /// </summary>
    public class PlainTextItem : BaseTextItem
    {
        private PointF _baselineLocation;
        private bool _isVertical;

        public PlainTextItem() : this("", new PointF(), null, 10)
        {
        }

        [JsonConstructor]
        public PlainTextItem(string text = "", PointF baselineLocation = new PointF(), string fontPostScriptName = null, float fontSize = 10)
            : base(text, fontPostScriptName, fontSize)
        {
            _baselineLocation = baselineLocation;
        }

        public PointF BaselineLocation
        {
            get => _baselineLocation;
            set
            {
                if (Model.Math.Utils.EqualsOfPointF(_baselineLocation, value))
                    return;
                _baselineLocation = value;
                OnPropertyChanged(nameof(BaselineLocation));
            }
        }

        public bool IsVertical
        {
            get => _isVertical;
            set
            {
                if (_isVertical == value)
                    return;
                _isVertical = value;
                OnPropertyChanged(nameof(IsVertical));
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

        protected bool Equals(PlainTextItem other)
        {
            return base.Equals(other)
                && Model.Math.Utils.EqualsOfPointF(BaselineLocation, other.BaselineLocation)
                && IsVertical == other.IsVertical;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PlainTextItem)obj);
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ IsVertical.GetHashCode();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null) clone = new PlainTextItem() as TItem;
            base.DeepClone(clone, keepIds);
            var typedClone = clone as PlainTextItem;
            typedClone.BaselineLocation = BaselineLocation;
            typedClone.IsVertical = IsVertical;
            return clone;
        }
    }
}
