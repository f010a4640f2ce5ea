/*
 * Supplies the editor's settings, each read from appSettings by key, with a fallback when the key
 * is missing or does not parse. Most properties read appSettings again on every access. The folder
 * fields and config file paths are fixed when the instance is built, and the state storage and
 * message bus settings are created once and cached. Folder settings become absolute paths through
 * the IApplicationEnvironment given to the constructor. Each construction also watches the
 * Configuration folder, so a changed *.config file unloads the application domain and the next
 * start reads the settings afresh.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignEditor.Code.Configuration.Authorization;
using Dalrivex.DesignEditor.Code.Configuration.MessageBus;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.Storage;
using Dalrivex.DesignAtoms.Storage;
using DefaultApplicationEnvironment = Dalrivex.DesignAtoms.Configuration.DefaultApplicationEnvironment;

namespace Dalrivex.DesignEditor.Code.Configuration
{
    public class SpConfiguration : ISpConfiguration
    {
        /// <summary>
        /// Resolves app-relative folder settings to absolute paths; the shorter constructors pass
        /// DefaultApplicationEnvironment.
        /// </summary>
        private readonly IApplicationEnvironment _applicationPathsResolver;
        /// <summary>
        /// Both caches below are filled on first access and reused for the life of this instance.
        /// </summary>
        private ISerializableStorage _stateFileStorage;
        private MessageBusConfiguration _messageBusConfiguration;

        public SpConfiguration()
            : this(null, new DefaultApplicationEnvironment())
        {
        }

        public SpConfiguration(string appRelativeResourcesUrl)
            : this(appRelativeResourcesUrl, new DefaultApplicationEnvironment())
        {
        }

        /// <summary>
        /// These initializers run once per instance, so the paths are fixed at construction;
        /// because they are virtual, a subclass can return other locations.
        /// </summary>
        public virtual string ClientConfigPath { get; } = HostingEnvironment.MapPath("~/Configuration/clientConfig.json");
        public virtual string TemplateConfigShortcutsPath { get; } = HostingEnvironment.MapPath("~/Configuration/templateConfigShortcuts.json");
        public virtual string AssetSourcesConfigPath { get; } = HostingEnvironment.MapPath("~/Configuration/assetSourcesConfig.json");

        /// <summary>
        /// CorsAllowOriginDomains checks these keys in order: the current key first, then the
        /// compatibility key.
        /// </summary>
        private string _compatibilityCorsAllowOriginDomainsKey = "HttpHeaderAllowOriginDomains";
        private string _corsAllowOriginDomainsKey = "CorsAllowOriginDomains";

        /// <summary>
        /// These fields are read from appSettings once at construction, unlike the properties
        /// below. Their ~ defaults are resolved by GetAbsolutePath when the matching *Path property
        /// is read.
        /// </summary>
        private readonly string _designFolderPath = ConfigurationManager.AppSettings["DesignFolder"] ?? "~/ProductTemplates/designs";
        private readonly string _mockupFolderPath = ConfigurationManager.AppSettings["MockupFolder"] ?? "~/ProductTemplates/mockups";
        private readonly string _watermarkFolderPath = ConfigurationManager.AppSettings["WatermarkFolder"] ?? "~/ProductTemplates/watermarks";
        private readonly string _designImagesFolderPath = ConfigurationManager.AppSettings["DesignImagesFolder"] ?? "~/ProductTemplates/designImages";

        public SpConfiguration(string appRelativeResourcesUrl, IApplicationEnvironment applicationPathsResolver)
        {
            _applicationPathsResolver = applicationPathsResolver;
            AppRelativeResourcesVirtualPath = appRelativeResourcesUrl;
            // Every instance adds its own watcher, so each construction registers another handler
            // on the same folder.
            AddFileSystemWatcher();
        }

        private static void AddFileSystemWatcher()
        {
            // Does nothing when the Configuration folder cannot be mapped or is absent, so in that
            // case edits do not trigger a reload.
            var path = HostingEnvironment.MapPath("~/Configuration");
            if (path == null || !Directory.Exists(path)) return;
            var fsWatcher = new FileSystemWatcher(path, "*.config")
            {
                NotifyFilter = NotifyFilters.LastWrite
            };
            // Any write to a *.config file in that folder unloads the application domain. ASP.NET
            // then starts it afresh, so edited settings take effect without a manual restart.
            fsWatcher.Changed += (sender, args) => HttpRuntime.UnloadAppDomain();
            fsWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// bool.TryParse accepts only true or false, ignoring case and surrounding spaces. Anything
        /// else, null included, gives the default; for example, "1" or "yes" yields false unless
        /// another default is passed.
        /// </summary>
        private bool TryParseBool(string str, bool @default = false)
        {
            if (!bool.TryParse(str, out bool result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// Parses with the invariant culture, so "2.5" means 2.5 whatever the server's culture is.
        /// A missing or unparsable value gives null instead of a number.
        /// </summary>
        private double? TryParseDouble(string str)
        {
            if (!double.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out double result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Uses the current culture. Null, empty or out-of-range text such as "99999999999" gives
        /// null.
        /// </summary>
        private int? TryParseInt(string str)
        {
            if (!int.TryParse(str, out int result))
            {
                return null;
            }

            return result;
        }

        public string AppRelativeResourcesVirtualPath { get; }

        public virtual string TranslationsBundleFile
        {
            get { return HostingEnvironment.MapPath("~/Configuration/translations.json"); }
        }

        public string WidgetsTemplatesBundleFile
        {
            // The %VERSION% token stays in the returned path as literal text; this getter does not
            // replace it.
            get { return Path.Combine(HostingEnvironment.MapPath(AppRelativeResourcesVirtualPath), "Generated/%VERSION%/WidgetsTemplates.html"); }
        }

        /// <summary>
        /// Reading this property has a side effect: it creates the resolved user data folder when
        /// it does not exist yet, so callers get back a folder that exists.
        /// </summary>
        public string UserDataFolderPath
        {
            get
            {
                var result = _applicationPathsResolver.GetAbsolutePath(UserDataFolder);
                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }
                return result;
            }
        }

        /// <summary>
        /// The storage is built once, with a path resolver that wraps this configuration; later
        /// reads return the same instance.
        /// </summary>
        public ISerializableStorage StateFileStorage =>
            _stateFileStorage ?? (_stateFileStorage = new StateStorage(new UserDataPathResolver(this), new DefaultApplicationEnvironment()));

        public virtual bool LoadFontListAsPostScriptNames
        {
            get => TryParseBool(ConfigurationManager.AppSettings["LoadFontListAsPostScriptNames"]);
        }

        public virtual bool DemoModeEnabled =>
            TryParseBool(ConfigurationManager.AppSettings["DemoModeEnabled"]);

        public virtual bool AnonymousModeEnabled =>
            TryParseBool(ConfigurationManager.AppSettings["AnonymousModeEnabled"]);

        public virtual bool SecureModeEnabled =>
            TryParseBool(ConfigurationManager.AppSettings["SecureModeEnabled"]);

        public virtual string MasterUserId =>
            ConfigurationManager.AppSettings["MasterUserId"] ?? "masteruser";

        public virtual string DefaultUserId =>
            ConfigurationManager.AppSettings["DefaultUserId"] ?? "default";

        public virtual string AllCategoryName =>
            ConfigurationManager.AppSettings["AllCategoryName"] ?? "all";

        public virtual string RootCategoryName =>
            ConfigurationManager.AppSettings["RootCategoryName"] ?? "root";

        public virtual string UserDataFolder =>
            ConfigurationManager.AppSettings["UserDataFolder"] ?? "UserDataFolder";

        public virtual string PublicGalleryFolder =>
            ConfigurationManager.AppSettings["PublicGalleryFolder"] ?? "PublicGalleryFolder";

        public virtual string SourceImagesFolder =>
            ConfigurationManager.AppSettings["SourceImagesFolder"] ?? "SourceImages";

        public virtual bool DefaultPlaceholderCoverModeEnabled =>
            TryParseBool(ConfigurationManager.AppSettings["DefaultPlaceholderCoverModeEnabled"]);

        public virtual string OnCompleteCallbackUrl =>
            ConfigurationManager.AppSettings["OnCompleteCallbackUrl"];

        public virtual bool DebugOnCompleteCallbackUrl =>
            TryParseBool(ConfigurationManager.AppSettings["DebugOnCompleteCallbackUrl"]);

        /// <summary>
        /// Empty and missing values are treated alike. The current key wins, then the compatibility
        /// key, and with neither set the result is "*". For example, an empty
        /// CorsAllowOriginDomains and a domain list in HttpHeaderAllowOriginDomains returns that
        /// list.
        /// </summary>
        public virtual string CorsAllowOriginDomains
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[_corsAllowOriginDomainsKey]))
                {
                    return ConfigurationManager.AppSettings[_corsAllowOriginDomainsKey];
                }
                else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[_compatibilityCorsAllowOriginDomainsKey]))
                {
                    return ConfigurationManager.AppSettings[_compatibilityCorsAllowOriginDomainsKey];
                }
                else
                {
                    return "*";
                }
            }
        }

        public virtual string CorsAllowRequestHeaders => ConfigurationManager.AppSettings["CorsAllowRequestHeaders"];

        public virtual string DefaultPage => ConfigurationManager.AppSettings["DefaultPage"] ?? "~/Index.aspx";

        public virtual string AppUrl => ConfigurationManager.AppSettings["AppUrl"];

        public virtual string ApiSecurityKey => ConfigurationManager.AppSettings["ApiSecurityKey"];

        public virtual bool StateFileStorageEnabled => TryParseBool(ConfigurationManager.AppSettings["StateFileStorageEnabled"]);

        public virtual bool FontSubstitutionEnabled => TryParseBool(ConfigurationManager.AppSettings["FontSubstitutionEnabled"]);

        public virtual string IssueNotificationEmail =>
            ConfigurationManager.AppSettings["IssueNotificationEmail"];

        /// <summary>
        /// Falls back to DefaultFontPostScriptName, which is itself null when that key is absent
        /// too.
        /// </summary>
        public virtual string SubstitutionFontPostScriptName =>
            ConfigurationManager.AppSettings["SubstitutionFontPostScriptName"] ?? DefaultFontPostScriptName;

        public virtual string DefaultFontPostScriptName => ConfigurationManager.AppSettings["DefaultFontPostScriptName"];

        public virtual bool ProofImageDownloadEnabled =>
            TryParseBool(ConfigurationManager.AppSettings["ProofImageDownloadEnabled"]);

        /// <summary>
        /// Each of these is null when its key is missing or does not parse as a number.
        /// </summary>
        public virtual double? LogLifetimeToArchiving => TryParseDouble(ConfigurationManager.AppSettings["LogLifetimeToArchiving"]);
        public virtual double? LogLifetimeToRemoving => TryParseDouble(ConfigurationManager.AppSettings["LogLifetimeToRemoving"]);
        public virtual double? LogCleanUpInterval => TryParseDouble(ConfigurationManager.AppSettings["LogCleanUpInterval"]);

        public virtual bool UnsafeHttpWebApiEnabled => TryParseBool(ConfigurationManager.AppSettings["UnsafeHttpWebApiEnabled"]);

        public virtual bool RasterizeVectorInSmartFrame => TryParseBool(ConfigurationManager.AppSettings["RasterizeVectorInSmartFrame"]);

        public virtual bool IgnoreSslVerification => TryParseBool(ConfigurationManager.AppSettings["IgnoreSslVerification"]);

        public virtual string ExternalStatePushUrl => ConfigurationManager.AppSettings["ExternalStatePushUrl"];

        public virtual string ExternalStatePullUrl => ConfigurationManager.AppSettings["ExternalStatePullUrl"];

        public virtual string ExternalStateDeleteUrl => ConfigurationManager.AppSettings["ExternalStateDeleteUrl"];

        public virtual string ExternalStateSecurityKey => ConfigurationManager.AppSettings["ExternalStateSecurityKey"];

        /// <summary>
        /// This is the only boolean here whose fallback is true, so a missing or unparsable value
        /// enables it.
        /// </summary>
        public virtual bool HiResControllerStoreDataInState => TryParseBool(ConfigurationManager.AppSettings["HiResControllerStoreDataInState"], true);

        public virtual string NotifyOnEnterpriseLicenseExpiration =>
            ConfigurationManager.AppSettings["NotifyOnEnterpriseLicenseExpiration"];

        /// <summary>
        /// These paths are resolved on every read through the path resolver. Unlike
        /// UserDataFolderPath, these getters make no CreateDirectory call.
        /// </summary>
        public string DesignFolderPath => _applicationPathsResolver.GetAbsolutePath(_designFolderPath);
        public string MockupFolderPath => _applicationPathsResolver.GetAbsolutePath(_mockupFolderPath);

        public string PublicGalleryFolderPath => _applicationPathsResolver.GetAbsolutePath(PublicGalleryFolder);

        public bool OnlyFirstLevelSubfoldersInitialization => TryParseBool(ConfigurationManager.AppSettings["OnlyFirstLevelSubfoldersInitialization"]);

        public string SourceImagesFolderPath => _applicationPathsResolver.GetAbsolutePath(SourceImagesFolder);

        public string WatermarkFolderPath => _applicationPathsResolver.GetAbsolutePath(_watermarkFolderPath);
        public virtual string DesignImagesPath => _applicationPathsResolver.GetAbsolutePath(_designImagesFolderPath);

        /// <summary>
        /// Unlike the other flags, this one has three values. It is null when the key is missing or
        /// is neither true nor false, so callers can tell an unset value from an explicit false.
        /// </summary>
        public bool? DebugScriptModeEnabled
        {
            get
            {
                if (!bool.TryParse(ConfigurationManager.AppSettings["DebugScriptModeEnabled"], out bool result))
                {
                    return null;
                }

                return result;
            }
        }

        /// <summary>
        /// Cast from the AuthSettings section; if that section's handler produces another type, the
        /// cast throws InvalidCastException.
        /// </summary>
        public virtual AuthConfig AuthConfig =>
            (AuthConfig)ConfigurationManager.GetSection("AuthSettings");

        public int? MaxConcurrentStateIOTasks => TryParseInt(ConfigurationManager.AppSettings["MaxConcurrentStateIOTasks"]);
        public int? MaxConcurrentRenderingTasks => TryParseInt(ConfigurationManager.AppSettings["MaxConcurrentRenderingTasks"]);

        public bool AssetStoragePublicGallery => TryParseBool(ConfigurationManager.AppSettings["AssetStoragePublicGallery"]);
        public bool AssetStorageFonts => TryParseBool(ConfigurationManager.AppSettings["AssetStorageFonts"]);
        public bool AssetStorageStates => TryParseBool(ConfigurationManager.AppSettings["AssetStorageStates"]);
        public bool AssetStorageTemplates => TryParseBool(ConfigurationManager.AppSettings["AssetStorageTemplates"]);
        public bool AssetStorageImages => TryParseBool(ConfigurationManager.AppSettings["AssetStorageImages"]);
        public string AssetStorageFontsPath => ConfigurationManager.AppSettings["AssetStorageFontsPath"];
        /// <summary>
        /// The tenant key wins when present. The unit key is used only when the tenant key is
        /// missing entirely, because ?? does not skip an empty string, and an empty string then
        /// parses to null.
        /// </summary>
        public int? AssetStorageTenantId => TryParseInt(ConfigurationManager.AppSettings["AssetStorageTenantId"] ?? ConfigurationManager.AppSettings["AssetStorageUnitId"]);

        /// <summary>
        /// Built from appSettings on first read and cached. Unlike most settings here, it reflects
        /// appSettings as they were at that moment.
        /// </summary>
        public MessageBusConfiguration MessageBusConfiguration =>
            _messageBusConfiguration ?? (_messageBusConfiguration =
                MessageBusConfiguration.FromAppSettings(ConfigurationManager.AppSettings));

        public bool SaveStatesSynchronously => TryParseBool(ConfigurationManager.AppSettings["SaveStatesSynchronously"]);

        public double? LongRequestTime => TryParseDouble(ConfigurationManager.AppSettings["LongRequestTime"]);

        public double? RequestCounterTimeout => TryParseDouble(ConfigurationManager.AppSettings["RequestCounterTimeout"]);

        public bool EnableCdn => TryParseBool(ConfigurationManager.AppSettings["EnableCdn"]);

        public string CdnEndpoint => ConfigurationManager.AppSettings["CdnEndpoint"]; // eg endpoint.azureedge.net/applicationName

        public bool EnableServerTiming => TryParseBool(ConfigurationManager.AppSettings["EnableServerTiming"]);

        /// <summary>
        /// Returns true only when EnableCdn is set, except that a debug build with no CdnEndpoint
        /// opts out. For example, EnableCdn true, build 120 and no endpoint gives false, while
        /// build 5 with no endpoint gives true and uses the default endpoint.
        /// </summary>
        public bool IsCdnEnabled()
        {
            if (!EnableCdn)
                return false;

            if (IsDebug() && string.IsNullOrEmpty(CdnEndpoint))
                return false;

            return true;
        }

        /// <summary>
        /// Uses the configured endpoint or the default, then ensures a trailing slash. "host/app"
        /// becomes "host/app/", while the default already ends with "/" and is left as is.
        /// </summary>
        public string GetCdnEndpoint()
        {
            var endpoint = !string.IsNullOrEmpty(CdnEndpoint) ? CdnEndpoint : GetDefaultCdnEndpoint();
            if (!endpoint.EndsWith("/"))
                endpoint += "/";

            return endpoint;
        }

        private string GetDefaultCdnEndpoint()
        {
            // Embeds the assembly version as a path segment, so each version points at its own
            // resource folder.
            return $"https://resources-cdn.example/de-resources/{AssemblyUtils.GetVersion()}/";
        }

        /// <summary>
        /// Treats a build component of 100 or more as a debug build; for example, build 150 counts
        /// and build 42 does not.
        /// </summary>
        private bool IsDebug()
        {
            var buildNumber = AssemblyUtils.GetVersionObject().Build;
            if (buildNumber >= 100)
                return true;

            return false;
        }
    }
}
