namespace Dalrivex.GraphicsMill.Codecs
{
    using System;

    /// <summary>
    /// Represents a value for custom PDF VTValue.
    /// </summary>
    internal sealed class PdfVtEntry
    {
        /// <summary>
        /// Nothing here checks that Value matches Type, and null is accepted.
        /// </summary>
        public PdfVtValueType Type;

        public Object Value;

        public PdfVtEntry(PdfVtValueType type, Object value)
        {
            Type = type;
            Value = value;
        }
    }
}
