namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>How a top image is combined with the image beneath it.</summary>
    public enum CombineMode
    {
        Copy = 0,
        Alpha = 1,
        AlphaOverlay = 2,
        Over = 3,
        Intersect = 4,
        Exclude = 5,
        Union = 6,
        Xor = 7,
        Replace = 8,
        Complement = 9,
        Min = 10,
        Source = 11,
        SourceOver = 12
    }

    /// <summary>Interpolation used when an image is resized.</summary>
    public enum ResizeInterpolationMode
    {
        NearestNeighbour = 0,
        Linear = 1,
        Medium = 2,
        High = 3,
        Anisotropic9 = 4,
        Bicubic = 5,
        Box = 6,
        Triangle = 7,
        Hermite = 8,
        Bell = 9,
        Bspline = 10,
        Lagrange = 11,
        CatmullRom = 12,
        Hamming = 13,
        Hyperbolic = 14,
        Default = Medium
    }

    /// <summary>Interpolation used by geometric transforms.</summary>
    public enum InterpolationMode
    {
        NearestNeighbor = 0,
        Linear = 1,
        Medium = 2,
        High = 3,
        MediumSpeed = 4,
        HighSpeed = 5
    }

    public enum FlipType
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = 3,
        Diagonal = 4
    }

    /// <summary>How a resize fits the image into the given size.</summary>
    public enum ResizeMode
    {
        Resize = 0,
        Fit = 1,
        Fill = 2,
        Crop = 3,
        Shrink = 4,
        Stretch = 5,
        Cover = 6,
        FitSize = 7,
        SkewToFill = 8,
        Space = 9
    }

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
        Darkest = 21
    }

    /// <summary>How a look-up table runs between its points: Default runs straight from point to point.</summary>
    public enum LutInterpolationMode
    {
        Default = 0
    }

    public enum FloodFillMode
    {
        Surface = 0,
        Border = 1
    }

    public enum FadeType
    {
        Linear = 0,
        Exponential = 1
    }

    public enum DitheringType
    {
        None = 0,
        Ordered = 1,
        FloydSteinberg = 2,
        Atkinson = 3,
        Advanced = 4,
        Default = FloydSteinberg
    }

    public enum DistributionKind
    {
        Uniform = 0,
        Gaussian = 1
    }

    public enum ColorManagementEngine
    {
        None = 0,
        LittleCms = 1,
        Adobe = 2,
        Gmcm = 3
    }

    public enum ColorTransformationIntent
    {
        Perceptual = 0,
        Relative = 1,
        Saturation = 2,
        Absolute = 3
    }

    public enum ColorQuantizationAlgorithm
    {
        Octree = 0,
        Palette = 1,
        MedianCut = 2
    }
}
