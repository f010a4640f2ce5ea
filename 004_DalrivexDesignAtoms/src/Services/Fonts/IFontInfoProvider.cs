/*
 * Produces FontInfo either from a raw font stream or by PostScript name lookup in a given
 * FontRegistry.
 */
namespace Dalrivex.DesignAtoms.Services.Fonts
{
    using System.IO;

    using Dalrivex.GraphicsMill.AdvancedDrawing;

    public interface IFontInfoProvider
    {
        FontInfo GetFontInfo(Stream fontStream);

        FontInfo GetFontInfo(FontRegistry fontRegistry, string psName);
    }
}
