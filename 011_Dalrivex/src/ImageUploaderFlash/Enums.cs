/*
 * Public enumerations for uploader options and client event names. Several members carry
 * attributes that pair them with a string name or code. Some members are aliases that share one
 * underlying value, so they cannot be told apart at runtime.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;

    /// <summary>
    /// Each member carries a ClientMethod attribute holding its camel-case client-side name, for
    /// example "initComplete" for InitComplete.
    /// </summary>
    public enum ClientEventNames
    {
        [ClientMethod("initComplete")]
        InitComplete,
        [ClientMethod("beforeUpload")]
        BeforeUpload,
        [ClientMethod("afterUpload")]
        AfterUpload,
        [ClientMethod("beforePackageUpload")]
        BeforePackageUpload,
        [ClientMethod("afterPackageUpload")]
        AfterPackageUpload,
        [ClientMethod("imageEditorClose")]
        ImageEditorClose,
        [ClientMethod("preRender")]
        PreRender,
        [ClientMethod("progress")]
        Progress,
        [ClientMethod("error")]
        Error,
        [ClientMethod("restrictionFailed")]
        RestrictionFailed,
        [ClientMethod("trace")]
        Trace,
        [ClientMethod("selectionChange")]
        SelectionChange,
        [ClientMethod("uploadFileCountChange")]
        UploadFileCountChange
    }

    public enum DebugScriptMode
    {
        Default,
        Popup,
        Console,
        Alert,
        None
    }

    /// <summary>
    /// Only three distinct values exist. Skip and None are 0, Show, Upload and Mixed are 1, and
    /// Folder is 2. Code that switches on these values or formats them sees a single member for
    /// each alias group.
    /// </summary>
    public enum FolderProcessingMode
    {
        Skip,
        Show,
        Upload = Show,
        None = Skip,
        Mixed = Show,
        Folder = 2
    }

    /// <summary>
    /// Default and None are both 0 and have no LanguageCode attribute. Every other member maps to a
    /// short code such as "en" or "zh_cn".
    /// </summary>
    public enum Language
    {
        Default,
        None = Default,
        [LanguageCode("cs")]
        Czech,
        [LanguageCode("nl")]
        Dutch,
        [LanguageCode("en")]
        English,
        [LanguageCode("fr")]
        French,
        [LanguageCode("de")]
        German,
        [LanguageCode("he")]
        Hebrew,
        [LanguageCode("it")]
        Italian,
        [LanguageCode("ja")]
        Japanese,
        [LanguageCode("ko")]
        Korean,
        [LanguageCode("no")]
        Norwegian,
        [LanguageCode("ru")]
        Russian,
        [LanguageCode("zh_cn")]
        SimplifiedChinese,
        [LanguageCode("es")]
        Spanish,
        [LanguageCode("sv")]
        Swedish,
        [LanguageCode("zh_tw")]
        TraditionalChinese,
        [LanguageCode("tr")]
        Turkish
    }

    public enum PaneViewMode
    {
        Tiles,
        Thumbnails,
        Icons
    }

    public enum ProgressBytesMode
    {
        ByPackageSize,
        BySourceSize
    }

    /// <summary>
    /// Numbering starts at 1, so default(ThumbnailFitMode), which is 0, matches no named member.
    /// </summary>
    public enum ThumbnailFitMode
    {
        Fit = 1,
        Width = 2,
        Height = 3,
        ActualSize = 4,
        Crop = 5
    }
}
