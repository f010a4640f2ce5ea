/*
 * Abstract base for design items: it declares visitor double dispatch, tracks the parent container
 * with an overridable change hook, and exposes the runtime class name as the JSON "$type" value.
 * Equality requires the exact runtime type and then defers to the base component. DeepClone
 * expects the subclass to supply the target instance.
 */
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public abstract class BaseItem : ModelComponent
    {
        public abstract void Accept(ItemVisitor visitor);

        public abstract T Accept<T>(ItemVisitor<T> visitor);

        private Container _parentContainer; 
        public Container ParentContainer
        {
            get { return _parentContainer;}
            set
            {
                // Assigns without comparing, so the hook runs on every set, even when the
                // container is unchanged.
                _parentContainer = value;
                OnParentContainerChanged();
            }
        }
        
        protected virtual void OnParentContainerChanged()
        {}

        [JsonProperty("$type")]
        public string Type => GetType().Name;

        protected bool Equals(BaseItem other)
        {
            return base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((BaseItem) obj);
        }

        protected virtual BaseItem ShallowClone()
        {
            // MemberwiseClone copies references, so the copy shares the parent container and any
            // reference-typed members with the source.
            return (BaseItem) MemberwiseClone();
        }

        public static TItem ShallowClone<TItem>(TItem item) where TItem: BaseItem
        {
            return (TItem) item.ShallowClone();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            // This abstract level cannot create an instance, so subclasses must create the target
            // and pass it down, as BarcodeItem.DeepClone does.
            if (clone == null)
                throw new System.InvalidOperationException();
            return base.DeepClone(clone, keepIds);
        }
    }
}
