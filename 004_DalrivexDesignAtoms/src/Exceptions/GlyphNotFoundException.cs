/*
 * Reports text for which no glyph was found. The text is always stored, and the offending
 * character is stored only when it is given.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class GlyphNotFoundException: Exception
    {
        public string Text { get; }
        public char Glyph { get; }

        /// <summary>
        /// Chains to the two-argument constructor for the message and Text, then sets Glyph, which
        /// otherwise stays '\0'.
        /// </summary>
        public GlyphNotFoundException(Exception innerException, string text, char glyph) : this(innerException, text)
        {
            Glyph = glyph;
        }

        public GlyphNotFoundException(Exception innerException, string text): base($"Unable to find a corresponding glyph for character in following text: {text}", innerException)
        {
            Text = text;
        }
    }
}
