/*
 * Adds PSD-only settings to the frame config, such as smart frame rasterizing, multi-value items,
 * container names, texture, spot colour and text column count.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    public interface IPsdFrameConfig : IFrameConfig
    {
        bool? RasterizeVectorContentInSmartFrame { get; set; }
        string BackgroundImage { get; set; }
        bool? MultiValueItem { get; set; }
        bool? MultiValueItemKeepTransformation { get; set; }
        /// <summary>
        /// MviFirstItemIndex is a plain int, so unlike the nullable flags it always has a value.
        /// </summary>
        int MviFirstItemIndex { get; set; }
        bool? AutoScaledText { get; set; }
        bool? PathBoundedText { get; set; }
        string ContainerName { get; set; }
        string TextureFilePath { get; set; }
        string PreviewSpotColor { get; set; }
        string ContainerOutputColor { get; set; }
        string TranslationKey { get; set; }
        int? TextColumnCount { get; set; }
    }
}
