/*
 * Converts a PSD text frame into rich-text markup made of <p> and <span style> elements, together
 * with a palette of the colours it uses. Adjacent spans with equal style are merged first, then
 * in-string placeholders split across spans are pulled back into one span, and then each span's
 * text is written out. Paragraph settings are used in order, one at each '\r' in the text. Span
 * and paragraph styles list only values that differ from the base text item. ApplyLastSpanStyle
 * sets that base item from the frame's last span.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs.Psd;
using NLog;
using TextAlignment = Dalrivex.DesignAtoms.Model.Items.TextAlignment;
using ParagraphSettings = Dalrivex.GraphicsMill.Codecs.Psd.ParagraphSettings;
using OpenTypeFeatureTag = Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag;

namespace Dalrivex.DesignAtoms.Convert.Psd
{
    public static class RichTextBuilder
    {
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        public const string FullColorAttributeName = "data-full-color";

        public static string NormalizeString(string str, FontCaps caps)
        {
            // Both '\r' and the character with code 3 become '\n', which the caller turns into
            // <br/>.
            return str.Replace("\r", "\n").Replace(((char)0x0003).ToString(), "\n");
        }

        public static Tuple<string, List<Color>> GetRichTextAndColorPalette(
            IFontService fontService,
            IGmColorConverter gmColorConverter,
            PsdTextFrame textFrame, 
            BaseTextItem textItem,
            bool legacyTextEngine)
        {
            StringBuilder builder = new StringBuilder();
            List<Color> colorPalette = new List<Color>();

            // The paragraph settings are copied into a list so they can be used front to back. The
            // first one styles the opening <p>.
            List<ParagraphSettings> paragraphs = textFrame.Paragraphs.ToList();
            string paragraphStyle = "";

            if (paragraphs.Count > 0)
            {
                paragraphStyle = GetParagraphStyle(paragraphs.First(), textItem, legacyTextEngine);
                paragraphs.RemoveAt(0);
            }

            if (string.IsNullOrEmpty(paragraphStyle))
                builder.Append("<p>");
            else
                builder.AppendFormat("<p style=\"{0}\">", paragraphStyle);


            var mergedSpans = MergeParagraphsWithSameStyle(textFrame.FormattedText, textFrame.Name);
            MergeInstringPlaceholders(mergedSpans, textFrame.Name);
            foreach (MergedTextSpan span in mergedSpans)
            {
                string spanStyle = GetSpanStyle(fontService, span, textItem, colorPalette, gmColorConverter);

                // Each '\r' ends a paragraph. For example, "a\rb" writes span "a", then closes the
                // paragraph and opens the next one, then writes span "b".
                var strings = span.String.Split('\r').ToList();
                int stringCount = 0;
                foreach (string currentSpanString in strings)
                {
                    bool isLast = ++stringCount == strings.Count;
                    // A paragraph that is empty but not last becomes a single space, so it still
                    // gets a span. For example, "a\r\rb" is written as "a", " ", "b". The text is
                    // escaped before it is split on '\n'.
                    string[] strs = XmlUtils.XmlEscape(NormalizeString(!isLast && currentSpanString == "" ? " " : currentSpanString, span.Caps)).Split('\n');
                    for (int i = 0; i < strs.Length; i++)
                    {
                        string str = strs[i];
                        // Empty pieces write no span, but their line breaks are still written. For
                        // example, "x\n\ny" gives span x, <br/>, <br/>, span y.
                        if (!string.IsNullOrEmpty(str))
                        {
                            if (!string.IsNullOrEmpty(spanStyle))
                            {
                                builder.AppendFormat("<span style=\"{0}\"", spanStyle);

                                builder.AppendFormat(">{0}</span>", str);
                            }
                            else
                                builder.AppendFormat("<span>{0}</span>", str);
                        }

                        if (i < strs.Length - 1)
                            builder.Append("<br/>");
                    }

                    // A new paragraph opens only between '\r' segments. The last segment of a span
                    // continues into the next span's text. Once the paragraph settings run out,
                    // later '\r' breaks add no new <p>.
                    if (paragraphs.Count > 0 && !isLast)
                    {
                        paragraphStyle = GetParagraphStyle(paragraphs.First(), textItem, legacyTextEngine);
                        paragraphs.RemoveAt(0);
                        if (!string.IsNullOrEmpty(paragraphStyle))
                            builder.AppendFormat("</p><p style=\"{0}\">", paragraphStyle);
                        else
                            builder.Append("</p><p>");
                    }
                }
            }

            // Closes the last open paragraph. Any paragraph settings left over are ignored.
            builder.Append("</p>");

            return new Tuple<string, List<Color>>(builder.ToString(), colorPalette);
        }

        public static int AddColorToPalette<TColor>(List<TColor> palette, TColor color)
        {
            // Uses object.Equals, so for example palette [red] plus blue returns 1 and appends
            // blue, while red returns 0 and adds nothing.
            int colorIndex = palette.FindIndex(c => Equals(c,color));

            if (colorIndex == -1)
            {
                palette.Add(color);
                colorIndex = palette.Count - 1;
            }

            return colorIndex;
        }

        /// <summary>
        /// Only neighbouring spans merge. For example, styles A, A, B, A give [AA, B, A]. A null or
        /// empty input gives an empty list.
        /// </summary>
        internal static List<MergedTextSpan> MergeParagraphsWithSameStyle(ReadOnlyCollection<TextSpan> formattedTextItems, string frameName)
        {
            List<MergedTextSpan> merged = new List<MergedTextSpan>();
            if (formattedTextItems == null || !formattedTextItems.Any())
            {
                return merged;
            }

            MergedTextSpan prevItem = null;
            foreach (var currentItem in formattedTextItems)
            {
                if (prevItem == null)
                {
                    prevItem = new MergedTextSpan(currentItem);
                }
                else if (prevItem.IsStyleEquals(currentItem))
                {
                    _logger.WarnExt($"Frame [{frameName}]: Text parts with same style have been merged into single Span");
                    prevItem.AddSpanString(currentItem.String);
                }
                else
                {
                    merged.Add(prevItem);
                    prevItem = new MergedTextSpan(currentItem);
                }
            }
            // The span still being built is added after the loop. It is non-null here because the
            // input has at least one item.
            merged.Add(prevItem);

            return merged;
        }

        internal static void MergeInstringPlaceholders(List<MergedTextSpan> formattedText, string frameName)
        {
            if (formattedText == null || !formattedText.Any())
            {
                return;
            }
            var fullText = formattedText.Where(x => x.String != null).Select(x => x.String).Aggregate((x, y) => x + y);
            var placeholders = InStringPlaceholderParser.Parse(fullText);

            if (placeholders == null || !placeholders.Any())
            {
                return;
            }
            foreach (var placeholder in placeholders)
            {
                // Only the first occurrence of each placeholder id is located. fullText stays
                // valid while text is moved, because moving text from later spans onto the end of
                // the first span keeps the joined string identical. An id that is not found gives
                // index -1 and no spans, so it is skipped.
                var index = fullText.IndexOf(placeholder.Id, StringComparison.Ordinal);
                var placeholderSpans = GetTextSpansForTextPosition(formattedText, index, placeholder.Id.Length, out var startPositionInSpan);

                if (placeholderSpans.Count > 1)
                {
                    _logger.WarnExt($"Frame [{frameName}]: In-string placeholder has been found split into few spans. Merged into single span.");
                    MoveTextIntoFirstSpan(placeholderSpans, startPositionInSpan, placeholder.Id.Length);
                }
            }

            // Spans emptied by the moves are dropped so they emit no markup. ToList takes a copy
            // so the list can be changed while looping.
            foreach (var emptyItem in formattedText.Where(x => x.String.Length == 0).ToList())
            {
                formattedText.Remove(emptyItem);
            }
        }

        private static void MoveTextIntoFirstSpan(List<MergedTextSpan> placeholderSpans, int startPositionInSpan, int fullStringLength)
        {
            var first = placeholderSpans[0];
            var currentSpanLength = first.String.Length;
            // remains is the part of the placeholder already in the first span. For example, in
            // "Hello {{na" (length 10) with start 6 and "{{name}}" (length 8), remains is 4 and
            // copyLength is 4. The next span "me}} world" then gives up "me}}" and keeps " world".
            var remains = currentSpanLength - startPositionInSpan;
            var copyLength = fullStringLength - remains;

            foreach (var currentSpan in placeholderSpans.Skip(1))
            {
                currentSpanLength = currentSpan.String.Length;
                if (copyLength <= currentSpanLength)
                {
                    first.AddSpanString(currentSpan.String.Substring(0, copyLength));
                    currentSpan.RemoveStringFromStart(copyLength);
                    return;
                }
                else
                {
                    // A span shorter than the part still missing is moved whole and left empty,
                    // and the loop goes on with the next span.
                    first.AddSpanString(currentSpan.String);
                    currentSpan.RemoveStringFromStart(currentSpanLength);
                    copyLength -= currentSpanLength;
                }
            }
        }

        /// <summary>
        /// Walks the running total of span lengths. It returns the span holding index and every
        /// following span until one starts at or after index+length. For example, with lengths 10,
        /// 6 and 5, index 6 and length 8, it returns the first two spans and sets
        /// startPositionInSpan to 6.
        /// </summary>
        private static List<MergedTextSpan> GetTextSpansForTextPosition(List<MergedTextSpan> formattedTextList, int index, int length, out int startPositionInSpan)
        {
            int totalLength = 0;
            startPositionInSpan = -1;
            List<MergedTextSpan> result = new List<MergedTextSpan>();
            bool isFound = false;
            foreach (var currentSpan in formattedTextList)
            {
                int prevTotal = totalLength;
                totalLength += currentSpan.String.Length;
                if (!isFound)
                {
                    if (index < totalLength && index >= prevTotal)
                    {
                        isFound = true;
                        startPositionInSpan = index - prevTotal;
                        result.Add(currentSpan);
                    }
                }
                else
                {
                    if (index + length <= prevTotal)
                        break;
                    result.Add(currentSpan);
                }
            }
            return result;
        }

        private static string GetSpanStyle(IFontService fontService, MergedTextSpan span, BaseTextItem text, List<Color> palette, IGmColorConverter gmColorConverter)
         {
             StringBuilder builder = new StringBuilder();
 
             // The font name passes through FixFontPsName before it is compared, and it is written
             // only when it differs from the item's PostScript name.
             string psName = fontService.FixFontPsName(span.FontName);
             _logger.InfoExt($"Resolved font in Span span.FontName => \'{span.FontName}\' psName => \'{psName}\'");
             if (psName != text.Font.PostScriptName)
             {
                 builder.AppendFormat("font-name:{0};", psName);
             }
             // Bold and italic are written only when true and are never compared to the item.
             if (span.FauxBold)
             {
                 builder.Append("bold:true;");
             }
 
             if (span.FauxItalic)
             {
                 builder.Append("italic:true;");
             }
 
             if (span.Underline != text.Underline)
             {
                 builder.Append("underline:" + span.Underline.ToString().ToLowerInvariant() + ";");
             }
 
             Color color = gmColorConverter.FromGmColor(span.Color);
             if (!Equals(color, text.Color))
             {
                 // A differing colour is written as a palette index, for example "color:2;", and
                 // the colour itself goes into the returned palette.
                 int colorIndex = AddColorToPalette(palette, color);
 
                 builder.AppendFormat("color:{0};", colorIndex);
             }
 
             // The size is divided by PreviewScale and rounded to 2 decimals. For example,
             // FontSize 24 with PreviewScale 2 gives "font-size:12pt;" when the item size is not
             // 12. Invariant culture keeps '.' as the decimal point.
             double size = System.Math.Round(span.FontSize / text.PreviewScale, 2);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(size, text.Font.Size, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("font-size:{0}pt;", size.ToString(CultureInfo.InvariantCulture));
             }
 
             // Tracking is rounded to 1 decimal and is not scaled.
             double tracking = System.Math.Round(span.Tracking, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(tracking, text.Tracking, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("tracking:{0};", tracking.ToString(CultureInfo.InvariantCulture));
             }
 
             var sup = span.OpenTypeFeatures.FirstOrDefault(x => x.Tag == OpenTypeFeatureTag.Super);
             // Whether the feature was found is decided by comparing its Tag, not by a null test.
             if (sup.Tag == OpenTypeFeatureTag.Super)
                 builder.Append("sup:true;");
             
             var sub = span.OpenTypeFeatures.FirstOrDefault(x => x.Tag == OpenTypeFeatureTag.Subscript);
             if (sub.Tag != OpenTypeFeatureTag.Super && sub.Tag == OpenTypeFeatureTag.Subscript)
                 builder.Append("sub:true;");
 
             // An empty result makes the caller write a bare <span>.
             return builder.ToString().Trim();
         }
        
         /// <summary>
         /// Indents and spacing are divided by PreviewScale, rounded to 1 decimal, and written only
         /// when non-zero. For example, a FirstLineIndent of 10 at scale 2 gives
         /// "first-line-indent:5pt;".
         /// </summary>
         private static string GetParagraphStyle(ParagraphSettings paragraph, BaseTextItem text, bool legacyTextEngine)
         {
             StringBuilder builder = new StringBuilder();
 
             double firstLineIndent = System.Math.Round(paragraph.FirstLineIndent / text.PreviewScale, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(firstLineIndent, 0, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("first-line-indent:{0}pt;", firstLineIndent.ToString(CultureInfo.InvariantCulture));
             }
 
             double spaceAfter = System.Math.Round(paragraph.SpaceAfterParagraph / text.PreviewScale, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(spaceAfter, 0, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("space-after:{0}pt;", spaceAfter.ToString(CultureInfo.InvariantCulture));
             }
 
             double spaceBefore = System.Math.Round(paragraph.SpaceBeforeParagraph / text.PreviewScale, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(spaceBefore, 0, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("space-before:{0}pt;", spaceBefore.ToString(CultureInfo.InvariantCulture));
             }

             double leftIndent = System.Math.Round(paragraph.LeftIndent / text.PreviewScale, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(leftIndent, 0, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("left-indent:{0}pt;", leftIndent.ToString(CultureInfo.InvariantCulture));
             }

             double rightIndent = System.Math.Round(paragraph.RightIndent / text.PreviewScale, 1);
             if (!Model.Math.Utils.EqualsOfFloatNumbers(rightIndent, 0, Model.Math.Utils.DefaultTolerance))
             {
                 builder.AppendFormat("right-indent:{0}pt;", rightIndent.ToString(CultureInfo.InvariantCulture));
             }

             // With the legacy text engine, no alignment is written. Otherwise alignment is
             // written only when it differs from the item's alignment.
             if (!legacyTextEngine)
             {
                var textAlignment = JustificationConverter.ConvertJustificationFromPsd(paragraph.Justification);
                if (textAlignment != text.Alignment)
                {
                    builder.AppendFormat("alignment: {0};", JustificationConverter.ToGmXml(textAlignment));
                }
             }

             return builder.ToString().Trim();
         }

         /// <summary>
         /// The rounding matches GetSpanStyle. So when this runs on an item before that item's
         /// markup is built, spans equal to the last one get no size, underline, colour or tracking
         /// entries. FormattedText must not be empty, or Last throws.
         /// </summary>
         public static void ApplyLastSpanStyle(PsdTextFrame textFrame, BaseTextItem textItemHandler, IGmColorConverter gmColorConverter)
         {
             var lastSpan = textFrame.FormattedText.Last();
             textItemHandler.Font.PostScriptName = lastSpan.FontName;
             textItemHandler.Font.Size = (float)System.Math.Round(lastSpan.FontSize / textItemHandler.PreviewScale, 2);
             textItemHandler.Underline = lastSpan.Underline;
             textItemHandler.Color = gmColorConverter.FromGmColor(lastSpan.Color);
             textItemHandler.Tracking = (float)System.Math.Round(lastSpan.Tracking, 1);
         }

         public static string RemoveUnderline(string text)
        {
            // Null, empty or non-XML input is returned unchanged.
            if (string.IsNullOrEmpty(text) || !TextUtils.IsValidXml(text))
            {
                return text;
            }

            var builder = new StringBuilder(text, text.Length);
            builder.Replace("underline:true;", string.Empty);
            builder.Replace("underline:false;", string.Empty);
            // Style attributes left empty after the underline entries are removed collapse to a
            // bare <span>. For example, <span style="underline:true;"> becomes <span>.
            builder.Replace("<span style=\"\">", "<span>");

            return builder.ToString();
        }

        /// <summary>
        /// Replaces the text in every text node of the rich-text markup; the markup itself is kept
        /// and the new text is escaped as the text node is written.
        /// </summary>
        public static string ReplaceTextInXml(string text, string oldValue, string newValue)
        {
            // Each text node is handled on its own, so an oldValue split across two spans is not
            // matched.
            return Canvas.ItemHandlers.TextUtils.ProcessXmlTexts(text, textNode => textNode.Value = textNode.Value.Replace(oldValue, newValue));
        }
    }
}
