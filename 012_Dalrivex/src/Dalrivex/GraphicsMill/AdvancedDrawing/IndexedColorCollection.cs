using System;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
	/// <summary>
	/// Represents a collection of indexed colors.
	/// </summary>
	/// <remarks>
	/// <para>This class is used to store indexed colors of a <see cref="Graphics"/> object.</para>
	/// </remarks>
	public sealed class IndexedColorCollection : Collection<Color> {
		/// <summary>
		/// This may be null. In that case every change is kept only in the list and nothing is
		/// notified.
		/// </summary>
		private Graphics _parentGraphics;

        // Internal members.
        internal IndexedColorCollection(Graphics graphics) {
            _parentGraphics = graphics;
        }

		/// <summary>
		/// Inserts an item into the <see cref="IndexedColorCollection"/> collection at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index in the collection.</param>
		/// <param name="color">Item to insert into the collection.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>The <see cref="IndexedColorCollection.InsertItem"/> method is used to insert an item
		/// into the collection at the specified position. The position is defined by the zero-based index</para>
		/// </remarks>
		protected sealed override void InsertItem(int index, Color color) {
			// The base call runs first so the update sees the new contents. If the index is out of
			// range, it throws and no update happens.
			base.InsertItem(index, color);

            // Every change makes its own update call, so adding many colours one at a time
            // triggers one update per colour.
            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();

			// This keeps the collection reachable until the update call has returned.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets an item value at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index in the collection.</param>
		/// <param name="color">New item value.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>The <see cref="IndexedColorCollection.SetItem"/> method is used to set an item
		/// value at the specified index.</para>
		/// </remarks>
		protected sealed override void SetItem(int index, Color color) {
			// The list is changed before the update call, so the update sees the replaced colour.
			base.SetItem(index, color);

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes item at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index of the item to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>Use the <see cref="IndexedColorCollection.RemoveItem"/> method to remove an item
		/// at the specified position.</para>
		/// </remarks>
		protected sealed override void RemoveItem(int index) {
			base.RemoveItem(index);

            // Removing an item shifts the later colours down one index before the surface is
            // updated.
            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		protected sealed override void ClearItems() {
			// Clearing an already empty collection still triggers an update.
			base.ClearItems();

            if (_parentGraphics != null)
                _parentGraphics.UpdateIndexedColors();

			GC.KeepAlive(this);
		}
	}
}
