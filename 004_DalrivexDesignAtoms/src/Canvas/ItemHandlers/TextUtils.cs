/*
 * Static helpers for rich text stored as XML fragments of p, span, br and li elements. Most
 * methods wrap the fragment in a temporary root element via ToStandardXml so it parses as one
 * document, change it with LINQ to XML, and strip the wrapper again via ToGmXml. ProcessSpanStyles
 * is the shared path for style work: it parses each span's style attribute into a dictionary,
 * passes it to a callback, and writes it back only when the callback reports a change. Font-size
 * scaling, the maximum font size and the font lists all run through it. The rest builds wrapping
 * paths and byte sequences from layout settings and answers simple questions such as emptiness,
 * single-line text and right-to-left characters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using System.Globalization;
using System.Web;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using NLog;
using Dalrivex.DesignAtoms.Configuration;
using System.Collections;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public static class TextUtils
    {
        /// <summary>
        /// Class-wide logger used for XML parse errors and bad font-size values.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static bool IsEmpty(string text)
        {
            // Null or "" counts as empty without parsing; any other string goes to the XML check.
            return string.IsNullOrEmpty(text) || IsEmptyXmlText(text);
        }

        public static bool IsEmptyXmlText(string text)
        {
            // Text that fails the XML check returns false here, whatever it contains.
            if (!IsValidXml(text))
                return false;

            // The two literal forms are matched case-insensitively without parsing; anything else
            // is empty when its plain text trims to nothing, e.g. "<p> </p><p></p>" gives " \n",
            // which trims to "".
            return
                string.Equals(text, "<p></p>", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(text, "<p><span></span></p>", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(ConvertXmlToPlain(text).Trim(), "");
        }

        public static bool IsValidXml(string text)
        {
            return Model.Utils.TextUtils.IsValidXml(text);
        }

        /// <summary>
        /// Builds plain text from the markup: every br becomes a newline and every closing p
        /// appends one. A final newline is then dropped, so
        /// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" gives "a\nb" and not "a\nb\n".
        /// </summary>
        public static string ConvertXmlToPlain(string xml)
        {
            // The temporary root lets fragments with several top-level paragraphs or bare text be
            // read as one document.
            using (var sr = new StringReader(ToStandardXml(xml)))
            using (var reader = XmlReader.Create(sr))
            {
                var result = new StringBuilder();
                while (reader.Read())
                    switch (reader.NodeType) 
                    {
                        case XmlNodeType.Element:
                            // A br is counted on its start tag only, so both "<br/>" and
                            // "<br></br>" give one newline.
                            if (reader.Name.ToLower() == "br")
                            {
                                result.Append("\n");
                            }

                            break;
                        case XmlNodeType.Text:
                        // Text and whitespace nodes are copied as the reader decodes them, so
                        // entities come out as their characters.
                        case XmlNodeType.Whitespace:
                            result.Append(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Closing paragraphs end a line; closing spans and other elements add
                            // nothing.
                            if (reader.Name.ToLower() == "p")
                            {
                                result.Append("\n");
                            }

                            break;
                    }

                // This drops only a trailing newline, so text that does not end with a
                // paragraph or br keeps its own final character.
                if (result.Length > 0 && result[result.Length - 1] == '\n')
                    result.Remove(result.Length - 1, 1);
                return result.ToString();
            }
        }

        public static string ProcessXmlTexts(string gmXml, Action<XText> processTextNode)
        {
            // Runs the callback on every text node of the fragment, nested ones included, so it
            // can edit node values in place. Whitespace is preserved on load so spaces between
            // spans survive the round trip. Unlike ProcessSpanStyles, the input is not checked
            // first and the result is always re-serialized.
            var doc = XDocument.Parse(ToStandardXml(gmXml), LoadOptions.PreserveWhitespace);
            foreach (var textNode in doc.DescendantNodes().OfType<XText>())
            {
                processTextNode(textNode);
            }

            return ToGmXml(doc);
        }

        public static string ScaleTextFontSize(string gmXml, float scale, float? minFontSize, float? maxFontSize)
        {
            // Scales every span's font-size through ProcessSpanStyles; minFontSize and maxFontSize
            // are passed to ScaleFloat with the parsed size, and the result goes through
            // RoundFloat with 1.
            return ProcessSpanStyles(gmXml, styles =>
            {
                var result = false;
                float fontSize;
                // Only the first font-size value of each span is read; "pt" is removed and the
                // number parsed with the invariant culture, so "10.5pt" works whatever the machine
                // culture. Spans without a parseable size return false and keep their style text.
                if (styles.ContainsKey("font-size") && float.TryParse(styles["font-size"][0].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize))
                {
                    fontSize = Model.Math.Utils.RoundFloat(Model.Math.Utils.ScaleFloat(fontSize, scale, minFontSize, maxFontSize), 1);
                    // Writing a one-element array collapses repeated entries:
                    // "font-size:10pt;font-size:12pt" becomes a single font-size built from 10.
                    styles["font-size"] = new[] { fontSize.ToString(CultureInfo.InvariantCulture) + "pt" };
                    result = true;
                }

                return result;
            });
        }

        public static string ProcessSpanStyles(string gmXml, Func<Dictionary<string, string[]>, bool> processStyle = null, Func<Dictionary<string, string[]>, Tuple<string, string>> createExtraAttribute = null)
        {
            // Parses a style attribute into a case-insensitive dictionary: entries split on ';',
            // blank ones dropped, each split on ':' with key and value trimmed, and values of a
            // repeated key gathered in order. Example: "font-size: 10pt;color:red;font-size:12pt"
            // gives font-size → ["10pt","12pt"] and color → ["red"]. Only the text between the
            // first and second colon becomes the value.
            Func<XAttribute, Dictionary<string, string[]>> ParseAttribute = spanStyle => spanStyle.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                    Where(entry => !string.IsNullOrWhiteSpace(entry)).
                    Select(p =>
                            {
                            var a = p.Split(':');
                            return new { key = a[0].Trim(), value = a[1].Trim() };
                            }).
                    GroupBy(x => x.key).
                    Select(x => new { key = x.Key, value = x.Select(y => y.value).ToArray() }).
                    ToDictionary(o => o.key, o => o.value, StringComparer.InvariantCultureIgnoreCase);

            // Rebuilds style text with one "key:value;" per value and no spaces, so font-size →
            // ["10pt","12pt"] gives "font-size:10pt;font-size:12pt;".
            Func<Dictionary<string, string[]>, string> CreateStyle = styleDict => styleDict.SelectMany(x => x.Value.Select(v => new KeyValuePair<string, string>(x.Key, v))).Aggregate(
                    new StringBuilder(), (newStyle, pair) => newStyle.AppendFormat("{0}:{1};", pair.Key, pair.Value)).
                    ToString();


            // Empty or invalid input is handed back unchanged without parsing.
            if (string.IsNullOrEmpty(gmXml) || !TextUtils.IsValidXml(gmXml))
                return gmXml;
            try
            {
                var doc = XDocument.Parse(ToStandardXml(gmXml), LoadOptions.PreserveWhitespace);
                // Records any change; while it stays false the original string is returned as
                // given, not a re-serialized copy.
                var styled = false;
                foreach (var spanElement in doc.XPathSelectElements(".//span"))
                {
                    var att = spanElement.Attribute("style");
                    if (att != null)
                    {
                        Dictionary<string, string[]> styleDict = ParseAttribute(att);
                        // The extra attribute is computed from the parsed style before
                        // processStyle can alter the dictionary; a tuple with a null value removes
                        // that attribute, as SetAttributeValue does with null.
                        var newAttrbuteAndValue = createExtraAttribute != null
                            ? createExtraAttribute(styleDict)
                            : null;
                        if (newAttrbuteAndValue != null)
                        {
                            var attribute = newAttrbuteAndValue.Item1;
                            var newValue = newAttrbuteAndValue.Item2;
                            spanElement.SetAttributeValue(attribute, newValue);
                            styled = true;
                        }
                        // The style attribute is rewritten only when the callback returns true;
                        // callbacks that return false just read the styles.
                        if (processStyle?.Invoke(styleDict) == true)
                        {
                            att.Value = CreateStyle(styleDict);
                            styled = true;
                        }
                    }
                }

                // editor renders styles on text element in list item, we must move them to list markers
                foreach (var liElement in doc.XPathSelectElements(".//li"))
                {
                    // This pass reads the spans after the first pass changed them, so scaled font
                    // sizes reach the list item styles too. It runs even without a processStyle
                    // callback, so a read-only call can still return changed XML when a list item
                    // holds styled spans.
                    var spansInLi = liElement.XPathSelectElements(".//span");
                    // Keys from later spans overwrite earlier ones, so the last span's values win;
                    // with the exact key checks below, only lower-case key names are copied.
                    var fullStyleDict = new Dictionary<string, string[]>();

                    foreach (var span in spansInLi)
                    {
                        var spanStyleAttribute = span.Attribute("style");

                        if (spanStyleAttribute == null)
                        {
                            // if at least one span DOESN'T HAVE a style attribute then the li element has only one style
                            // no need to process all spans
                            break;
                        }

                        ParseAttribute(spanStyleAttribute).ForEach(s =>
                        {
                            // include only specific attributes in the result
                            // the editor adds bold and italic styles to the text in the lists but they don't reflect to the markers rendering
                            if (s.Key == "font-size" || s.Key == "font-family" || s.Key == "font-name")
                            {
                                fullStyleDict[s.Key] = s.Value;
                            }
                        });
                    }

                    // Any existing style on the li is replaced, not merged.
                    if (fullStyleDict.Count > 0)
                    {
                        // set the same styles for the li element
                        liElement.SetAttributeValue("style", CreateStyle(fullStyleDict));
                        styled = true;
                    }
                }

                if (styled)
                    return ToGmXml(doc);
            }
            catch (XmlException ex)
            {
                // The error is logged and the original text is returned below.
                _logger.ErrorExt(ex, "Unable to parse TextItemHandler xml text" + Environment.NewLine + gmXml);
            }

            return gmXml;
        }

        public static string RemoveSpanAttribute(string gmXml, string attributeName)
        {
            if (string.IsNullOrEmpty(gmXml) || !TextUtils.IsValidXml(gmXml))
                return gmXml;
            // Removes attributeName from every span that has it, since SetAttributeValue with null
            // deletes the attribute; the input comes back unchanged when no span has it.
            var doc = XDocument.Parse(ToStandardXml(gmXml), LoadOptions.PreserveWhitespace);
            var removed = false;
            try
            {
                foreach (var spanElement in doc.XPathSelectElements(".//span"))
                {
                    if (spanElement.Attribute(attributeName) != null)
                    {
                        spanElement.SetAttributeValue(attributeName, null);
                        removed = true;
                    }
                }
                if (removed)
                    return ToGmXml(doc);
            }
            catch (XmlException ex)
            {
                _logger.ErrorExt(ex, "Unable to parse TextItemHandler xml text" + Environment.NewLine + gmXml);
            }

            return gmXml;
        }

        public static float GetMaxFontSize(BaseTextItemHandler textItemHandler, bool isFormatted)
        {
            // The item's own font size seeds the list, so Max never runs on an empty list and the
            // result is never below that size.
            var fontSizes = new List<float> { textItemHandler.Font.Size };
            if (isFormatted)
            {
                // The callback only collects values and returns false, so no span style is
                // rewritten; the returned XML is ignored.
                TextUtils.ProcessSpanStyles(textItemHandler.Text,
                                                          spanStyles =>
                                                              {
                                                                  if(spanStyles.ContainsKey("font-size"))
                                                                  {
                                                                      float fontSize;
                                                                      // Only the first font-size value of a span counts; a
                                                                      // value that does not parse is logged and skipped.
                                                                      if(float.TryParse(spanStyles["font-size"][0].Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize))
                                                                      {
                                                                          fontSizes.Add(fontSize);
                                                                      }
                                                                      else
                                                                      {
                                                                          _logger.WarnExt($"Wrong font-size value in rich text xml: {spanStyles["font-size"][0]}");
                                                                      }
                                                                  }

                                                                  return false;
                                                              });
            }

            return fontSizes.Max();
        }

        public static IEnumerable<string> GetGmXmlFonts(string xml, Services.IFontService fontService)
        {
            // Collects one name per styled span in document order, duplicates included: font-name
            // is taken as written, otherwise font-family (with font-style if present) is resolved
            // through the font service to a PostScript name, falling back to the family text when
            // no font is found. Spans with neither key add nothing.
            var fonts = new List<string>();
            ProcessSpanStyles(xml,
                spanStyleDict =>
                {
                    if (spanStyleDict.ContainsKey("font-name"))
                    {
                        fonts.Add(spanStyleDict["font-name"][0]);
                    }
                    else if (spanStyleDict.ContainsKey("font-family"))
                    {
                        var family = spanStyleDict["font-family"][0];
                        var styleString = spanStyleDict.ContainsKey("font-style") ? spanStyleDict["font-style"][0] : null;
                        var fontSettings = fontService.FindSuitableFont(family, false, false, styleString);
                        fonts.Add(fontSettings?.PostScriptName ?? family);
                    }
                    return false;
                });

            return fonts;
        }

        public static IEnumerable<string> GetItemFonts(BaseTextItem item, Services.IFontService fontService)
        {
            // The item's own font comes first, then the span fonts; duplicates are kept.
            var result = new List<string> {item.Font.PostScriptName};
            var gmXmlFonts = GetGmXmlFonts(item.Text, fontService);
            result.AddRange(gmXmlFonts);

            return result;
        }

        public static IEnumerable<FontInfo> GetItemFontsExtended(BaseTextItem item)
        {
            // Like GetGmXmlFonts but without the font service: each entry keeps the raw name,
            // family and style, font-style is read only alongside font-family, and a span with
            // font-name gets no family or style.
            var fonts = new List<FontInfo> { new FontInfo(item.Font.PostScriptName, item.Font.Family, item.Font.Style, null) };
            ProcessSpanStyles(item.Text,
                spanStyleDict =>
                {
                    string fontName = null, fontFamily = null, fontStyle = null;
                    if (spanStyleDict.ContainsKey("font-name"))
                    {
                        fontName = spanStyleDict["font-name"][0];
                    }
                    else if (spanStyleDict.ContainsKey("font-family"))
                    {
                        fontFamily = spanStyleDict["font-family"][0];
                        if (spanStyleDict.ContainsKey("font-style"))
                        {
                            fontStyle = spanStyleDict["font-style"][0];
                        }
                    }

                    if (!string.IsNullOrEmpty(fontName) || !string.IsNullOrEmpty(fontFamily))
                    {
                        fonts.Add(new FontInfo(fontName, fontFamily, fontStyle, null));
                    }

                    return false;
                });

            return fonts;
        }

        internal static System.Drawing.RectangleF MeasureTextWithRectangle(this System.Drawing.RectangleF textBlackBox, System.Drawing.RectangleF textRectangle, int margin)
        {
            // An empty text rectangle gives Empty; otherwise it is united with the black box if
            // that is non-empty and every side grows by margin. Example: text rectangle
            // (0,0,100,50), empty black box, margin 2 gives (-2,-2,104,54).
            if (textRectangle.IsEmpty)
                return System.Drawing.RectangleF.Empty;

            System.Drawing.RectangleF measureRect = textBlackBox.IsEmpty ? textRectangle : System.Drawing.RectangleF.Union(textRectangle, textBlackBox);
            measureRect.Inflate(margin, margin);
            return measureRect;
        }

        internal static Model.Math.Path RectanglesToWrappingPath(IEnumerable<RotatedRectangleF> rectangles)
        {
            // Adds the outline of each non-empty rectangle to one path, using a clone of each;
            // returns null rather than an empty path when no points were added.
            var gmPath = new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            foreach (var modelRect in rectangles.Where(r => !r.IsEmpty))
            {
                var clonedRectangle = modelRect.Clone();
                gmPath.DrawPath(clonedRectangle.GetPath());
            }

            return gmPath.Points.Count <= 0 ? null : gmPath.ToModel();
        }

        internal static Dalrivex.GraphicsMill.AdvancedDrawing.Path GetGmWrappingPath(IConfiguration configuration,
            IWrappedTextItemHandler textItemHandler, RotatedRectangleF textRectangle, PointF rotationCenter, float dpi)
        {
            // Without a wrapping path an empty path is returned; otherwise its contour is offset
            // by the global margin when configured, else the handler's margin, and mapped into the
            // text's local space.
            var modelWrappingPath = textItemHandler.WrappingPath;
            var advancedPath = modelWrappingPath?.ToAdvancedPath() ?? new Dalrivex.GraphicsMill.AdvancedDrawing.Path();
            if (advancedPath.Points.Count > 0)
            {
                advancedPath.OffsetContour(configuration.GlobalWrappingMargin ?? textItemHandler.WrappingMargin);
                // The appended steps run after the rotation: a point is rotated by the negative
                // text angle around rotationCenter, then divided by the item's scales, then
                // multiplied by dpi/72. Example: HorizontalScale 2 and dpi 144 turn a rotated x of
                // 10 into 10 / 2 * 2 = 10. Each step is skipped when it would change nothing.
                using (var matrix = new System.Drawing.Drawing2D.Matrix())
                {
                    if (!Model.Math.Utils.EqualsOfFloatNumbers(textRectangle.Angle, 0))
                    {
                        matrix.RotateAt(-textRectangle.Angle, rotationCenter.ToPointF());
                    }

                    if (!Model.Math.Utils.EqualsOfFloatNumbers(1.0f, textItemHandler.HorizontalScale) ||
                        !Model.Math.Utils.EqualsOfFloatNumbers(1.0f, textItemHandler.VerticalScale))
                    {
                        matrix.Scale(1 / textItemHandler.HorizontalScale, 1 / textItemHandler.VerticalScale,
                            System.Drawing.Drawing2D.MatrixOrder.Append);
                    }

                    if (!Model.Math.Utils.EqualsOfFloatNumbers(dpi, 72f))
                    {
                        matrix.Scale(dpi / 72f, dpi / 72f,
                            System.Drawing.Drawing2D.MatrixOrder.Append);
                    }

                    advancedPath.ApplyTransform(matrix);
                }
            }

            return advancedPath;
        }

        public static bool ContainsRtlChars(string itemText)
        {
            // The regex succeeds when any character of the text lies in the listed ranges; the
            // lazy prefix of other characters only skips to the first match. A new Regex is built
            // on every call.
            const string rtlChars = @"\u0591-\u07FF\u200F\u202B\u202E\uFB1D-\uFDFD\uFE70-\uFEFC";
            var rtlContainsRegex = new Regex("^[^" + rtlChars + "]*?[" + rtlChars + "]");
            return rtlContainsRegex.Match(itemText).Success;
        }

        /// <summary>
        /// Gets bytes for the path in the wrappingPath command.
        /// Without a wrapping path these are the text rectangle width and height; otherwise the rectangle center and angle,
        /// followed by the type and coordinates of each path point.
        /// </summary>
        /// <param name="textItemHandler">Text item handler.</param>
        /// <param name="textRectangle">Text rectangle.</param>
        /// <param name="rotationCenter">Center of rotatation point.</param>
        /// <returns>List of bytes.</returns>
        internal static List<byte> GetBytesForWrappingPath(IConfiguration configuration, IWrappedTextItemHandler textItemHandler, RotatedRectangleF textRectangle, PointF rotationCenter)
        {
            var result = new List<byte>();

            // Built at 72 dpi, so no dpi scaling is applied to the points.
            var advancedPath = GetGmWrappingPath(configuration, textItemHandler, textRectangle, rotationCenter, 72f);

            // Two layouts: width and height alone, or center, angle and every point's type and
            // coordinates; BitConverter writes each value in the machine's byte order.
            if (advancedPath.Points.Count == 0)
            {
                result.AddRange(BitConverter.GetBytes(textRectangle.Width));
                result.AddRange(BitConverter.GetBytes(textRectangle.Height));
            }
            else
            {
                result.AddRange(BitConverter.GetBytes(textRectangle.CenterX));
                result.AddRange(BitConverter.GetBytes(textRectangle.CenterY));
                result.AddRange(BitConverter.GetBytes(textRectangle.Angle));

                foreach (var advancedPoint in advancedPath.Points)
                {
                    result.AddRange(BitConverter.GetBytes((int)advancedPoint.Type));
                    result.AddRange(BitConverter.GetBytes((advancedPoint.X)));
                    result.AddRange(BitConverter.GetBytes((advancedPoint.Y)));
                }
            }

            return result;
        }


        internal static List<byte> GetBytesForParagraphSettings(ParagraphSettings settings)
        {
            // The field order is fixed and enums are written as their int values, so reordering or
            // adding a field changes the resulting bytes.
            var bytes = new List<byte>();

            bytes.AddRange(BitConverter.GetBytes(settings.FirstLineIndent));
            bytes.AddRange(BitConverter.GetBytes(settings.SpaceAfter));
            bytes.AddRange(BitConverter.GetBytes(settings.SpaceBefore));
            bytes.AddRange(BitConverter.GetBytes(settings.LeftIndent));
            bytes.AddRange(BitConverter.GetBytes(settings.RightIndent));
            bytes.AddRange(BitConverter.GetBytes((int)settings.Direction));
            bytes.AddRange(BitConverter.GetBytes((int)settings.Justification));
            bytes.AddRange(BitConverter.GetBytes((int)settings.DesiredWordSpacing));

            return bytes;
        }


        private static string ToGmXml(XDocument wrappedGmXml)
        {
            // A document without a root yields an empty string.
            if (wrappedGmXml.Root == null) { return string.Empty; }

            // ReadInnerXml returns the children of the temporary root as markup, dropping the
            // wrapper element itself.
            var reader = wrappedGmXml.Root.CreateReader();
            reader.MoveToContent();
            return reader.ReadInnerXml();
        }

        private static string ToStandardXml(string gmXml)
        {
            // FixAmps runs before wrapping; the wrapper lets fragments with several top-level
            // nodes or bare text parse as a single document.
            gmXml = Model.Utils.TextUtils.FixAmps(gmXml);
            return "<fakeroot>" + gmXml + "</fakeroot>";
        }

        public static bool IsSingleLineText(string text)
        {
            // Valid XML is reduced to plain text first, so closing p and br tags count as line
            // breaks: "<p>a</p><p>b</p>" gives "a\nb" and is not single-line, while "<p>a</p>"
            // gives "a" because the trailing newline is dropped. Other text is checked for \r or
            // \n as is.
            if (IsValidXml(text))
            {
                text = ConvertXmlToPlain(text);
            }

            return !text.Contains('\r') && !text.Contains('\n');
        }
    }
}
