using System;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Defines <see cref="Surface"/> mockup.
    /// </summary>
    public class SurfaceMockup : ModelComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceMockup"/> class.
        /// </summary>
        /// <param name="overContainers">The collection of over <see cref="MockupContainer"/> objects.</param>
        /// <param name="underContainers">The collection of under <see cref="MockupContainer"/> objects.</param>
        public SurfaceMockup(Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer> underContainers = null,
            Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer> overContainers = null)
        {
            // Null arguments become empty collections.
            UnderContainers = underContainers ?? new Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer>();
            OverContainers = overContainers ?? new Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer>();

            // Rejects null with ArgumentException and makes this mockup the container's parent.
            Action<MockupContainer> onContainerAdd = container =>
                 {
                     if (container == null)
                     {
                         throw new ArgumentException("null container is not acceptable");
                     }

                     container.ParentComponent = this;
                 };
            // For over containers, wrapping is turned off on the Item instances present when the
            // container is added. Items added to that container later are not changed.
            Action<MockupContainer> onUpContainerAdd = container =>
                 {
                     onContainerAdd(container);

                     // Set TextWrappingMode for all items in top container to "None"
                     foreach (var item in container.Items.OfType<Item>())
                     {
                         item.TextWrappingMode = TextWrappingMode.None;
                     }
                 };

            // Containers passed to the constructor only get their parent set. The wrapping reset
            // applies only to containers added to OverContainers later.
            foreach (MockupContainer container in UnderContainers.Concat(OverContainers))
            {
                onContainerAdd(container);
            }

            this.UnderContainers.ItemAdded += (sender, args) => onContainerAdd(args.Item);
            this.OverContainers.ItemAdded += (sender, args) => onUpContainerAdd(args.Item);
        }

        /// <summary>
        /// Gets the collection of under the <see cref="Surface"/> <see cref="MockupContainer"/> objects.
        /// </summary>
        public Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer> UnderContainers { get; protected set; }

        /// <summary>
        /// Gets the collection of over the <see cref="Surface"/> <see cref="MockupContainer"/> objects.
        /// </summary>
        public Dalrivex.DesignAtoms.Canvas.Collection.Collection<MockupContainer> OverContainers { get; protected set; }

        public Surface ParentSurface;

        /// <summary>
        /// True when no under or over container holds an item.
        /// </summary>
        public bool IsEmptyMockup()
        {
            return (UnderContainers == null || UnderContainers.All(c => !c.Items.Any()))
                && (OverContainers == null || OverContainers.All(c => !c.Items.Any()));
        }

        /// <summary>
        /// Containers are added to the clone's collections, so its handlers reparent them and reset
        /// wrapping in the over containers.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new SurfaceMockup() as TItem;
            }
            base.DeepClone(clone, keepIds);
            (clone as SurfaceMockup).OverContainers.AddRange(from x in this.OverContainers select x.Clone() as MockupContainer);
            (clone as SurfaceMockup).UnderContainers.AddRange(from x in this.UnderContainers select x.Clone() as MockupContainer);
            return clone;
        }

        /// <summary>
        /// Order-sensitive comparison of both container lists.
        /// </summary>
        protected bool Equals(SurfaceMockup other)
        {
            return base.Equals(other) &&
                        Enumerable.SequenceEqual(UnderContainers, other.UnderContainers) &&
                        Enumerable.SequenceEqual(OverContainers, other.OverContainers);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SurfaceMockup)obj);
        }
    }
}
