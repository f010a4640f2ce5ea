/*
 * Keeps an ordered list of fallback font names and reports every change to the owning registry.
 * Each of the four mutation overrides first applies the change through the base Collection. It
 * then calls UpdateFallbackFonts, so the registry reads the list in its new state.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	using System;
	using System.Reflection;
	using System.Collections.ObjectModel;

	[DefaultMember("Item")]
	public sealed class FallbackFontCollection : Collection<string>
	{
		private FontRegistry _fontRegistry;
		internal FallbackFontCollection(FontRegistry fontRegistry)
		{
			_fontRegistry = fontRegistry;
		}

		protected sealed override void InsertItem(int index, string font)
		{
			base.InsertItem(index, font);
			FontRegistry fontRegistry = _fontRegistry;
			// A collection built with a null registry still stores changes but notifies nobody.
			if (fontRegistry != null)
			{
				fontRegistry.UpdateFallbackFonts();
			}

			GC.KeepAlive(this);
		}

		protected sealed override void SetItem(int index, string font)
		{
			base.SetItem(index, font);
			FontRegistry fontRegistry = _fontRegistry;
			if (fontRegistry != null)
			{
				fontRegistry.UpdateFallbackFonts();
			}

			GC.KeepAlive(this);
		}

		protected sealed override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			FontRegistry fontRegistry = _fontRegistry;
			if (fontRegistry != null)
			{
				fontRegistry.UpdateFallbackFonts();
			}

			GC.KeepAlive(this);
		}

		protected sealed override void ClearItems()
		{
			base.ClearItems();
			FontRegistry fontRegistry = _fontRegistry;
			if (fontRegistry != null)
			{
				fontRegistry.UpdateFallbackFonts();
			}

			GC.KeepAlive(this);
		}
	}
}
