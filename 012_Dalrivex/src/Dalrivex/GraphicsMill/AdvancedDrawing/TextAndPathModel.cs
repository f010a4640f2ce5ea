using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>Horizontal alignment of the lines of a text.</summary>
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
        JustifyAll = 4,
        JustifyLeft = 5,
        JustifyCenter = 6,
        JustifyRight = 7,
        Start = 8,
        End = 9,
        JustifyLastLineLeft = JustifyLeft,
        JustifyLastLineCenter = JustifyCenter,
        JustifyLastLineRight = JustifyRight,
        JustifyLastAlignLeft = JustifyLeft,
        JustifyLastAlignCenter = JustifyCenter,
        JustifyLastAlignRight = JustifyRight
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2
    }

    /// <summary>Tags of OpenType layout features.</summary>
    public enum OpenTypeFeatureTag
    {
        Kern = 0,
        Liga = 1,
        Clig = 2,
        Calt = 3,
        Ccmp = 4,
        Locl = 5,
        Mark = 6,
        Mkmk = 7,
        Rlig = 8,
        Rclt = 9,
        Curs = 10,
        Small_Caps = 11,
        Subscript = 12,
        Super = 13,
        CapitalToLowerCaseCharacters = 14,
        LowerToUpperCaseCharacters = 15
    }

    public enum LineJoin
    {
        Miter = 0,
        Round = 1,
        Bevel = 2
    }

    public enum LineCap
    {
        Button = 0,
        Square = 1,
        Round = 2
    }

    /// <summary>How the first baseline of a text frame is placed.</summary>
    public enum FirstBaselineOffset
    {
        Ascent = 0,
        CapHeight = 1,
        XHeight = 2,
        EmHeightAscent = 3,
        Leading = 4,
        LineHeight = 5,
        Fixed = 6,
        AscenderHeight = 7
    }

    public enum PathPointType
    {
        Start = 0,
        Line = 1,
        Bezier2 = 2,
        Bezier3 = 3,
        Close = 4,
        End = 5
    }

    /// <summary>How a text that does not fit its frame is handled.</summary>
    public enum CopyfittingMode
    {
        None = 0,
        Overflow = 1,
        Crop = 2,
        FitWidthAndHeight = 3,
        AutoFit = 4
    }

    public enum FillingRule
    {
        NonZero = 0,
        EvenOdd = 1
    }

    public enum FontCaps
    {
        None = 0,
        AllCaps = 1,
        SmallCaps = 2
    }

    public enum DigitType
    {
        Default = 0,
        Arabic = 1,
        Hindi = 2
    }

    public enum TextDirection
    {
        LTR = 0,
        RTL = 1
    }

    public enum TextOrientation
    {
        Horizontal = 0,
        Vertical = 1,
        VerticalRotated = 2
    }

    public enum TextTrimmingMode
    {
        None = 0,
        Character = 1,
        Word = 2
    }

    public enum PathTextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    /// <summary>How a soft mask takes its values: from luminosity or from alpha.</summary>
    public enum SoftMaskMethod
    {
        Luminocity = 0,
        Alpha = 1
    }

    public enum FontAddStatus
    {
        Added = 0,
        AlreadyExists = 1,
        Failed = 2
    }

    public enum PostscriptNameCollisionPolicy
    {
        Skip = 0,
        Replace = 1
    }

    public enum FamilyStyleCollisionPolicy
    {
        Skip = 0,
        Replace = 1,
        AddAlias = 2
    }

    public enum AutoSizeMode
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        Both = 3
    }

    public enum AutoSizeAnchor
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }

    /// <summary>A group a drawing goes to; items drawn on the same layer are composed together.</summary>
    public sealed class Layer
    {
        public Layer()
        {
        }

        /// <summary>Gets or sets the opacity of the layer, from 0 to 1.</summary>
        public float Opacity { get; set; } = 1f;

        /// <summary>Gets or sets whether the items of the layer are shown.</summary>
        public bool Visible { get; set; } = true;

        /// <summary>Gets or sets whether the items of the layer are printed.</summary>
        public bool Printable { get; set; } = true;
    }
}
