using System;

namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// The exception that is thrown when no font source supplies a font the template names; the
	/// message is the PostScript name of the missing font.
	/// </summary>
	[Serializable]
	public class FontMissingException : FontException
	{
		public FontMissingException(string fontName) : base(fontName)
		{
			FontName = fontName;
		}

		protected FontMissingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public string FontName { get; private set; }
	}
}
