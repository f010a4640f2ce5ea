using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms
{
    /// <summary>
    /// Contains methods which help to provide work with xml data.
    /// </summary>
    public class XmlUtils
    {
        /// <summary>
        /// Escapes the specified string.
        /// </summary>
        /// <param name="unescaped">String to escape.</param>
        /// <returns></returns>
        public static string XmlEscape(string unescaped)
        {
            // Setting InnerText and reading InnerXml lets the XML writer escape the text, so "a<b"
            // comes back as "a&lt;b".
            XmlDocument doc = new XmlDocument();
            XmlElement node = doc.CreateElement("root");
            node.InnerText = unescaped;
            return node.InnerXml;
        }

        /// <summary>
        /// Unescapes the specified string.
        /// </summary>
        /// <param name="escaped">String to unescape.</param>
        /// <returns></returns>
        public static string XmlUnescape(string escaped)
        {
            // Stray ampersands are escaped first so that assigning InnerXml does not throw on text
            // like "A & B".
            escaped = FixAmps(escaped);

            var doc = new XmlDocument();
            var node = doc.CreateElement("root");
            // This throws XmlException if the text is still not a well-formed fragment after the
            // ampersand repair.
            node.InnerXml = escaped;
            return node.InnerText;
        }

        /// <summary>
        /// Determines whether the specified text valid xml.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool IsValidXml(string text)
        {
            // Only text that starts with an element tag counts; plain text, even if well formed,
            // returns false.
            if (string.IsNullOrWhiteSpace(text) || text.StartsWith("<") == false)
            {
                return false;
            }

            text = FixAmps(text);

            try
            {
                var testDocument = new XmlDocument();
                // Wrapping in a root element lets several sibling elements pass as one document.
                testDocument.LoadXml($"<root>{text}</root>");

                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Escapes the ampersand character.
        /// </summary>
        /// <param name="str">String to fix.</param>
        /// <returns></returns>
        public static string FixAmps(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }

            // The top of the stack always holds the unscanned remainder; everything below it is
            // finished output in order.
            var stack = new Stack<string>();
            stack.Push(str);

            while (true)
            {
                // Each pass splits the remainder at its first ampersand into prefix, entity, and
                // new remainder.
                var last = stack.Pop();
                var ampIndex = last.IndexOf("&");
                if (ampIndex == -1)
                {
                    stack.Push(last);
                    break;
                }

                stack.Push(last.Substring(0, ampIndex));
                var ampEntity = GetAmpEntity(last, ampIndex);
                if (ampEntity != null)
                {
                    stack.Push(ampEntity.Entity);
                    stack.Push(last.Substring(ampIndex + ampEntity.Length));
                }
                else
                {
                    // A bare ampersand becomes "&amp;", so "A & B" turns into "A &amp; B", while
                    // "&lt;" is kept as is.
                    stack.Push("&amp;");
                    stack.Push(last.Substring(ampIndex + 1));
                }
            }

            // The stack yields newest first, so it is reversed to restore the original order.
            return string.Join("", stack.Reverse());
        }

        private static AmpEntity GetAmpEntity(string str, int index)
        {
            // Matching is case-insensitive, but the entity pushed is the lower-case form, so
            // "&LT;" becomes "&lt;".
            var substr4 = str.SafeSubstring(index, 4)?.ToLowerInvariant();
            if (substr4 == "&lt;")
            {
                return new AmpEntity("&lt;");
            }

            if (substr4 == "&gt;")
            {
                return new AmpEntity("&gt;");
            }

            var substr5 = str.SafeSubstring(index, 5)?.ToLowerInvariant();
            if (substr5 == "&amp;")
            {
                return new AmpEntity("&amp;");
            }

            var substr6 = str.SafeSubstring(index, 6)?.ToLowerInvariant();
            if (substr6 == "&apos;")
            {
                return new AmpEntity("&apos;");
            }

            if (substr6 == "&quot;")
            {
                return new AmpEntity("&quot;");
            }

            var substr7 = Regex.Match(str.Substring(index), @"^&#[\d]+;").Value;
            // Numeric references with any number of decimal digits, such as "&#169;" or "&#0169;",
            // are kept.
            if (substr7 != "")
            {
                return new AmpEntity(substr7);
            }

            var substr8 = Regex.Match(str.Substring(index), @"^&#x[\dabcdef]+;", RegexOptions.IgnoreCase).Value;
            // Hex references need one or more hex digits after "&#x"; the matched text keeps its
            // original case.
            if (substr8 != "")
            {
                return new AmpEntity(substr8);
            }

            return null;
        }

        private class AmpEntity
        {
            public string Entity { get; set; }
            public int Length => Entity?.Length ?? 0;

            public AmpEntity(string entity)
            {
                Entity = entity;
            }
        }
    }
}
