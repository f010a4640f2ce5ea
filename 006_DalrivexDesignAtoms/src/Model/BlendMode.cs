namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// How an item's pixels are combined with what lies below it.
    /// </summary>
    public enum BlendMode
    {
        BlendNormal,
        BlendMultiply,
        BlendScreen,
        BlendOverlay,
        BlendDarken,
        BlendLighten,
        BlendColorDodge,
        BlendColorBurn,
        BlendHardLight,
        BlendSoftLight,
        BlendDifference,
        BlendExclusion,
        BlendDivide,
        BlendAverage,
        BlendPassThrough
    }
}
