/*
 * Names four text alignments; Left, listed first, is the default value.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public enum PdfTextAlignment
	{
		Left,
		Right,
		Center,
		Justify
	}
}
