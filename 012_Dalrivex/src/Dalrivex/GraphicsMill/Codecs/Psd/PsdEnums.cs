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
}
