/*
 * Holds an ordered list of colors for a Graphics and has that Graphics run UpdateIndexedColors
 * after every insert, replace, remove or clear. Each public Collection<Color> mutator reaches one
 * of these overrides, and each override edits the list before notifying the parent.
 */
using System;

namespace Dalrivex.GraphicsMill.Drawing
{
    /// <summary>
    /// Represents a collection of the indexed colors.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class IndexedColorCollection : System.Collections.ObjectModel.Collection<Color>
    {
        /// <summary>
        /// Assigned only by the internal constructor. A null parent makes this a plain list with no
        /// notifications.
        /// </summary>
        private Graphics _parentGraphics = null;

        internal IndexedColorCollection(Graphics graphics) : base()
        {
            _parentGraphics = graphics;
        }

        protected sealed override void InsertItem(int index, Color color)
        {
            base.InsertItem(index, color);

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();
            GC.KeepAlive(this);
        }

        protected sealed override void SetItem(int index, Color color)
        {
            base.SetItem(index, color);

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();
            GC.KeepAlive(this);
        }

        protected sealed override void RemoveItem(int index)
        {
            // If the index is out of range, the base call throws before UpdateIndexedColors runs,
            // so the parent is not notified.
            base.RemoveItem(index);

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();
            GC.KeepAlive(this);
        }

        protected sealed override void ClearItems()
        {
            base.ClearItems();

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();
            GC.KeepAlive(this);
        }
    }
}
