namespace Dalrivex.DesignAtoms.Services
{
    using Dalrivex.DesignAtoms.ColorManagement;
    using Dalrivex.DesignAtoms.Model.Color;
    using Dalrivex.GraphicsMill;

    using Color = Dalrivex.DesignAtoms.Model.Color.Color;

    /// <summary>
    /// Color preview service.
    /// </summary>
    public interface IColorPreviewService
    {
        /// <summary>
        /// Returns color preview using color profiles.
        /// </summary>
        /// <param name="color">Color to preview.</param>
        /// <param name="colorSettings">Color settings (e.g. for preview conversion).</param>
        /// <param name="profilesProvider">Provider for color profiles.</param>
        /// <returns>Color preview.</returns>
        Model.Color.RgbColor GetPreview(Color color, IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider);

        /// <summary>
        /// Returns color preview.
        /// </summary>
        /// <param name="color">Color to preview.</param>
        /// <param name="colorSettings">Color settings (e.g. for preview conversion).</param>
        /// <returns>Color preview.</returns>
        GraphicsMill.RgbColor GetPreview(GraphicsMill.Color color, IRenderingColorSettings colorSettings);
    }
}
