/*
 * Strips characters that a font check rejects, remembering them per font registry.
 * FindAllMissingGlyphs drives it: it records the first rejected character, then repeatedly removes
 * every recorded character from the text and runs the check callback, taking each new
 * FontFallbackException as another character to record, until a check passes, a character repeats
 * or a loop limit runs out. The records live in a dictionary shared by all calls on the instance
 * and guarded by a lock, so later RemoveDiscardedSymbolsFromText calls for the same registry strip
 * the same characters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class UnsupportedGlyphService : IUnsupportedGlyphService
    {
        private readonly IFontService _fontService;

        /// <summary>
        /// Guards _glyphsDictionary; entries are only ever added, so characters recorded for a
        /// registry stay recorded for the instance's lifetime.
        /// </summary>
        private readonly object _lockObj = new object();
        private readonly Dictionary<FontRegistry, List<char>> _glyphsDictionary = new Dictionary<FontRegistry, List<char>>();

        public UnsupportedGlyphService(IFontService fontService)
        {
            _fontService = fontService;
        }

        public char GetSymbolFromException(FontFallbackException exception)
        {
            string exceptionMessage = exception.Message;
            // Returns the character just before the last one of the message; messages shorter than
            // two characters throw.
            if (exceptionMessage.Length < 2)
            {
                throw new Exception("Unable to get unsupported glyph from FontFallbackException", exception);
            }
            return exceptionMessage[exceptionMessage.Length - 2];
        }

        public void FindAllMissingGlyphs(char symbol, string text, Action<string> checkFunction, FontRegistry fontRegistry = null)
        {
            if (fontRegistry == null)
            {
                fontRegistry = _fontService.FontRegistry;
            }

            AddDiscardedGlyph(symbol, fontRegistry);
            bool textChanged;
            // The limit starts at the original text length and drops by one per pass, so a
            // 3-character text allows at most 4 checks before returning quietly.
            int checkLoopLimit = text.Length;
            do
            {
                textChanged = false;

                try
                {
                    // Each pass starts from the previous pass's text, trimmed at the end, so
                    // removals accumulate. Only FontFallbackException is caught; other exceptions
                    // from checkFunction propagate.
                    text = RemoveDiscardedSymbolsFromText(text, fontRegistry);
                    text = text.TrimEnd();
                    checkFunction(text);
                }
                catch (FontFallbackException ex)
                {
                    var nextSymbol = GetSymbolFromException(ex);
                    // The loop goes on only when the character was new; seeing a recorded one
                    // again ends it.
                    textChanged = AddDiscardedGlyph(nextSymbol, fontRegistry);
                }

                // actually this can happen when missing glyph is one character in the text string and
                // we replace it with another character which apparently also missing
                checkLoopLimit--;
                if (checkLoopLimit < 0)
                {
                    return;
                }

            } while (textChanged);
        }

        public string RemoveDiscardedSymbolsFromText(string text, FontRegistry fontRegistry = null)
        {
            // A null registry falls back to the font service's registry inside GetDiscardedGlyphs;
            // with nothing recorded the text is returned as is.
            var discardedGlyphs = GetDiscardedGlyphs(fontRegistry);
            if (discardedGlyphs == null || discardedGlyphs.Count == 0)
            {
                return text;
            }

            string newText = text;
            foreach (var glyph in discardedGlyphs)
            {
                newText = RemoveDiscardedSymbol(newText, glyph);
            }

            return newText;
        }

        private string RemoveDiscardedSymbol(string text, char symbol)
        {
            // Removes every occurrence by splitting at the character until no right part is left,
            // skipping empty pieces. Example: "aXbXX" with X gives pieces "a" and "b" and returns
            // "ab".
            var parts = new List<string>();
            bool isValidTextPart = true;
            while (isValidTextPart)
            {
                var result = SplitTextWithSymbol(text, symbol);
                if(!string.IsNullOrEmpty(result.LeftPart))
                    parts.Add(result.LeftPart);

                text = result.RightPart;
                isValidTextPart = !string.IsNullOrEmpty(text);
            }

            return string.Join(string.Empty, parts);
        }

        private SplitTextResult SplitTextWithSymbol(string text, char symbol)
        {
            int symbolIndex = text.IndexOf(symbol);
            if (symbolIndex >= 0)
            {
                string leftPart = text.Substring(0, symbolIndex);
                // A high-surrogate symbol is removed together with the character after it, so the
                // whole pair goes. A symbol at the very end leaves a null right part, which ends
                // the caller's loop.
                int indexForRightPart = UnicodeUtils.IsHighSurrogateChar(symbol) ? symbolIndex + 2 : symbolIndex + 1;
                string rightPart = null;
                if (indexForRightPart < text.Length)
                {
                    rightPart = text.Substring(indexForRightPart);
                }

                return new SplitTextResult(leftPart, rightPart);
    }

            return new SplitTextResult(text, null);
        }

        // return true in case of glyphs dictionary modification
        private bool AddDiscardedGlyph(char symbol, FontRegistry fontRegistry)
        {
            Debug.WriteLine($"DiscardedGlyp found: '{symbol}'");

            lock (_lockObj)
            {
                // Creates the registry's list on first use; a character already listed is not
                // added twice and yields false.
                if (!_glyphsDictionary.ContainsKey(fontRegistry))
                {
                    _glyphsDictionary.Add(fontRegistry, new List<char>());
                }

                var symbolList = _glyphsDictionary[fontRegistry];
                if(symbolList.Contains(symbol))
                    return false;

                symbolList.Add(symbol);
            }

            return true;
        }

        private ICollection<char> GetDiscardedGlyphs(FontRegistry fontRegistry)
        {
            if (fontRegistry == null)
            {
                fontRegistry = _fontService.FontRegistry;
            }

            lock (_lockObj)
            {
                if (_glyphsDictionary.ContainsKey(fontRegistry))
                {
                    // A copy of the list is returned, so callers can read it after the lock is
                    // released.
                    return _glyphsDictionary[fontRegistry].ToList();
                }
            }

            return null;
        }

        /// <summary>
        /// Holds the text before and after one occurrence of a symbol; RightPart is null when
        /// nothing follows.
        /// </summary>
        internal class SplitTextResult
        {
            public SplitTextResult(string left, string right)
            {
                LeftPart = left;
                RightPart = right;
            }

            public string LeftPart { get; }
            public string RightPart { get; }
        }

    }
}
