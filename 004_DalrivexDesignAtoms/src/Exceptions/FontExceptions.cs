using System;
using Dalrivex.DesignAtoms.Convert;

namespace Dalrivex.DesignAtoms.Exceptions
{ 
    /// <summary>
    /// MissingFonts starts empty, so callers can add to it after construction.
    /// </summary>
    public class MissingFontException : Exception
    {
        /// <summary>
        /// Gets or sets the colletion of missing fonts
        /// </summary>
        public MissingFontsCollection MissingFonts { get; set; } = new MissingFontsCollection();

        public MissingFontException() { }
        public MissingFontException(string message): base(message) { }
        public MissingFontException(string message, Exception innerException): base(message, innerException) { }
    }

    /// <summary>
    /// PSName is a public field and is never set by the constructor.
    /// </summary>
    public class FontNotFoundException: Exception
    {
        /// <summary>
        /// The PSname of the font
        /// </summary>
        public string PSName;

        public FontNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
