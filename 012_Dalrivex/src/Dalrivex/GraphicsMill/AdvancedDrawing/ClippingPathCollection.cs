using System;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
	/// <summary>
	/// Represents a collection of clipping paths.
	/// </summary>
	/// <remarks>
	/// <para>This class is used to store clipping paths of a <see cref="Graphics"/> object.</para>
	/// </remarks>
	public sealed class ClippingPathCollection : Collection<Path>	{
		/// <summary>
		/// This may be null. In that case changes are kept only in the list and the clipping is not
		/// updated.
		/// </summary>
		private Graphics _parentGraphics;

        // Internal members.
        internal ClippingPathCollection(Graphics graphics) {
            _parentGraphics = graphics;
        }

		/// <summary>
		/// Inserts an item into the <see cref="ClippingPathCollection"/> collection at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index in the collection.</param>
		/// <param name="path">Item to insert into the collection.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>The <see cref="ClippingPathCollection.InsertItem"/> method is used to insert an item
		/// into the collection at the specified position. The position is defined by the zero-based index</para>
		/// </remarks>
		protected sealed override void InsertItem(int index, Path path) {
			// The base call runs first so the clipping update sees the new path. An out-of-range
			// index throws before any update.
			base.InsertItem(index, path);

            // Each insert, replace, removal or clear makes its own update call, so bulk changes
            // update once per item.
            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();

			// This keeps the collection reachable until the clipping update has returned.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets an item value at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index in the collection.</param>
		/// <param name="path">New item value.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>The <see cref="ClippingPathCollection.SetItem"/> method is used to set an item
		/// value at the specified index.</para>
		/// </remarks>
		protected sealed override void SetItem(int index, Path path) {
			// The path is replaced before the update call, so the new clipping uses it.
			base.SetItem(index, path);

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes item at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index of the item to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
		/// <remarks>
		/// <para>Use the <see cref="ClippingPathCollection.RemoveItem"/> method to remove an item
		/// at the specified position.</para>
		/// </remarks>
		protected sealed override void RemoveItem(int index) {
			// Later paths shift down one index before the clipping update runs.
			base.RemoveItem(index);

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		protected sealed override void ClearItems() {
			// Clearing an already empty collection still triggers a clipping update.
			base.ClearItems();

            if (_parentGraphics != null)
                _parentGraphics.UpdateClippings();

			GC.KeepAlive(this);
		}
	}
}
