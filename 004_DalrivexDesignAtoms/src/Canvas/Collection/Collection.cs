using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Canvas.Collection
{
    /// <summary>
    /// A list of model objects that reports each added item through ItemAdded. Insertions, moves,
    /// removals and clearing go through overridable methods, so derived collections can track
    /// them.
    /// </summary>
    public class Collection<T> : System.Collections.ObjectModel.Collection<T>
    {
        public Collection()
        {
        }


        /// <summary>
        /// Raised after an item has been inserted, with the item and its index.
        /// </summary>
        public event EventHandler<ItemAddedEventArgs<T>> ItemAdded;

        /// <summary>
        /// Adds the items in order; ItemAdded is raised for each one.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;

            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ItemAdded?.Invoke(this, new ItemAddedEventArgs<T>(item, index));
        }

        /// <summary>
        /// Moves the item at oldIndex to newIndex and returns it. ItemAdded is not raised.
        /// </summary>
        public virtual T Move(int oldIndex, int newIndex)
        {
            var item = this[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            return item;
        }
    }

    public class ItemAddedEventArgs<T> : EventArgs
    {
        public ItemAddedEventArgs(T item, int index)
        {
            Item = item;
            Index = index;
        }

        public T Item { get; }

        public int Index { get; }
    }
}
