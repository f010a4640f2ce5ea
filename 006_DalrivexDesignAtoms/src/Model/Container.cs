/*
 * Holds an ordered collection of items and keeps each item's ParentContainer pointing back to this
 * container. Items passed to the constructor are reparented directly, and items added later are
 * reparented through the collection's ItemAdded event. DeepClone builds a new container, fills it
 * with clones of the items and copies the flags and region. Equality compares the base part, the
 * region and the flags, and then the items in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model
{
    public class Container : ModelComponent
    {
        /// <summary>
        /// DefaultValueHandling.Include makes Json.NET write this flag even when it is false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Locked { get; set; }

        /// <summary>
        /// Written even when false, as with Locked.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Visible { get; set; }

        public ModelComponent ParentComponent;

        public RectangleF? Region;

        public Canvas.Collection.Collection<BaseItem> Items { get; private set; }

        public Container(IEnumerable<BaseItem> items = null) : base(null, "")
        {
            Locked = false;
            Visible = true;

            Items = new Canvas.Collection.Collection<BaseItem>();

            if (items != null)
                Items.AddRange(items);

            // Items from AddRange are reparented here because the handler is attached only
            // afterwards.
            foreach (BaseItem item in Items)
            {
                _onItemAdded(item);
            }

            Items.ItemAdded += _onItemAddedHandler;
        }

        private void _onItemAddedHandler(object sender, ItemAddedEventArgs<BaseItem> eventArgs)
        {
            _onItemAdded(eventArgs.Item);
        }

        private void _onItemAdded(BaseItem item)
        {
            // A null item throws, and in the constructor this happens after AddRange has already
            // stored the items.
            if (item == null)
            {
                throw new ArgumentException("null item is not acceptable");
            }

            item.ParentContainer = this;
        }

        /// <summary>
        /// Always passes keepIds as false to the base class. Without a clone, a new Container is
        /// created; a subclass override passes its own. Adding the cloned items raises ItemAdded on
        /// the clone, which reparents them to it. ParentComponent is not copied.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new Container() as TItem;
            }

            base.DeepClone(clone, false);

            (clone as Container).Items.AddRange(Items.Select(x => (x.Clone() as BaseItem)));
            (clone as Container).Locked = Locked;
            (clone as Container).Visible = Visible;
            (clone as Container).Region = Region.HasValue ? new RectangleF(Region.Value.Location, Region.Value.Size) : (RectangleF?) null;
            return clone;
        }

        protected bool Equals(Container other)
        {
            // Items are compared last with SequenceEqual, which depends on order and on each
            // item's Equals.
            var resultEquality = base.Equals(other) && 
                   Region.Equals(other.Region) &&
                   Locked.Equals(other.Locked) &&
                   Visible.Equals(other.Visible);

            if (resultEquality)
            {
                resultEquality = Items.SequenceEqual(other.Items);
            }

            return resultEquality;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Uses 'as', so an instance of a subclass can equal a plain Container when the shared
            // members match.
            Container converted = obj as Container;
            return converted != null && Equals(converted);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (Region.GetHashCode());
                hashCode = (hashCode * 397) ^ (Items != null ? Items.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Locked.GetHashCode());
                hashCode = (hashCode * 397) ^ (Visible.GetHashCode());
                return hashCode;
            }
        }
    }
}
