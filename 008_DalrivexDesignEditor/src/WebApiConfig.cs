/*
 * Sets up the editor's Web API pipeline. Register maps attribute routes and a long table of
 * conventional routes, then adds an Elmah exception logger, plain-text and multipart formatters,
 * JSON settings built from container services, optional CORS, Newtonsoft's global default settings
 * and, last, the Autofac dependency resolver. GetRegisterAction wraps Register so it can run where
 * only an HttpConfiguration is supplied. The container must already resolve every service Register
 * asks for, because it resolves them when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Routing;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Dalrivex.DesignEditor.Code.Serialization;
using Autofac;
using Autofac.Integration.WebApi;
using Elmah.Contrib.WebApi;
using MultipartDataMediaFormatter;
using MultipartDataMediaFormatter.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WebApiConfigHelper = Dalrivex.DesignAtoms.Configuration.WebApiConfig;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor
{
    public static class WebApiConfig
    {
        /// <summary>
        /// The closure keeps the container so the returned delegate fits any API that takes an
        /// Action&lt;HttpConfiguration&gt;; each call of the delegate runs the whole registration
        /// on the configuration it receives.
        /// </summary>
        public static Action<HttpConfiguration> GetRegisterAction(IContainer container)
        {
            return httpConfiguration => Register(httpConfiguration, container);
        }

        public static void Register(HttpConfiguration config, IContainer container)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            // Conventional routes are added in ConfigureControllersRouting, where the order of the
            // MapHttpRoute calls decides which template takes a given URL.
            ConfigureControllersRouting(config);

            var exceptionHandlerLogger = new ElmahExceptionLogger();
            // Services.Add appends, so this logger joins any IExceptionLogger already registered
            // rather than replacing it.
            config.Services.Add(typeof(System.Web.Http.ExceptionHandling.IExceptionLogger), exceptionHandlerLogger);

            config.Formatters.Add(new PlainTextFormatter());
            config.Formatters.Add(new FormMultipartEncodedMediaTypeFormatter(new MultipartFormatterSettings()));

            // Assigning a new settings object discards Web API's default JSON settings, so request
            // and response bodies use only the loop handling, contract resolver and converters
            // built in GetJsonSerializerSettings.
            config.Formatters.JsonFormatter.SerializerSettings = GetJsonSerializerSettings(container);

            var spConfig = container.Resolve<ISpConfiguration>();
            ConfigureCors(config, spConfig);

            // Newtonsoft invokes this lambda whenever it needs default settings, such as a
            // JsonConvert call without explicit settings, so IConfiguration is resolved on each
            // such call rather than once here; these defaults are separate from the formatter's
            // settings.
            JsonConvert.DefaultSettings = () => DefaultJsonSettings.Get(container.Resolve<Dalrivex.DesignAtoms.Configuration.IConfiguration>());

            InitDependecyInjection(config);
        }

        /// <summary>
        /// Project converters go first, and a core converter from WebApiConfigHelper is added only
        /// when no converter with the same full type name is already present. Newtonsoft uses the
        /// first converter whose CanConvert accepts a type, so the project converters win for the
        /// types they handle. If any of these services is not registered, Resolve throws.
        /// </summary>
        public static JsonSerializerSettings GetJsonSerializerSettings(IContainer container)
        {
            var config = container.Resolve<Dalrivex.DesignAtoms.Configuration.IConfiguration>();
            var fileCache = container.Resolve<IFileCache>();
            var colorManagement = container.Resolve<IColorManagement>();
            var imageLoader = container.Resolve<IImageLoader>();
            var fontService = container.Resolve<IFontService>();
            var scope = container.Resolve<ILifetimeScope>();
            var coreConverters = WebApiConfigHelper.GetConverters(config, fileCache, imageLoader, fontService, colorManagement, scope);
            var converters = new List<JsonConverter>() {
                new BaseTypeConverter<BaseSurfaceDefinition>("_type"),
                new BaseTypeConverter<BasePrintAreaDefinition>("_type"),
                new BaseTypeConverter<ContainerDefinition>("_type"),
                new BaseTypeConverter<BaseRequestData>("type"),
                new MarginConverter(),
                new UnitJsonConverter(),
                new AssetSourceParamsConvertor(),
                new StatePatchCommandConvertor()
            };
            // Example: if the core list contains a converter with the same full type name as the
            // project's UnitJsonConverter, the core instance is skipped; a core converter of a new
            // type is appended. A repeated type within the core list is also dropped, because each
            // entry is checked against those already added.
            foreach (var ccCoreConverter in coreConverters)
            {
                if (!converters.Exists(c => c.GetType().FullName == ccCoreConverter.GetType().FullName))
                {
                    converters.Add(ccCoreConverter);
                }
            }

            // Ignore skips a property that points back to an object already being serialized,
            // instead of throwing.
            return new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new CamelCaseExceptDictionaryKeysResolver(container),
                Converters = converters
            };
        }

        /// <summary>
        /// These headers are always allowed once CORS is enabled, unless the configured list is
        /// exactly "*". GetCorsAllowedHeaders copies the array into a new list and leaves the array
        /// itself unchanged.
        /// </summary>
        private static string[] _defaultCorsAllowedHeaders = new[] { "Accept", "Content-Type", "Origin", "Cache-Control", "X-Requested-With", "X-Mime-Type", "X-CustomersCanvasAPIKey" };

        /// <summary>
        /// When CorsAllowOriginDomains is null, no CORS policy is registered. Otherwise a single
        /// global EnableCorsAttribute covers every controller, with the configured origins, the
        /// computed header list and all HTTP methods.
        /// </summary>
        private static void ConfigureCors(HttpConfiguration config, ISpConfiguration spConfig)
        {
            if (spConfig.CorsAllowOriginDomains == null)
            {
                return;
            }

            var corsAllowedHeaders = GetCorsAllowedHeaders(spConfig.CorsAllowRequestHeaders);
            var corsAttr = new EnableCorsAttribute(spConfig.CorsAllowOriginDomains, corsAllowedHeaders, "*");

            config.EnableCors(corsAttr);
        }

        /// <summary>
        /// Only the exact value "*" passes through as a wildcard. Otherwise the extra
        /// comma-separated names are appended to the defaults, with empty entries dropped but
        /// spaces not trimmed, and duplicates removed case-insensitively so the first spelling is
        /// kept. Example: "x-mime-type,X-Trace" yields the seven defaults plus "X-Trace", since
        /// "x-mime-type" matches "X-Mime-Type"; null or "" yields just the defaults.
        /// </summary>
        private static string GetCorsAllowedHeaders(string corsAllowRequestHeaders)
        {
            if (corsAllowRequestHeaders == "*")
            {
                return "*";
            }

            var corsAllowedHeaders = new List<string>(_defaultCorsAllowedHeaders);
            if (!string.IsNullOrEmpty(corsAllowRequestHeaders))
            {
                var additionalHeaders = corsAllowRequestHeaders.Split(
                    new[] {','},
                    StringSplitOptions.RemoveEmptyEntries);
                corsAllowedHeaders.AddRange(additionalHeaders);
            }
            return string.Join(",", corsAllowedHeaders.Distinct(StringComparer.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The resolver is built from Injector.Instance, not from the container passed to Register,
        /// so controllers and their dependencies come from that instance.
        /// </summary>
        private static void InitDependecyInjection(HttpConfiguration config)
        {
            // register the Ioc container with the HttpConfiguration
            config.DependencyResolver = new AutofacWebApiDependencyResolver(Injector.Instance);
        }

        /// <summary>
        /// Web API tries these routes in the order they are added and uses the first template that
        /// matches. A specific literal template must therefore come before a broader one sharing
        /// its prefix.
        /// </summary>
        private static void ConfigureControllersRouting(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "FrontEnd Log",
                routeTemplate: "api/FrontEndLog",
                defaults: new { controller = "FrontEndLog" }
            );

            // This route and Preview2 must stay above the "Fonts API" catch-all; otherwise
            // api/Fonts/Preview/x would reach the Font action with itemPath "Preview/x".
            config.Routes.MapHttpRoute(
                name: "Fonts API (Preview)",
                routeTemplate: "api/Fonts/Preview/{fontName}",
                defaults: new { controller = "Fonts", action = "Preview" }
            );

            config.Routes.MapHttpRoute(
                name: "Fonts API (Preview2)",
                routeTemplate: "api/Fonts/Preview2/{fontName}",
                defaults: new { controller = "Fonts", action = "Preview2" }
            );

            // {*itemPath} captures the rest of the path, slashes included: api/Fonts/a/b.ttf gives
            // itemPath "a/b.ttf".
            config.Routes.MapHttpRoute(
                name: "Fonts API",
                routeTemplate: "api/Fonts/{*itemPath}",
                defaults: new { controller = "Fonts", action = "Font" }
            );

            // Only this literal URL goes to the FontPreview controller. Any other
            // api/FontPreview/{action} URL falls to the next route, which targets the Fonts
            // controller and uses PreviewLegacy when the action segment is missing.
            config.Routes.MapHttpRoute(
                name: "FontPreviewApi",
                routeTemplate: "api/FontPreview/UpdateLocalFonts",
                defaults: new { controller = "FontPreview", action = "UpdateLocalFonts" }
            );

             config.Routes.MapHttpRoute(
             name: "FontPreviewApi1",
             routeTemplate: "api/FontPreview/{action}",
             defaults: new { controller = "Fonts", action = "PreviewLegacy" }
            );

            // This route and the proofs route are added to ASP.NET's RouteTable.Routes rather than
            // config.Routes. With no action value in the template or defaults, the Rendering
            // action here is chosen by HTTP method.
            RouteTable.Routes.MapHttpRoute(
                name: "RenderingApi thumbnails",
                routeTemplate: "api/Rendering/GetThumbnail/{thumbnailCacheId}",
                defaults: new { controller = "Rendering" }
            );

            config.Routes.MapHttpRoute(
                name: "User images from state",
                routeTemplate: "api/UserImages/{action}/{id}",
                defaults: new { controller = "UserImages", id = RouteParameter.Optional }
            );

            // Every segment after api/Rendering is optional, so api/Rendering alone reaches
            // DefaultAction. An omitted segment takes all later ones with it: api/Rendering/X/u1
            // leaves state, parameters and filename unset.
            RouteTable.Routes.MapHttpRoute(
                name: "RenderingApi proofs and hires",
                routeTemplate: "api/Rendering/{action}/{userId}/{state}/{parameters}/{filename}",
                defaults: new { controller = "Rendering", action = "DefaultAction", userId = RouteParameter.Optional, state = RouteParameter.Optional, parameters = RouteParameter.Optional, filename = RouteParameter.Optional }
            );

            // This route comes before the other ImagePicker route, so it takes any URL with up to
            // three segments after api/ImagePicker, and a bare api/ImagePicker goes to
            // GetPublicFiles. The next route therefore only receives four-segment URLs that carry
            // storageId.
            config.Routes.MapHttpRoute(
                name: "ImagePickerApi GetPublicFiles",
                routeTemplate: "api/ImagePicker/{action}/{id}/{svgAction}",
                defaults: new { controller = "ImagePicker", action = "GetPublicFiles", id = RouteParameter.Optional, svgAction = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "ImagePickerApi",
                routeTemplate: "api/ImagePicker/{action}/{id}/{fileName}/{storageId}",
                defaults: new { controller = "ImagePicker", id = RouteParameter.Optional, fileName = RouteParameter.Optional, storageId =  RouteParameter.Optional}
            );

             config.Routes.MapHttpRoute(
             name: "GalleryDialogApi",
             routeTemplate: "api/GalleryDialog/{action}/{id}/{width}/{maxHeight}/{psdAction}/{svgAction}/{pdfAction}/{pageIndex}",
             defaults: new { controller = "ImagePicker", id = RouteParameter.Optional, width = RouteParameter.Optional, maxHeight = RouteParameter.Optional, psdAction = RouteParameter.Optional,
                 svgAction = RouteParameter.Optional, pdfAction = RouteParameter.Optional, pageIndex = RouteParameter.Optional}
            );

            config.Routes.MapHttpRoute(
                name: "GalleryUploadApi",
                routeTemplate: "api/GalleryUploadApi/{action}/{userId}",
                defaults: new { controller = "ImagePicker", userId = RouteParameter.Optional }
               );

            config.Routes.MapHttpRoute(
                name: "GetItemFromFileApi",
                routeTemplate: "api/GetItemFromFileApi/{action}/{id}/{psdAction}/{svgAction}/{pdfAction}/{pageIndex}",
                defaults: new { controller = "ImagePicker", id = RouteParameter.Optional, psdAction = RouteParameter.Optional, svgAction = RouteParameter.Optional,  pdfAction = RouteParameter.Optional, pageIndex = RouteParameter.Optional  }
            );

            config.Routes.MapHttpRoute(
                name: "BarcodeApi",
                routeTemplate: "api/barcode/{action}/{dpi}/{size}/{stubText}/{stubPostScriptName}",
                defaults: new { controller = "barcode", dpi = RouteParameter.Optional, size = RouteParameter.Optional, stubText = RouteParameter.Optional, stubPostScriptName = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "RemoteInitApi",
                routeTemplate: "api/RemoteInit/",
                defaults: new { controller = "RemoteInit" }
            );

            config.Routes.MapHttpRoute(
                name: "CKEditorApi",
                routeTemplate: "api/CKEditor/{action}/",
                defaults: new { controller = "CKEditor" }
            );

            config.Routes.MapHttpRoute(
                name: "ImageEditorApi",
                routeTemplate: "api/ImageEditor/{action}/{id}/{width}/{height}",
                defaults: new { controller = "ImageEditor", id = RouteParameter.Optional, width = RouteParameter.Optional, height = RouteParameter.Optional  }
            );

            config.Routes.MapHttpRoute(
                name: "EditorInitApi",
                routeTemplate: "api/EditorInit/{action}",
                defaults: new { controller = "EditorInit" }
            );

            config.Routes.MapHttpRoute(
                name: "UserApi",
                routeTemplate: "api/User/{action}/{userId}",
                defaults: new { controller = "User" }
            );

            // {*id} is optional and keeps slashes, so api/ProductTemplates/X/folder/card gives id
            // "folder/card".
            config.Routes.MapHttpRoute(
                name: "ProductTemplatesApi",
                routeTemplate: "api/ProductTemplates/{action}/{*id}",
                defaults: new { controller = "ProductTemplates", id = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
                name: "ProductTemplatesPreviewApi",
                routeTemplate: "api/Preview/GeneratePreview",
                defaults: new { controller = "Preview", action = "GeneratePreview" }
            );

            config.Routes.MapHttpRoute(
                name: "ProductTemplatesHiResApi",
                routeTemplate: "api/HiRes/GenerateHiRes",
                defaults: new { controller = "HiRes", action = "GenerateHiRes" }
            );

            config.Routes.MapHttpRoute(
                name: "work with SourceImagesApi",
                routeTemplate: "api/SourceImages/{action}",
                defaults: new { controller = "SourceImages" }
            );

            // This route allows exactly two segments after api/Gallery. A private-gallery URL with
            // a third segment, such as api/Gallery/Private/u1/X, falls through to the
            // PrivateGallery routes below.
            config.Routes.MapHttpRoute(
                name: "Private Gallery API",
                routeTemplate: "api/Gallery/{action}/{userId}",
                defaults: new { controller = "Gallery" }
            );

            config.Routes.MapHttpRoute(
                name: "Auth API Users",
                routeTemplate: "api/Auth/Users/{userId}/{action}",
                defaults: new { controller = "Auth" }
            );

            config.Routes.MapHttpRoute(
                name: "Auth API Tokens",
                routeTemplate: "api/Auth/Tokens/{*tokenId}",
                defaults: new { controller = "Auth", action = "Token" }
            );
            
            //Private Gallery API (new)
            
            config.Routes.MapHttpRoute(
            name: "Private Gallery API (new) original file",
            routeTemplate: "api/Gallery/Private/{userId}/{action}/download/{*itemPath}",
            defaults: new { controller = "PrivateGallery", item_id = 0, folder_id = 0, new_folder_id = 0, width = 0, height = 0, max_height = 0, page_index = 0 }
            );

            // The download route just above must stay ahead of the {*itemPath} route; otherwise
            // .../X/download/a would reach that route with itemPath "download/a". Its zero
            // defaults supply item_id, folder_id and the other action parameters that its template
            // never carries.
            config.Routes.MapHttpRoute(
            name: "Private Gallery API (new)",
            routeTemplate: "api/Gallery/Private/{userId}/{action}",
            defaults: new { controller = "PrivateGallery" }
            );

            // This route sits before the generic file route, so a preview URL binds its segments
            // by name instead of into itemPath: .../GetGalleryPreview/7/200/300 gives id 7, width
            // 200 and maxHeight 300.
            config.Routes.MapHttpRoute(
            name : "Private Gallery API (new) GetGalleryPreview",
            routeTemplate : "api/Gallery/Private/{userId}/GetGalleryPreview/{id}/{width}/{maxHeight}/{psdAction}/{svgAction}/{pdfAction}/{pageIndex}",
            defaults : new { controller = "PrivateGallery", action = "GetGalleryPreview", id = RouteParameter.Optional, width = RouteParameter.Optional, maxHeight = RouteParameter.Optional, psdAction = RouteParameter.Optional, svgAction = RouteParameter.Optional, pdfAction = RouteParameter.Optional, pageIndex = RouteParameter.Optional }
            );

            config.Routes.MapHttpRoute(
            name: "Private Gallery API (new) file",
            routeTemplate: "api/Gallery/Private/{userId}/{action}/{*itemPath}",
            defaults: new { controller = "PrivateGallery" }
            );

            config.Routes.MapHttpRoute(
                name: "ColorConvertorApi",
                routeTemplate: "api/ColorConvertor/{action}/{color}",
                defaults: new { controller = "ColorConvertor" }
            );

            // The action and the state id default to optional, so the HTTP method selects the States
            // action and api/users/{userId}/states reaches the list (GET) and a new state (POST).
            config.Routes.MapHttpRoute(
                name: "StatesApi",
                routeTemplate: "api/users/{userId}/states/{stateId}/",
                defaults: new { controller = "States", action = RouteParameter.Optional, stateId = RouteParameter.Optional }
            );

            // {*filePath} keeps slashes: .../Public/X/download/a/b.png gives filePath "a/b.png".
            config.Routes.MapHttpRoute(
                name: "Public Gallery API Download",
                routeTemplate: "api/Gallery/Public/{action}/download/{*filePath}",
                defaults: new { controller = "PublicGallery" }
            );

            config.Routes.MapHttpRoute(
                name: "Build Info API",
                routeTemplate: "api/Info",
                defaults: new { controller = "BuildInfo" }
            );

            config.Routes.MapHttpRoute(
                name: "Instagram Auth API",
                routeTemplate: "api/Instagram/auth",
                defaults: new { controller = "InstagramAuth" }
            );

            config.Routes.MapHttpRoute(
                name: "Facebook Data Deletion API",
                routeTemplate: "api/Facebook/DeletePersonalData",
                defaults: new { controller = "Facebook", action = "DeletePersonalData" }
            );

            config.Routes.MapHttpRoute(
                name: "Facebook Data Deletion API Check",
                routeTemplate: "api/Facebook/CheckPersonalDataDeleted",
                defaults: new { controller = "Facebook", action = "CheckPersonalDataDeleted" }
            );

            config.Routes.MapHttpRoute(
                name: "Item Reader API",
                routeTemplate: "api/ItemReader",
                defaults: new { controller = "ItemReader" }
            );

            // The StateAssetsSource routes map a fixed trailing word to an action, and here the
            // word and the action name differ: List goes to GetList, Names to GetDesignNames and
            // Product to GetProduct.
            config.Routes.MapHttpRoute(
                name: "State assets source API List",
                routeTemplate: "api/StateAssetsSource/{userId}/List",
                defaults: new { controller = "StateAssetsSource", action = "GetList" }
            );

            config.Routes.MapHttpRoute(
                name: "State assets source API Names",
                routeTemplate: "api/StateAssetsSource/{userId}/Names",
                defaults: new { controller = "StateAssetsSource", action = "GetDesignNames" }
            );

            config.Routes.MapHttpRoute(
                name: "State assets source API Product",
                routeTemplate: "api/StateAssetsSource/{userId}/Product",
                defaults: new { controller = "StateAssetsSource", action = "GetProduct" }
            );

            // No defaults are given, so stateId, width, height and pageIndex are all required; a
            // shorter Preview URL does not match this route.
            config.Routes.MapHttpRoute(
                name: "State assets source API Preview",
                routeTemplate: "api/StateAssetsSource/{userId}/Preview/{stateId}/{width}/{height}/{pageIndex}",
                defaults: new { controller = "StateAssetsSource", action = "Preview" }
            );

            config.Routes.MapHttpRoute(
                name: "State assets source API Delete",
                routeTemplate: "api/StateAssetsSource/{userId}/Delete",
                defaults: new { controller = "StateAssetsSource", action = "Delete" }
            );

            config.Routes.MapHttpRoute(
                name: "State assets source API Rename",
                routeTemplate: "api/StateAssetsSource/{userId}/Rename",
                defaults: new { controller = "StateAssetsSource", action = "Rename" }
            );
        }
    }
}
