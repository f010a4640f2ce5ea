/*
 * Keeps an ordered list of Path objects and has the owning Graphics run UpdateClippings after each
 * change. Add, Insert, Remove, the indexer setter and Clear from Collection<Path> each reach one
 * of the four overrides, and each override changes the list before notifying the parent.
 */
using System;

namespace Dalrivex.GraphicsMill.Drawing
{
    /// <summary>
    /// Represents a collection of clipping paths.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class ClippingPathCollection : System.Collections.ObjectModel.Collection<Path>
    {
        /// <summary>
        /// Set once by the internal constructor. When it is null, edits are still stored but no
        /// Graphics is notified.
        /// </summary>
        private Graphics _parentGraphics = null;

        internal ClippingPathCollection(Graphics graphics) : base()
        {
            _parentGraphics = graphics;
        }

        protected sealed override void InsertItem(int index, Path path)
        {
            // The list is updated first so UpdateClippings sees the new contents. If the index is
            // invalid, the base call throws and no notification is sent.
            base.InsertItem(index, path);

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();
            GC.KeepAlive(this);
        }

        protected sealed override void SetItem(int index, Path path)
        {
            base.SetItem(index, path);

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();
            GC.KeepAlive(this);
        }

        protected sealed override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();
            GC.KeepAlive(this);
        }

        protected sealed override void ClearItems()
        {
            base.ClearItems();

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();
            GC.KeepAlive(this);
        }
    }
}
