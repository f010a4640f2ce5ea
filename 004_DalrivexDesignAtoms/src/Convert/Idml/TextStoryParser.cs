/*
 * Reads an IDML TextStory, made of paragraphs that hold spans, and pulls out the plain text,
 * HTML-like formatted text and single formatting values a design item needs. Most getters read
 * only the first paragraph or its first span through GetFirstParagraph and GetFirstSpan, and
 * return null, or a given default, when the story has none. GetLeading, GetBaselineShift and
 * IsFormattedText scan every span instead and give up with null, or report true, once spans
 * differ. GetFormattedText joins each paragraph's markup, can rebuild the first span tag's style
 * attribute, and then turns ot:subs and ot:sups features into sub and sup flags. The members are
 * static and share only the logger.
 */
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.DesignAtoms.GmConverters;
using GmColor = Dalrivex.GraphicsMill.Color;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using System.Globalization;
using NLog;
using TextAlignment = Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment;

namespace Dalrivex.DesignAtoms.Convert.Idml
{
    public class TextStoryParser
    {
        #region Logging

        /// <summary>
        /// Used only to warn about fonts that could not be resolved.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// Tolerance for every float comparison here; for example a leading of 12.00005 counts as
        /// equal to 12.
        /// </summary>
        private const double FloatPrecision = 0.0001;

        /// <summary>
        /// Private, so outside code cannot create an instance and reaches everything through the
        /// static members.
        /// </summary>
        private TextStoryParser()
        {

        }

        /// <summary>
        /// Throws on a null story; otherwise returns the markup of all paragraphs, first run
        /// through RemoveFirstSpanStyles when removeFirstSpanStyles is true, and then through
        /// NormalizeScripts.
        /// </summary>
        public static string GetFormattedText(TextStory story, bool removeFirstSpanStyles = true)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var sb = new StringBuilder();
            var fonts = new List<string>();

            foreach (var paragraph in story.Paragraphs)
            {
                // Paragraphs are concatenated with no separator between them; only newlines inside
                // a paragraph's markup become <br/>.
                sb.Append(paragraph.FormattedText.Replace("\n", "<br/>"));

                // A span with a null PostscriptName is treated as a font that was not found;
                // "Arial Bold" and "arial bold" are collected once, because the duplicate check
                // ignores case.
                foreach (
                    var s in paragraph.Spans.Where(s => s.PostscriptName == null))
                {
                    var fontName = s.FontFamily + " " + s.FontStyle;
                    if (!fonts.Contains(fontName, StringComparer.InvariantCultureIgnoreCase))
                        fonts.Add(fontName);
                }
            }

            foreach (var fontName in fonts)
            {
                _logger.WarnExt("Font " + fontName + " was not found.");
            }

            // RemoveFirstSpanStyles runs first, so the ot:subs and ot:sups entries it writes are
            // also rewritten by NormalizeScripts.
            return NormalizeScripts(removeFirstSpanStyles
                ? RemoveFirstSpanStyles(sb.ToString(), story)
                : sb.ToString());
        }

        /// <summary>
        /// Formats the story exactly as GetFormattedText does and hands the markup to
        /// ColorUtils.GetTextAndPalette, returning its text-and-colors pair.
        /// </summary>
        internal static Tuple<string, List<Model.Color.Color>> GetFormattedTextAndPalette(TextStory story,
            bool removeFirstSpanStyles = true)
        {
            string text = GetFormattedText(story, removeFirstSpanStyles);

            return ColorUtils.GetTextAndPalette(text, null);
        }

        /// <summary>
        /// Projects one overprint flag per span, fill or stroke, and FirstOrDefault keeps only the
        /// flag of the first span in story order; a story without spans gives false.
        /// </summary>
        public static bool GetTextOverprint(TextStory story)
        {
            return
                story.Paragraphs.SelectMany(paragraph => paragraph.Spans,
                    (paragraph, span) => span.IsOverprintFillEnabled || span.IsOverprintStrokeEnabled)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Replaces the first span tag of the first paragraph with one whose style holds only the
        /// first span's OpenType features, baseline shift and leading; any other style entries in
        /// that tag are dropped. Markup is returned unchanged when there is no paragraph, no span
        /// tag, or the tag has no "style" text in it.
        /// </summary>
        private static string RemoveFirstSpanStyles(string formattedText, TextStory story)
        {
            var firstParagraph = GetFirstParagraph(story);
            if (firstParagraph == null)
                return formattedText;
            var spanHtmlTag = Regex.Match(firstParagraph.FormattedText, "<span\\b[^>]*>");
            // Contains("style") is a plain substring test on the whole tag text, not a check for a
            // parsed attribute.
            if (!spanHtmlTag.Success || !spanHtmlTag.Groups[0].Value.Contains("style"))
                return formattedText;

            const string headingStyleInText = " style=\"";
            var styleString = headingStyleInText;
            var span = firstParagraph.Spans[0];
            if (span.OpenTypeFeatures != null && span.OpenTypeFeatures.Any())
            {
                foreach (var feature in span.OpenTypeFeatures)
                {
                    // Each feature becomes ot:tag,value with a lower-case tag, for example
                    // ot:subs,1, which NormalizeScripts later turns into sub:true.
                    styleString += $@"ot:{feature.Tag.ToString().ToLower()},{feature.Value};";
                }
            }
            // A value within FloatPrecision of zero is left out; invariant culture keeps the
            // decimal point, so 1.5 is written as 1.5pt and not 1,5pt.
            if (!Model.Math.Utils.EqualsOfFloatNumbers(0, span.BaselineShift, FloatPrecision))
            {
                styleString += $"baseline-shift:{span.BaselineShift.ToString(CultureInfo.InvariantCulture)}pt;";
            }
            if (!Model.Math.Utils.EqualsOfFloatNumbers(0, span.Leading, FloatPrecision))
            {
                styleString += $"leading:{span.Leading.ToString(CultureInfo.InvariantCulture)}pt;";
            }
            // Closes the attribute, so a shift of 2 and a leading of 14 give <span
            // style="baseline-shift:2pt;leading:14pt;" >.
            styleString += "\" ";
            // String.Replace swaps every copy of that exact tag text anywhere in the formatted
            // text, not only the first one.
            formattedText = formattedText.Replace(spanHtmlTag.Groups[0].Value, "<span" + styleString + ">");

            return formattedText;
        }

        /// <summary>
        /// Only the first ot:subs and the first ot:sups match are looked up, and each is replaced
        /// wherever that exact text appears. A different value later on, such as ot:sups,2 after
        /// ot:sups,1, is left as is. Any value matches, zero included, and so does an empty one.
        /// </summary>
        private static string NormalizeScripts(string text)
        {
            var subsRegex = Regex.Match(text, "ot:subs,[0-9]*", RegexOptions.Compiled);
            var supsRegex = Regex.Match(text, "ot:sups,[0-9]*", RegexOptions.Compiled);

            if (supsRegex.Success)
                text = text.Replace(supsRegex.Value, "sup:true");
            if (subsRegex.Success)
                text = text.Replace(subsRegex.Value, "sub:true");

            return text;
        }

        /// <summary>
        /// Builds plain text by concatenating span texts and placing a single \n between
        /// paragraphs.
        /// </summary>
        public static string GetText(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            // Turns carriage returns, U+2028, U+0003 and <br/> into \n, and upper-cases AllCaps
            // spans with the current culture.
            Func<string, Capitalization, string> clearAndTransform = (s, caps) =>
            {
                s = s.Replace("\r", "\n")
                    .Replace("\u2028", "\n")
                    .Replace("\u0003", "\n")
                    .Replace("<br/>", "\n");

                if (caps == Capitalization.AllCaps)
                    s = s.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

                return s;
            };

            var result = new StringBuilder();
            foreach (var paragraph in story.Paragraphs)
            {
                foreach (var span in paragraph.Spans)
                {
                    result.Append(clearAndTransform(span.Text, span.Capitalization));
                }

                // Skips the separator after the last paragraph, so two paragraphs "a" and "b" give
                // "a\nb".
                if (paragraph != story.Paragraphs.Last())
                    result.Append("\n");
            }

            return result.ToString();
        }

        /// <summary>
        /// Converts only the first paragraph; defaultValue is returned when the story has no
        /// paragraphs.
        /// </summary>
        public static ParagraphSettings GetParagraphSettings(TextStory story, ParagraphSettings defaultValue = null)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstParagraph = GetFirstParagraph(story);
            if (firstParagraph == null)
                return defaultValue;

            return ParagraphSettingsConverter.ConvertFromIdml(firstParagraph);
        }

        /// <summary>
        /// Maps the first paragraph's Justification to a TextAlignment; gives null when there is no
        /// paragraph or the justification is unset.
        /// </summary>
        public static TextAlignment? GetAlignment(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstParagraph = GetFirstParagraph(story);
            if (firstParagraph == null)
                return null;

            Justification? justification = firstParagraph.Justification;

            if (!justification.HasValue)
                return null;

            switch (justification.Value)
            {
                case Justification.LeftAlign:
                    return TextAlignment.Left;
                case Justification.LeftJustified:
                    return TextAlignment.JustifyLeft;
                case Justification.CenterAlign:
                    return TextAlignment.Center;
                case Justification.CenterJustified:
                    return TextAlignment.JustifyCenter;
                case Justification.RightAlign:
                    return TextAlignment.Right;
                case Justification.RightJustified:
                    return TextAlignment.JustifyRight;
                case Justification.FullyJustified:
                    return TextAlignment.JustifyAll;
                // Any justification not listed above falls back to Left.
                default:
                    return TextAlignment.Left;
            }
        }

        /// <summary>
        /// Divides the first span's HorizontalScale by 100; null when the first paragraph has no
        /// span.
        /// </summary>
        public static float? GetHorizontalScale(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);
            if (firstSpan == null)
                return null;

            return firstSpan.HorizontalScale / 100;
        }

        /// <summary>
        /// Same as GetHorizontalScale, applied to VerticalScale.
        /// </summary>
        public static float? GetVerticalScale(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);
            if (firstSpan == null)
                return null;

            return firstSpan.VerticalScale / 100;
        }

        /// <summary>
        /// Builds font settings from the first span, or from the first paragraph when that
        /// paragraph has no span. Returns null only for a story with no paragraphs.
        /// </summary>
        public static FontSettings GetFontSettings(TextStory story, IFontService fontService)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstParagraph = story.Paragraphs.FirstOrDefault();
            if (firstParagraph == null)
                return null;

            var firstSpan = GetFirstSpan(story);
            var isAllCaps = ((firstSpan != null)
                                 ? firstSpan.Capitalization
                                 : firstParagraph.Capitalization) ==
                            Capitalization.AllCaps;
            // AllCaps stays set only when every span in the story shares a single Capitalization
            // value; a story that mixes AllCaps and normal spans gets false.
            if (isAllCaps && firstSpan != null &&
                story.Paragraphs.SelectMany(p => p.Spans).Select(s => s.Capitalization).Distinct().ToArray().Length >
                1)
                isAllCaps = false;

            var name = firstSpan != null
                ? firstSpan.PostscriptName
                : firstParagraph.PostscriptName;
            // Falls back to the paragraph's PostscriptName and then to an empty string, so the
            // Split below never sees null.
            name = name ?? firstParagraph.PostscriptName ?? string.Empty;
            // Keeps the text before the first '#', so "Name#1" becomes "Name".
            name = name.Split('#')[0];

            var size = (firstSpan != null) ? firstSpan.FontSize : firstParagraph.FontSize;
            // FauxItalic is set only for a positive skew; zero and negative skews leave it off.
            var skew = (firstSpan != null) ? firstSpan.Skew : firstParagraph.Skew;
            var settings = new FontSettings()
            {
                PostScriptName = name,
                Size = size,
                AllCaps = isAllCaps,
                FauxItalic = skew > 0
            };

            // With no PostScript name, the font service is asked for the span's family and style,
            // falling back to the paragraph's when the span's are empty. A returned name is used;
            // otherwise the request is logged and family and style are stored instead.
            if (string.IsNullOrEmpty(settings.PostScriptName))
            {
                var fontFamily = string.IsNullOrEmpty(firstSpan?.FontFamily) ? firstParagraph.FontFamily : firstSpan.FontFamily;
                var fontStyle = string.IsNullOrEmpty(firstSpan?.FontStyle) ? firstParagraph.FontStyle : firstSpan.FontStyle;

                var fontSettings = fontService.FindSuitableFont(fontFamily, requestedItalic: false, requestedBold: false, requestedStyle: fontStyle);
                if (!string.IsNullOrWhiteSpace(fontSettings?.PostScriptName))
                {
                    settings.PostScriptName = fontSettings.PostScriptName;
                }
                else
                {
                    _logger.WarnExt($"Suitable font for FontFamily = '{fontFamily}' and FontStyle = '{fontStyle}' was not found.");
                    settings.Family = fontFamily;
                    settings.Style = fontStyle;
                }
            }

            // OpenType features come from the first paragraph, not from the first span.
            var openTypeFeatures = story.Paragraphs.FirstOrDefault()?.OpenTypeFeatures;
            if (openTypeFeatures != null)
            {
                foreach (var feature in openTypeFeatures)
                {
                    settings.SetTypeOpenFeature(OpenTypeFeatureConverter.ToModel(feature));
                }
            }

            return settings;
        }

        /// <summary>
        /// The first span's underline flag, or null when the first paragraph has no span.
        /// </summary>
        public static bool? GetUnderline(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);

            return firstSpan?.Underline;
        }

        public static float? GetTracking(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);

            return firstSpan?.Tracking;
        }

        /// <summary>
        /// Returns a value only when every span shares the first span's Leading and AutoLeading
        /// within FloatPrecision; otherwise null. When leading is 0 and auto leading is not 120,
        /// the result is size times auto leading over 100, so size 10 with auto leading 150 gives
        /// 15.
        /// </summary>
        public static float? GetLeading(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);
            if (firstSpan == null)
                return null;

            var leading = firstSpan.Leading;
            var autoLeading = firstSpan.AutoLeading;

            foreach (var paragraph in story.Paragraphs)
            {
                foreach (var span in paragraph.Spans)
                {
                    if (!Model.Math.Utils.EqualsOfFloatNumbers(leading, span.Leading, FloatPrecision) ||
                        !Model.Math.Utils.EqualsOfFloatNumbers(autoLeading, span.AutoLeading, FloatPrecision))
                        return null;
                }
            }

            //if autoleading been changed, parse it
            if (Model.Math.Utils.EqualsOfFloatNumbers(leading, 0, FloatPrecision) &&
                !Model.Math.Utils.EqualsOfFloatNumbers(autoLeading, 120, FloatPrecision))
                return firstSpan.FontSize * autoLeading / 100;

            // Also reached when leading is 0 and auto leading is 120, which then returns 0.
            return leading;
        }

        /// <summary>
        /// Null when there is no first span, its brush is not a SolidBrush, or the color is null;
        /// otherwise returns what GetCopy gives for the brush color.
        /// </summary>
        public static GmColor GetColor(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);

            var sb = firstSpan?.Brush as SolidBrush;
            return sb?.Color?.GetCopy();
        }

        /// <summary>
        /// Builds a stroke from the first span's pen: its width, its color passed through
        /// gmColorConverter, and its line join.
        /// </summary>
        public static StrokeSettings GetStrokeSettings(TextStory story, IGmColorConverter gmColorConverter)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);

            var pen = firstSpan?.Pen;
            var color = pen?.Color;
            // Null when there is no span, pen or color, or when ColorUtils.IsColorSupported
            // rejects the color.
            if (color == null || !ColorUtils.IsColorSupported(color))
                return null;

            return new StrokeSettings()
            {
                Size = pen.Width,
                Color = gmColorConverter.FromGmColor(color),
                LineJoin = pen.LineJoin.ToModel()
            };
        }

        /// <summary>
        /// Returns the first span's baseline shift only when every span matches it within
        /// FloatPrecision; otherwise, or with no span, null.
        /// </summary>
        public static float? GetBaselineShift(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstSpan = GetFirstSpan(story);
            if (firstSpan == null)
                return null;

            var baselineShift = firstSpan.BaselineShift;

            foreach (var paragraph in story.Paragraphs)
            {
                foreach (var span in paragraph.Spans)
                {
                    if (!Model.Math.Utils.EqualsOfFloatNumbers(baselineShift, span.BaselineShift, FloatPrecision))
                        return null;
                }
            }

            return baselineShift;
        }

        /// <summary>
        /// True when any paragraph is a List, any span differs from the first span, or any
        /// paragraph differs from the first paragraph; false for an empty story. When the first
        /// paragraph has no spans, firstSpan is null and any later span makes the result true.
        /// </summary>
        public static bool IsFormattedText(TextStory story)
        {
            if (story == null)
                throw new ArgumentNullException("story");

            var firstParagraph = GetFirstParagraph(story);
            if (firstParagraph is List)
                return true;

            var firstSpan = GetFirstSpan(story);

            foreach (var paragraph in story.Paragraphs)
            {
                if (paragraph is List)
                    return true;

                foreach (var span in paragraph.Spans)
                {
                    if (!CompareSpans(firstSpan, span))
                        return true;
                }

                if (!CompareParagraphs(firstParagraph, paragraph))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Both null, or the same object, count as equal; otherwise indents and spacing are
        /// compared within FloatPrecision, and Justification must match.
        /// </summary>
        private static bool CompareParagraphs(Paragraph p1, Paragraph p2)
        {
            if (p1 == null && p2 == null || p1 == p2)
                return true;

            if (p1 == null || p2 == null)
                return false;

            return Model.Math.Utils.EqualsOfFloatNumbers(p1.FirstLineIndent, p2.FirstLineIndent, FloatPrecision) &&
                   Model.Math.Utils.EqualsOfFloatNumbers(p1.LeftIndent, p2.LeftIndent, FloatPrecision) &&
                   Model.Math.Utils.EqualsOfFloatNumbers(p1.RightIndent, p2.RightIndent, FloatPrecision) &&
                   Model.Math.Utils.EqualsOfFloatNumbers(p1.SpaceAfter, p2.SpaceAfter, FloatPrecision) &&
                   Model.Math.Utils.EqualsOfFloatNumbers(p1.SpaceBefore, p2.SpaceBefore, FloatPrecision) &&
                   p1.Justification == p2.Justification;
        }

        /// <summary>
        /// Both null, or the same object, count as equal; exactly one null counts as different.
        /// </summary>
        private static bool CompareSpans(Span s1, Span s2)
        {
            if (s1 == null && s2 == null || s1 == s2)
                return true;

            if (s1 == null || s2 == null)
                return false;

            Func<Pen, Pen, bool> penEqualFunc = (p1, p2) =>
            {
                if (p1 == null && p2 == null || p1 == p2)
                    return true;

                if (p1 == null || p2 == null)
                    return false;

                // Pens are compared only by Color, using ==, and by width; their other properties
                // are not checked.
                return p1.Color == p2.Color && Model.Math.Utils.EqualsOfFloatNumbers(p1.Width, p2.Width, FloatPrecision);
            };

            Func<SolidBrush, SolidBrush, bool> brushEqualFunc = (b1, b2) =>
            {
                if (b1 == null && b2 == null || b1 == b2)
                    return true;

                if (b1 == null || b2 == null)
                    return false;

                return b1.Color == b2.Color;
            };

            // A brush that is not a SolidBrush becomes null in the cast, so two non-solid brushes
            // count as equal, while a solid and a non-solid one count as different.
            return
                Model.Math.Utils.EqualsOfFloatNumbers(s1.HorizontalScale, s2.HorizontalScale, FloatPrecision) &&
                Model.Math.Utils.EqualsOfFloatNumbers(s1.VerticalScale, s2.VerticalScale, FloatPrecision) &&
                Model.Math.Utils.EqualsOfFloatNumbers(s1.FontSize, s2.FontSize, FloatPrecision) &&
                Model.Math.Utils.EqualsOfFloatNumbers(s1.Leading, s2.Leading, FloatPrecision) &&
                Model.Math.Utils.EqualsOfFloatNumbers(s1.Tracking, s2.Tracking, FloatPrecision) &&
                penEqualFunc(s1.Pen, s2.Pen) &&
                brushEqualFunc(s1.Brush as SolidBrush, s2.Brush as SolidBrush) &&
                s1.Underline == s2.Underline &&
                s1.FontFamily == s2.FontFamily &&
                s1.FontStyle == s2.FontStyle &&
                s1.DigitType == s2.DigitType &&
                s1.Capitalization == s2.Capitalization;
        }

        /// <summary>
        /// Null when the story has no paragraphs.
        /// </summary>
        private static Paragraph GetFirstParagraph(TextStory story)
        {
            return story.Paragraphs.FirstOrDefault();
        }

        /// <summary>
        /// Looks only at the first paragraph, so a story whose first paragraph has no spans gives
        /// null even if later paragraphs have some.
        /// </summary>
        private static Span GetFirstSpan(TextStory story)
        {
            var firstParagraph = GetFirstParagraph(story);
            return firstParagraph?.Spans?.FirstOrDefault();
        }
    }
}
