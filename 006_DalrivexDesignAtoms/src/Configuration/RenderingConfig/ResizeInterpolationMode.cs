namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    /// <summary>
    /// Resampling filter used when images are resized.
    /// </summary>
    public enum ResizeInterpolationMode
    {
        Anisotropic9,
        Bell,
        Bicubic,
        Box,
        Bspline,
        CatmullRom,
        Hamming,
        Hermite,
        Hyperbolic,
        Lagrange,
        Linear,
        Triangle
    }
}
