/*
 * Creates GraphicsMill SVG readers over a stream with a font registry; successive overloads add a
 * DPI, then also a CMYK colour profile.
 */
using System.IO;

using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Common.Interfaces
{
    public interface ISvgReaderFactory
    {
        SvgReader Create(Stream stream, FontRegistry fontRegistry);
        SvgReader Create(Stream stream, FontRegistry fontRegistry, float dpi);
        SvgReader Create(Stream stream, FontRegistry fontRegistry, float dpi, ColorProfile cmykColorProfile);
    }
}
