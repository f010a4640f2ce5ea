/*
 * Describes one font by its PostScript name, family, style and full name. The internal constructor
 * sets these once, they are exposed only through getters, and no null checks are made.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	public sealed class FontInfo
	{
		private string psName;
		private string family;
		private string style;
		private string fullName;
		internal FontInfo(string psName, string family, string style, string fullName)
		{
			this.psName = psName;
			this.family = family;
			this.style = style;
			this.fullName = fullName;
		}

		public string PostscriptName
		{
			get { return psName; }
		}

		public string Family
		{
			get { return family; }
		}

		public string Style
		{
			get { return style; }
		}

		public string FullName
		{
			get { return fullName; }
		}
	}
}
