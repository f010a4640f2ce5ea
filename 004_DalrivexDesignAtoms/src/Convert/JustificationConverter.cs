/*
 * Converts text alignment between the IDML and PSD codecs, the model's TextAlignment enum, the
 * Graphics Mill drawing enum and two string forms. Unmapped input is handled differently by each
 * method: the IDML conversion, the Graphics Mill conversion and the XML string conversion throw,
 * while the PSD conversion and the TextWhizz string conversion fall back to Left or "left". For
 * example, IDML LeftJustified becomes JustifyLastLineLeft, which is written as
 * "justification-last-left".
 */
using System;
using Dalrivex.DesignAtoms.Model.Items;
using GmTextAlignment = Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment;
using IdmlJustification = Dalrivex.GraphicsMill.Codecs.Idml.Justification;
using PsdTextJustification = Dalrivex.GraphicsMill.Codecs.Psd.TextJustification;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public static class JustificationConverter
{
    /// <summary>
    /// Maps the seven IDML justification values one to one. Any other value throws
    /// NotImplementedException with no message, so an unknown paragraph setting stops the whole
    /// paragraph conversion.
    /// </summary>
    public static TextAlignment ConvertJustificationFromIdml(IdmlJustification justification)
    {
        switch (justification)
        {
            case IdmlJustification.LeftAlign:
                return TextAlignment.Left;
            case IdmlJustification.LeftJustified:
                return TextAlignment.JustifyLastLineLeft;
            case IdmlJustification.RightAlign:
                return TextAlignment.Right;
            case IdmlJustification.CenterAlign:
                return TextAlignment.Center;
            case IdmlJustification.RightJustified:
                return TextAlignment.JustifyLastLineRight;
            case IdmlJustification.FullyJustified:
                return TextAlignment.Justify;
            case IdmlJustification.CenterJustified:
                return TextAlignment.JustifyLastLineCenter;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Unlike the IDML mapping, an unrecognised PSD justification quietly becomes Left instead of
    /// throwing, so an imported PSD text layer still converts, with left alignment.
    /// </summary>
    public static TextAlignment ConvertJustificationFromPsd(PsdTextJustification psdTextJustification)
    {
        switch (psdTextJustification)
        {
            case PsdTextJustification.Left:
                return TextAlignment.Left;
            case PsdTextJustification.JustifyLastRight:
                return TextAlignment.JustifyLastLineRight;
            case PsdTextJustification.Full:
                return TextAlignment.Justify;
            case PsdTextJustification.JustifyLastCenter:
                return TextAlignment.JustifyLastLineCenter;
            case PsdTextJustification.Right:
                return TextAlignment.Right;
            case PsdTextJustification.Center:
                return TextAlignment.Center;
            case PsdTextJustification.JustifyLastLeft:
                return TextAlignment.JustifyLastLineLeft;
            default:
                return TextAlignment.Left;
        }
    }

    /// <summary>
    /// Produces the same strings as ToGmXml for all seven defined values, but an undefined enum
    /// value, such as a cast integer, yields "left" here instead of an exception.
    /// </summary>
    public static string FromModelToTextWhizzString(TextAlignment value)
    {
        switch (value)
        {
            case TextAlignment.Left:
                return "left";
            case TextAlignment.Center:
                return "center";
            case TextAlignment.Right:
                return "right";
            case TextAlignment.Justify:
                // Plain Justify is written as "justification". The justified-with-last-line
                // variants add a "-last-left", "-last-center" or "-last-right" suffix.
                return "justification";
            case TextAlignment.JustifyLastLineLeft:
                return "justification-last-left";
            case TextAlignment.JustifyLastLineCenter:
                return "justification-last-center";
            case TextAlignment.JustifyLastLineRight:
                return "justification-last-right";
            default:
                return "left";
        }
    }

    /// <summary>
    /// A one-to-one mapping onto the Graphics Mill TextAlignment. A value outside the seven cases
    /// throws NotImplementedException naming the value.
    /// </summary>
    public static GmTextAlignment FromModelToGm(TextAlignment alignment)
    {
        switch (alignment)
        {
            case TextAlignment.Justify:
                return GmTextAlignment.Justify;
            case TextAlignment.Center:
                return GmTextAlignment.Center;
            case TextAlignment.Left:
                return GmTextAlignment.Left;
            case TextAlignment.Right:
                return GmTextAlignment.Right;
            case TextAlignment.JustifyLastLineCenter:
                return GmTextAlignment.JustifyLastLineCenter;
            case TextAlignment.JustifyLastLineLeft:
                return GmTextAlignment.JustifyLastLineLeft;
            case TextAlignment.JustifyLastLineRight:
                return GmTextAlignment.JustifyLastLineRight;
            default:
                throw new NotImplementedException(string.Format("Unsupported TextJustification value [{0}]", alignment));
        }
    }

    /// <summary>
    /// Shares the string table of FromModelToTextWhizzString but is strict: an undefined value
    /// throws NotSupportedException naming the value.
    /// </summary>
    public static string ToGmXml(TextAlignment value)
    {
        switch (value)
        {
            case TextAlignment.Left:
                return "left";
            case TextAlignment.Center:
                return "center";
            case TextAlignment.Right:
                return "right";
            case TextAlignment.Justify:
                return "justification";
            case TextAlignment.JustifyLastLineLeft:
                return "justification-last-left";
            case TextAlignment.JustifyLastLineCenter:
                return "justification-last-center";
            case TextAlignment.JustifyLastLineRight:
                return "justification-last-right";
            default:
                throw new NotSupportedException($"Paragraph Justification value of '{value}' not supported.");
        }
    }
}
