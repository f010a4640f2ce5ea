/*
 * Translates a PSD paragraph justification into two other forms: the model's TextAlignment enum
 * and the lowercase string returned by ToGmXml. Both switches cover the same seven justification
 * values and throw NotSupportedException for any other value.
 */
using Dalrivex.DesignAtoms.Model.Items;
using System;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs.Psd;

namespace Dalrivex.DesignAtoms.Convert.Unit
{
    public static class TextAlignmentConverter
    {
        /// <summary>
        /// Full becomes Justify, the three plain sides keep their names, and each JustifyLast value
        /// keeps its last-line side, e.g. JustifyLastCenter becomes JustifyLastLineCenter.
        /// </summary>
        public static TextAlignment PsdTextAlignmentToModel(TextJustification value)
        {
            switch (value)
            {
                case TextJustification.Full:
                    return TextAlignment.Justify;
                case TextJustification.Center:
                    return TextAlignment.Center;
                case TextJustification.Left:
                    return TextAlignment.Left;
                case TextJustification.Right:
                    return TextAlignment.Right;
                case TextJustification.JustifyLastLeft:
                    return TextAlignment.JustifyLastLineLeft;
                case TextJustification.JustifyLastCenter:
                    return TextAlignment.JustifyLastLineCenter;
                case TextJustification.JustifyLastRight:
                    return TextAlignment.JustifyLastLineRight;
                default:
                    // Reached by any value outside the seven cases above, including integers cast
                    // to the enum.
                    throw new NotSupportedException($"TextJustification value of '{value}' not supported.");
            }
        }

        /// <summary>
        /// The plain sides map to their lowercase names, and Full maps to "justification". Each
        /// JustifyLast value maps to "justification-last-" plus its side, e.g. JustifyLastRight
        /// gives "justification-last-right".
        /// </summary>
        public static string ToGmXml(TextJustification value)
        {
            switch (value)
            {
                case TextJustification.Left:
                    return "left";
                case TextJustification.Center:
                    return "center";
                case TextJustification.Right:
                    return "right";
                case TextJustification.Full:
                    return "justification";
                case TextJustification.JustifyLastLeft:
                    return "justification-last-left";
                case TextJustification.JustifyLastCenter:
                    return "justification-last-center";
                case TextJustification.JustifyLastRight:
                    return "justification-last-right";
                default:
                    throw new NotSupportedException($"Paragraph Justification value of '{value}' not supported.");
            }
        }
    }
}
