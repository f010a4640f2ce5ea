using System.IO;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Common
{
    /// <summary>
    /// Creates SVG readers over a stream with the given font registry; SVG is read at 72 dpi
    /// unless a resolution is given.
    /// </summary>
    public class SvgReaderFactory : ISvgReaderFactory
    {
        private const float DefaultDpi = 72f;

        public SvgReader Create(Stream stream, FontRegistry fontRegistry)
        {
            return Create(stream, fontRegistry, DefaultDpi);
        }

        public SvgReader Create(Stream stream, FontRegistry fontRegistry, float dpi)
        {
            return new SvgReader(stream, fontRegistry, dpi, dpi);
        }

        /// <summary>
        /// Colour profiles the SVG refers to are answered with the given CMYK profile, so its CMYK
        /// colours are read with it; without a profile the reader resolves none.
        /// </summary>
        public SvgReader Create(Stream stream, FontRegistry fontRegistry, float dpi, ColorProfile cmykColorProfile)
        {
            if (cmykColorProfile == null)
                return Create(stream, fontRegistry, dpi);

            return new SvgReader(stream, fontRegistry, dpi, dpi,
                (profileLine, profileStream) => cmykColorProfile.Save(profileStream));
        }
    }
}
