/*
 * Abstracts getting a font by name into a cache folder, returning a string.
 */
namespace Dalrivex.GraphicsMill.Templates
{
	public interface IFontSource
	{
		string GetFont(string fontName, string cachePath);
	}
}
