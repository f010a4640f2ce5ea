/*
 * Keeps one selected position in step with an ordered collection of reference-type items. Every
 * change to the selection goes through the SelectedIndex setter, which range-checks the value and
 * raises SelectedIndexChanged only when the number differs. That includes setting it directly,
 * setting SelectedItem, and clearing, inserting, moving or removing items. Each overridden
 * mutation lets the base collection change first and then recomputes the index, so the range check
 * sees the new Count.
 */
using System;

namespace Dalrivex.DesignAtoms.Canvas.Collection
{
    public class SelectableCollection<T> : Collection<T>
        where T : class
    {
        private int _selectedIndex = -1;
        public SelectableCollection()
        { }

        /// <summary>
        /// Gets or sets an item in hte collection wich is selected
        /// </summary>
        public T SelectedItem
        {
            get
            {
                return SelectedIndex >= 0 && SelectedIndex < Count ? this[SelectedIndex] : null;
            }
            set
            {
                // Null clears the selection; otherwise the position from IndexOf goes through the
                // SelectedIndex setter and its range check.
                var newselectedIndex = value == null ? -1 : IndexOf(value);
                SelectedIndex = newselectedIndex;
            }
        }

        /// <summary>
        /// Raises the SelectedIndexChanged event
        /// </summary>
        protected virtual void OnSelectedIndexChanged(int oldIndex, int newIndex)
        {
            SelectedIndexChanged?.Invoke(this, new SelectedIndexChangedEventArgs(oldIndex, newIndex));
        }

        /// <summary>
        /// Gets or sets an index value for hte collection item which is selected
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (value < -1 || value >= Items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(SelectedIndex));
                }

                var oldIndex = _selectedIndex;
                if (oldIndex != value)
                {
                    _selectedIndex = value;
                    OnSelectedIndexChanged(oldIndex, value);
                }
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            SelectedIndex = -1;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            // Inserting at or before the selection shifts it right: with 2 selected, inserting at
            // 1 or 2 gives 3; a selection of -1 is never >= index, so it stays -1.
            if (SelectedIndex >= index)
            {
                SelectedIndex++;
            }
        }

        public override T Move(int oldIndex, int newIndex)
        {
            var res = base.Move(oldIndex, newIndex);

            int newSelectedIndex;
            // A moved selected item is followed to its new place; any other selection is adjusted
            // as for a removal at oldIndex then an insertion at newIndex, e.g. selected 3, moving
            // 1 to 5 gives 2, and moving 5 to 1 gives 4.
            if (SelectedIndex == oldIndex)
            {
                newSelectedIndex = newIndex;
            }
            else
            {
                newSelectedIndex = SelectedIndex;

                if (newSelectedIndex > oldIndex)
                {
                    newSelectedIndex--;
                }

                if (newSelectedIndex >= newIndex)
                {
                    newSelectedIndex++;
                }
            }

            SelectedIndex = newSelectedIndex;

            return res;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // Removing the selected item selects the last remaining one, or -1 when empty; with 3
            // items and 1 selected, removing 1 leaves the index at 1, so no event is raised though
            // SelectedItem now returns another item.
            if (SelectedIndex == index)
            {
                SelectedIndex = Count - 1;
            }
            else if (SelectedIndex > index)
            {
                SelectedIndex--;
            }
        }

        public event EventHandler<SelectedIndexChangedEventArgs> SelectedIndexChanged;
    }

    public class SelectedIndexChangedEventArgs : EventArgs
    {
        public int OldIndex { get; private set; }
        public int NewIndex { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedIndexChangedEventArgs"/> class.
        /// </summary>
        public SelectedIndexChangedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }
    }
}
