namespace Dalrivex.DesignAtoms.Services.Fonts
{
    using System;
    using System.IO;
    using System.Linq;

    using Dalrivex.GraphicsMill.AdvancedDrawing;

    /// <summary>
    /// Reads font details through the imaging library's font registries.
    /// </summary>
    public class FontInfoProvider : IFontInfoProvider
    {
        /// <summary>
        /// Loads the font into a registry of its own; for a collection the first face is described.
        /// </summary>
        public FontInfo GetFontInfo(Stream fontStream)
        {
            using (var registry = new CustomFontRegistry())
            {
                registry.Add(fontStream);
                return registry.Fonts.FirstOrDefault();
            }
        }

        /// <summary>
        /// Null when the registry has no font of that postscript name.
        /// </summary>
        public FontInfo GetFontInfo(FontRegistry fontRegistry, string psName)
        {
            return fontRegistry.Fonts.FirstOrDefault(font => string.Equals(font.PostscriptName, psName, StringComparison.Ordinal));
        }
    }
}
