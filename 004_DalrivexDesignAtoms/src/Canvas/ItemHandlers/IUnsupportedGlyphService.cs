/*
 * Deals with characters fonts cannot draw: it gets the failing character from a font fallback
 * exception, searches text for missing glyphs with a caller-supplied check callback, and strips
 * discarded symbols.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;
using System;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public interface IUnsupportedGlyphService
    {
        Char GetSymbolFromException(FontFallbackException exception);
        void FindAllMissingGlyphs(Char symbol, String text, Action<String> checkFunction, FontRegistry fontRegistry = null);
        String RemoveDiscardedSymbolsFromText(String text, FontRegistry fontRegistry = null);
    }
}
