namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    /// <summary>The kind of a layer of a PSD file.</summary>
    public enum FrameType
    {
        Unknown = 0,
        RasterImage = 1,
        Text = 2,
        Shape = 3,
        Group = 4,
        SmartObject = 5,
        Frame = 6,
        Set = 7
    }

    /// <summary>
    /// Features a layer of a PSD file can use. A reader reports the features its layers use, so
    /// that a caller can check them against the ones it renders.
    /// </summary>
    public enum PsdFeature
    {
        BlendMode = 0,
        Opacity = 1,
        ClippingMask = 2,
        VectorMask = 3,
        LayerMask = 4,
        DropShadow = 5,
        InnerShadow = 6,
        ColorOverlay = 7,
        Stroke = 8,
        TextWarp = 9,
        TextOnPath = 10,
        SmartObject = 11,
        AdjustmentLayer = 12,
        FillLayer = 13,
        SpotChannel = 14
    }
    public enum TextJustification
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Full = 3,
        JustifyLastLeft = 4,
        JustifyLastCenter = 5,
        JustifyLastRight = 6
    }

    /// <summary>How a layer of a PSD file is blended with the layers beneath it; the order follows Transforms.BlendMode.</summary>
    public enum BlendMode
    {
        Normal = 0,
        Multiply = 1,
        Screen = 2,
        Overlay = 3,
        Darken = 4,
        Lighten = 5,
        ColorDodge = 6,
        ColorBurn = 7,
        HardLight = 8,
        SoftLight = 9,
        Difference = 10,
        Exclusion = 11,
        Hue = 12,
        Saturation = 13,
        Color = 14,
        Luminosity = 15,
        LinearBurn = 16,
        LinearDodge = 17,
        LinearLight = 18,
        Divide = 19,
        Average = 20,
        Darkest = 21,
        PassThrough = 22
    }
    public enum StrokePosition
    {
        Center = 0,
        Inside = 1,
        Outside = 2
    }


    /// <summary>The character settings a PSD text layer and each span of its text have.</summary>
    public interface ITextSettings
    {
        string FontName { get; }

        float FontSize { get; }

        Dalrivex.GraphicsMill.Color Color { get; }

        Dalrivex.GraphicsMill.AdvancedDrawing.FontCaps Caps { get; }

        float Tracking { get; }

        float HorizontalScale { get; }

        float VerticalScale { get; }

        float Leading { get; }

        Dalrivex.GraphicsMill.AdvancedDrawing.DigitType DigitType { get; }
    }
}
