namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// A predefined effect an image is rendered with.
    /// </summary>
    public enum ImageEffect
    {
        None,
        Grayscale,
        BlackAndWhite,
        BlackAndWhiteWithColorDataset,
        Colorize,
        SilhouetteColorFill,
        CmykImage,
        MirrorHorizontal,
        MirrorVertical,
        AutoEnhance,
        SingleColor,
        Shadow
    }
}
