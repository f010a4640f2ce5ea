/*
 * Read-only contract for application settings: storage folder paths, security keys, CORS lists,
 * external state URLs, font options, asset storage switches, concurrency limits and message bus
 * settings. No setter is declared, so consumers only read values and an implementation decides
 * where they come from. Nullable members such as the log lifetimes, the concurrency limits and
 * DebugScriptModeEnabled let an implementation report no value at all, so every caller has to
 * handle null.
 */
namespace Dalrivex.DesignEditor.Code.Configuration
{
    public interface ISpConfiguration
    {
        string ApiSecurityKey { get; }

        bool SecureModeEnabled { get; }

        bool UnsafeHttpWebApiEnabled { get; }

        string PublicGalleryFolderPath { get; }

        /// <summary>
        /// Declared separately from UserDataFolder; the contract does not tie the two values
        /// together.
        /// </summary>
        string UserDataFolderPath { get; }

        string DesignImagesPath { get; }

        string DesignFolderPath { get; }

        string MockupFolderPath { get; }

        Configuration.Authorization.AuthConfig AuthConfig { get; }

        /// <summary>
        /// Nullable doubles whose unit the contract does not fix; null leaves archiving, removal or
        /// the cleanup interval unset.
        /// </summary>
        double? LogLifetimeToArchiving { get; }

        double? LogLifetimeToRemoving { get; }

        double? LogCleanUpInterval { get; }

        bool? DebugScriptModeEnabled { get; }

        string ExternalStatePushUrl { get; }

        string ExternalStatePullUrl { get; }

        string ExternalStateDeleteUrl { get; }

        string ExternalStateSecurityKey { get; }

        bool IgnoreSslVerification { get; }

        string WatermarkFolderPath { get; }

        string CorsAllowOriginDomains { get; }

        string CorsAllowRequestHeaders { get; }

        bool DemoModeEnabled { get; }

        bool AnonymousModeEnabled { get; }

        string DefaultUserId { get; }

        string MasterUserId { get; }

        bool FontSubstitutionEnabled { get; }

        string SubstitutionFontPostScriptName { get; }

        string DefaultFontPostScriptName { get; }

        bool LoadFontListAsPostScriptNames { get; }

        bool DefaultPlaceholderCoverModeEnabled { get; }

        bool RasterizeVectorInSmartFrame { get; }

        string AllCategoryName { get; }

        string RootCategoryName { get; }

        string SourceImagesFolderPath { get; }

        string OnCompleteCallbackUrl { get; }

        bool DebugOnCompleteCallbackUrl { get; }

        bool ProofImageDownloadEnabled { get; }

        string UserDataFolder { get; }

        /// <summary>
        /// Paired with the separate StateFileStorageEnabled flag; the contract does not say whether
        /// this storage is null when the flag is false.
        /// </summary>
        DesignAtoms.Storage.ISerializableStorage StateFileStorage { get; }

        bool StateFileStorageEnabled { get; }

        string IssueNotificationEmail { get; }

        string ClientConfigPath { get; }

        string AssetSourcesConfigPath { get; }

        string TemplateConfigShortcutsPath { get; }

        string TranslationsBundleFile { get; }

        string AppUrl { get; }

        string WidgetsTemplatesBundleFile { get; }
        bool HiResControllerStoreDataInState { get; }

        string NotifyOnEnterpriseLicenseExpiration { get; }

        /// <summary>
        /// Nullable, so a caller must pick its own value when this is null, for example before
        /// passing it as the int maxConcurrentTasks of ITaskFactoryProvider.GetTaskFactory.
        /// </summary>
        int? MaxConcurrentStateIOTasks { get; }

        int? MaxConcurrentRenderingTasks { get; }

        bool AssetStoragePublicGallery { get; }

        bool AssetStorageFonts { get; }

        bool AssetStorageStates { get; }

        bool AssetStorageTemplates { get; }

        bool AssetStorageImages { get; }

        int? AssetStorageTenantId { get; }

        string AssetStorageFontsPath { get; }

        Configuration.MessageBus.MessageBusConfiguration MessageBusConfiguration { get; }

        bool SaveStatesSynchronously { get; }

        double? LongRequestTime { get; }
        double? RequestCounterTimeout { get; }

        bool OnlyFirstLevelSubfoldersInitialization { get; }

        /// <summary>
        /// The contract does not tie IsCdnEnabled() and GetCdnEndpoint() to the EnableCdn and
        /// CdnEndpoint properties, so an implementation may return different values from the
        /// methods than from the properties.
        /// </summary>
        bool EnableCdn { get; }
        string CdnEndpoint { get; }
        bool IsCdnEnabled();
        string GetCdnEndpoint();

        bool EnableServerTiming { get; }
    }
}
