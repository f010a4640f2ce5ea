namespace Dalrivex.DesignAtoms.Model.Effects
{
    /// <summary>
    /// Colour filters applied to an image: brightness, contrast, hue and saturation shifts, and
    /// grayscale or sepia toning.
    /// </summary>
    public class FiltersEffect : BaseImageEffect
    {
        public FiltersEffect(SepiaAlgorithm sepiaAlgorithm)
        {
            SepiaAlgorithm = sepiaAlgorithm;
        }

        public int Brightness { get; set; }

        public int Contrast { get; set; }

        public int Hue { get; set; }

        public int Saturation { get; set; }

        public bool Grayscale { get; set; }

        public bool Sepia { get; set; }

        public SepiaAlgorithm SepiaAlgorithm { get; set; }
    }
}
