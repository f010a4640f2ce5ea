/*
 * Carries the name of a font that could not be found and the custom registry that reported it.
 * Both are fixed at construction.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	using System;
	public sealed class FontMissingEventArgs : EventArgs
	{
		private string psName;
		private CustomFontRegistry fontRegistry;
		internal FontMissingEventArgs(string psName, CustomFontRegistry fontRegistry) : base()
		{
			this.psName = psName;
			this.fontRegistry = fontRegistry;
		}

		public string FontName
		{
			get { return psName; }
		}

		public CustomFontRegistry FontRegistry
		{
			get { return fontRegistry; }
		}
	}
}
