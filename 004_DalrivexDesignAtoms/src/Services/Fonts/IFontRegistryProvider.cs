/*
 * Exposes font data indexed by family, with several fonts per family, and by PostScript name,
 * along with a name remap table and the FontRegistry itself. The registry comes in a synchronous
 * and an async form, and the FontRegistryChanged event tells holders when it changes. The provider
 * is IDisposable, so its owner must dispose it.
 */
namespace Dalrivex.DesignAtoms.Services.Fonts
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Dalrivex.GraphicsMill.AdvancedDrawing;

    public interface IFontRegistryProvider : IDisposable
    {
        IReadOnlyDictionary<string, IList<FontService.FontData>> GetsFontsByFamily();

        IReadOnlyDictionary<string, FontService.FontData> GetsFontsByPsName();

        IReadOnlyDictionary<string, string> GetFontRemaps();

        FontRegistry GetFontRegistry();

        Task<FontRegistry> GetFontRegistryAsync();

        event EventHandler<EventArgs> FontRegistryChanged;
    }
}
