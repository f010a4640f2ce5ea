using System;
using Dalrivex.DesignAtoms.Model.Items;
using AT = Dalrivex.GraphicsMill.AdvancedDrawing.TextAlignment;
using IT = Dalrivex.GraphicsMill.Codecs.Idml.Justification;
using PT = Dalrivex.GraphicsMill.Codecs.Psd.TextJustification;
using TwT = Dalrivex.DesignAtoms.Model.Items.TextAlignment;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public static class JustificationConverter
{
    /// <summary>
    /// Unknown IDML values throw, unlike the PSD mapping below, which falls back to Left.
    /// </summary>
    public static TextAlignment ConvertJustificationFromIdml(IT justification)
    {
        switch (justification)
        {
            case IT.LeftAlign:
                return TwT.Left;
            case IT.LeftJustified:
                return TwT.JustifyLastLineLeft;
            case IT.RightAlign:
                return TwT.Right;
            case IT.CenterAlign:
                return TwT.Center;
            case IT.RightJustified:
                return TwT.JustifyLastLineRight;
            case IT.FullyJustified:
                return TwT.Justify;
            case IT.CenterJustified:
                return TwT.JustifyLastLineCenter;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Unrecognized PSD justification values become Left instead of failing the conversion.
    /// </summary>
    public static TextAlignment ConvertJustificationFromPsd(PT psdTextJustification)
    {
        switch (psdTextJustification)
        {
            case PT.Left:
                return TwT.Left;
            case PT.JustifyLastRight:
                return TwT.JustifyLastLineRight;
            case PT.Full:
                return TwT.Justify;
            case PT.JustifyLastCenter:
                return TwT.JustifyLastLineCenter;
            case PT.Right:
                return TwT.Right;
            case PT.Center:
                return TwT.Center;
            case PT.JustifyLastLeft:
                return TwT.JustifyLastLineLeft;
            default:
                return TwT.Left;
        }
    }

    /// <summary>
    /// Uses the same strings as ToGmXml but falls back to "left" where ToGmXml throws.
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
    /// Throws for any value outside the seven known alignments.
    /// </summary>
    public static AT FromModelToGm(TextAlignment alignment)
    {
        switch (alignment)
        {
            case TextAlignment.Justify:
                return AT.Justify;
            case TextAlignment.Center:
                return AT.Center;
            case TextAlignment.Left:
                return AT.Left;
            case TextAlignment.Right:
                return AT.Right;
            case TextAlignment.JustifyLastLineCenter:
                return AT.JustifyLastLineCenter;
            case TextAlignment.JustifyLastLineLeft:
                return AT.JustifyLastLineLeft;
            case TextAlignment.JustifyLastLineRight:
                return AT.JustifyLastLineRight;
            default:
                throw new NotImplementedException(string.Format("Unsupported TextJustification value [{0}]", alignment));
        }
    }

    /// <summary>
    /// Full justification is written as "justification", not "justify"; the suffixed forms name the
    /// last-line alignment.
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
