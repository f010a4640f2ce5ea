/*
 * An exception that carries the names of the fonts that were missing, alongside the usual message
 * and inner exception; the list can be set after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class TextItemFontMissingException : Exception
    {
        private IEnumerable<string> _missedFonts;

        public TextItemFontMissingException()
        {
        }

        public TextItemFontMissingException(string message) : base(message)
        {
        }

        public TextItemFontMissingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public IEnumerable<string> MissedFonts
        {
            get
            {
                // Never returns null: an unset or null-assigned list reads as an empty sequence,
                // which is then cached in the field.
                return _missedFonts ?? (_missedFonts = Enumerable.Empty<string>());
            }
            set
            {
                _missedFonts = value;
            }
        }
    }
}
