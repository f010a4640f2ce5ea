using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Dalrivex.TextWhizz.Shaping
{
    /// <summary>A piece of text in one style.</summary>
    internal sealed class TextRun
    {
        public string Text;
        public TextStyle Style;
    }

    /// <summary>A paragraph: its own style (alignment, indents, spacing) and its runs.</summary>
    internal sealed class Paragraph
    {
        public TextStyle Style;
        public readonly List<TextRun> Runs = new List<TextRun>();
    }

    /// <summary>Reads text given as plain text (paragraphs split at line breaks) or as &lt;p&gt;/&lt;span&gt; markup with style attributes.</summary>
    internal static class StyledText
    {
        public static List<Paragraph> Parse(string text, TextStyle defaultStyle)
        {
            List<Paragraph> paragraphs = new List<Paragraph>();
            text = text ?? string.Empty;
            if (text.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                XmlReaderSettings settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, DtdProcessing = DtdProcessing.Prohibit };
                using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
                {
                    Paragraph paragraph = null;
                    Stack<TextStyle> styles = new Stack<TextStyle>();
                    styles.Push(defaultStyle);
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            TextStyle style = styles.Peek().Clone();
                            style.Apply(reader.GetAttribute("style"));
                            if (reader.Name == "p" || paragraph == null)
                            {
                                paragraph = new Paragraph { Style = style };
                                paragraphs.Add(paragraph);
                            }
                            if (reader.Name == "br")
                                paragraph.Runs.Add(new TextRun { Text = "\n", Style = style });
                            if (!reader.IsEmptyElement)
                                styles.Push(style);
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            styles.Pop();
                        }
                        else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.SignificantWhitespace || reader.NodeType == XmlNodeType.Whitespace)
                        {
                            if (paragraph == null)
                            {
                                paragraph = new Paragraph { Style = defaultStyle };
                                paragraphs.Add(paragraph);
                            }
                            paragraph.Runs.Add(new TextRun { Text = reader.Value, Style = styles.Peek() });
                        }
                    }
                }
            }
            else
            {
                foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
                {
                    Paragraph paragraph = new Paragraph { Style = defaultStyle };
                    paragraph.Runs.Add(new TextRun { Text = line, Style = defaultStyle });
                    paragraphs.Add(paragraph);
                }
            }
            foreach (Paragraph paragraph in paragraphs)
                foreach (TextRun run in paragraph.Runs)
                    if (run.Style.AllCaps)
                        run.Text = run.Text.ToUpperInvariant();
            return paragraphs;
        }
    }
}
