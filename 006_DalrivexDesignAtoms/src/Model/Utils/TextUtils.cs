using System.Xml;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Model.Utils
{
    /// <summary>
    /// Text helpers of the model: rich text is a sequence of XML elements (for example
    /// "&lt;p&gt;&lt;span&gt;a&lt;/span&gt;&lt;/p&gt;") without a single root.
    /// </summary>
    public static class TextUtils
    {
        /// <summary>
        /// Whether the text is rich text: well-formed XML once a root is put around it and stray
        /// ampersands are escaped. Plain text without any element is not.
        /// </summary>
        public static bool IsValidXml(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("<"))
                return false;

            try
            {
                var document = new XmlDocument();
                document.LoadXml("<root>" + FixAmps(text) + "</root>");
                return document.DocumentElement.HasChildNodes && document.DocumentElement.FirstChild.NodeType == XmlNodeType.Element;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Escapes ampersands that do not start an entity.
        /// </summary>
        public static string FixAmps(string text)
        {
            return XmlUtils.FixAmps(text);
        }

        /// <summary>
        /// Both null counts as equal; otherwise every setting must match, numbers within the
        /// model's tolerance.
        /// </summary>
        public static bool EqualsOfParagraphSettings(ParagraphSettings a, ParagraphSettings b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;

            return Math.Utils.EqualsOfFloatNumbers(a.FirstLineIndent, b.FirstLineIndent)
                && Math.Utils.EqualsOfFloatNumbers(a.LeftIndent, b.LeftIndent)
                && Math.Utils.EqualsOfFloatNumbers(a.RightIndent, b.RightIndent)
                && Math.Utils.EqualsOfFloatNumbers(a.SpaceBefore, b.SpaceBefore)
                && Math.Utils.EqualsOfFloatNumbers(a.SpaceAfter, b.SpaceAfter)
                && Math.Utils.EqualsOfFloatNumbers(a.DesiredWordSpacing, b.DesiredWordSpacing)
                && a.Direction == b.Direction
                && a.Justification == b.Justification
                && a.OverlapLines == b.OverlapLines;
        }
    }
}
