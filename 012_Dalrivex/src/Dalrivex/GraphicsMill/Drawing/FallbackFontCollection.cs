using System;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    /// <summary>
    /// Represents a collection of PostScript names of fallback fonts.
    /// </summary>
    /// <remarks>
    /// Fallback fonts are fonts used when text can not be rendered using 
    /// the primary (default) font. Also see <see 
    /// cref="FontRegistry.PrimaryFont">FontRegistry.PrimaryFont</see>, 
    /// <see cref="FontRegistry.Fonts">FontRegistry.Fonts</see> and
    /// <see cref="GraphicsMill.Printing.PrintOptions.FontRegistry">PrintOptions.FontRegistry</see>.
    /// </remarks>
    [System.Reflection.DefaultMember("Item")]
    public sealed class FallbackFontCollection: Collection<string> {
        /// <summary>
        /// Null means no owning registry, and the collection then changes without notifying one.
        /// </summary>
        private FontRegistry _fontRegistry;
        internal FallbackFontCollection(FontRegistry fontRegistry) {
            _fontRegistry = fontRegistry;
        }

        /// <summary>
        /// Inserts an item into the FallbackFontCollection at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <param name="font">
        /// Descriptor of font to insert into the collection.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If index parameter is less than zero or greater than Count.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If font parameter is null.
        /// </exception>
        protected sealed override void InsertItem(int index, String font) {
            // The base change happens first so the registry reads the updated list when it is
            // notified.
            base.InsertItem(index, font);
            if (_fontRegistry != null) {
                // Every change notifies the registry, including each single insert, so adding
                // several fonts triggers one update per font.
                _fontRegistry.UpdateFallbackFonts();
            }
        }

        /// <summary>
        /// Sets an item at the specified index in the FallbackFontCollection to the specified value.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <param name="font">
        /// Descriptor of font to set into the collection.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If index parameter is less than zero or greater than Count.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If font parameter is null.
        /// </exception>
        protected sealed override void SetItem(int index, String font) {
            base.SetItem(index, font);
            if (_fontRegistry != null) {
                _fontRegistry.UpdateFallbackFonts();
            }
        }

        /// <summary>
        /// Removes the item at the specified index from the FallbackFontCollection.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If index parameter is less than zero or greater than Count.
        /// </exception>
        protected sealed override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (_fontRegistry != null)
            {
                _fontRegistry.UpdateFallbackFonts();
            }
        }

        /// <summary>
        /// Removes all elements from the FallbackFontCollection.
        /// </summary>
        protected sealed override void ClearItems() {
            // The registry is notified even when the collection was already empty.
            base.ClearItems();

            if (_fontRegistry != null) {
                _fontRegistry.UpdateFallbackFonts();
            }
        }
    }
}
