namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Names used in the rich-text XML that text items carry.
    /// </summary>
    internal static class XmlConstants
    {
        /// <summary>
        /// Span style names of the rich text; the colour keys are read with the prefix as
        /// ColorUtils.ParseGmXmlColor reads them.
        /// </summary>
        internal static class WhizzwigRichText
        {
            public const string ElementPrefix = "";
            public const string Color = ElementPrefix + "color";
        }
    }
}
