using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Licensing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.UiConfig;
using Dalrivex.DesignEditor.Code.Convert;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.ProductCachingService;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.StateManagement;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Prepares what the editor starts with: the user, and the product built from design templates
    /// (a PSD file, or a product definition) with its rendering and UI settings. Products built from
    /// templates are cached by the templates, so a repeated request skips the conversion.
    /// </summary>
    [AwaitInitializationActionFilter]
    public class EditorInitController : ApiController
    {
        /// <summary>
        /// A product ready for the editor with the settings it is rendered and shown with, and
        /// the user it belongs to.
        /// </summary>
        public class EditorInitData
        {
            public Product Product;
            public RenderingConfig RenderingConfig;
            public SpUiConfig UiConfig;
            public string UserId;
        }

        private readonly IProductCachingService _productCachingService;
        private readonly IFontService _fontService;
        private readonly IClientConfigJsonService _clientConfigJsonService;
        private readonly IStatesService _statesService;
        private readonly ProductJsonConverter _productJsonConverter;
        private readonly IFontSubstitutionService _fontSubstitutionService;
        private readonly ITokenService _tokenService;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IConfiguration _configuration;
        private readonly IColorManagement _colorManagement;
        private readonly ILogger _logger;
        private readonly IMergeUtil _mergeUtil;
        private readonly ILifetimeScope _scope;
        private readonly IProductHandler _productHandler;
        private readonly IProductRenderer _productRenderer;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly ColorConverter _colorConverter;
        private readonly IImageLoader _imageLoader;
        private readonly UserInfoService _userInfoService;
        private readonly WebApiExceptionHandler _webApiExceptionHandler;
        private readonly IFileCache _fileCache;
        private readonly ITemplateConverter _surfaceTemplateConverter;
        private readonly ISurfaceTemplateValidator _surfaceValidator;
        private readonly IRequestCounterService _requestCounterService;
        private readonly IMemoryCachingService _memoryCachingService;

        public EditorInitController(IProductCachingService productCachingService, IFontService fontService,
            IClientConfigJsonService clientConfigJsonService, IStatesService statesService, ProductJsonConverter productJsonConverter,
            IFontSubstitutionService fontSubstitutionService, ITokenService tokenService, ISpConfiguration spConfiguration,
            IConfiguration configuration, IColorManagement colorManagement, ILogger logger, IMergeUtil mergeUtil,
            ILifetimeScope scope, IProductHandler productHandler, IProductRenderer productRenderer,
            IItemHandlerFactory itemHandlerFactory, ColorConverter colorConverter, IImageLoader imageLoader,
            UserInfoService userInfoService, WebApiExceptionHandler webApiExceptionHandler, IFileCache fileCache,
            ITemplateConverter surfaceTemplateConverter, ISurfaceTemplateValidator surfaceValidator,
            IRequestCounterService requestCounterService, IMemoryCachingService memoryCachingService)
        {
            _productCachingService = productCachingService;
            _fontService = fontService;
            _clientConfigJsonService = clientConfigJsonService;
            _statesService = statesService;
            _productJsonConverter = productJsonConverter;
            _fontSubstitutionService = fontSubstitutionService;
            _tokenService = tokenService;
            _spConfiguration = spConfiguration;
            _configuration = configuration;
            _colorManagement = colorManagement;
            _logger = logger;
            _mergeUtil = mergeUtil;
            _scope = scope;
            _productHandler = productHandler;
            _productRenderer = productRenderer;
            _itemHandlerFactory = itemHandlerFactory;
            _colorConverter = colorConverter;
            _imageLoader = imageLoader;
            _userInfoService = userInfoService;
            _webApiExceptionHandler = webApiExceptionHandler;
            _fileCache = fileCache;
            _surfaceTemplateConverter = surfaceTemplateConverter;
            _surfaceValidator = surfaceValidator;
            _requestCounterService = requestCounterService;
            _memoryCachingService = memoryCachingService;
        }

        /// <summary>
        /// The user of a request that names none: in demo mode "demo_" with the session id (the
        /// demo user's folder is deleted when the session ends), in anonymous mode "anonymous_"
        /// with the session id, otherwise the configured default user.
        /// </summary>
        public static string GetDefaultUserId(HttpContext httpContext, ISpConfiguration spConfiguration)
        {
            var sessionId = httpContext?.Session?.SessionID;
            if (spConfiguration.DemoModeEnabled && sessionId != null)
            {
                return "demo_" + sessionId;
            }
            if (spConfiguration.AnonymousModeEnabled && sessionId != null)
            {
                return "anonymous_" + sessionId;
            }
            return spConfiguration.DefaultUserId;
        }

        /// <summary>
        /// The product of one design file (a PSD template path), with the default settings.
        /// </summary>
        public async Task<EditorInitData> GetInitDataByPathToPsd(string filePath)
        {
            var templates = new List<BaseTemplate> { new SurfaceTemplate { DesignFilename = filePath } };
            var product = await GetProductAsync(templates, null).ConfigureAwait(false);
            return new EditorInitData
            {
                Product = product,
                RenderingConfig = GetRenderingConfig(null),
                UiConfig = SpUiConfig.GetDefault<SpUiConfig>(),
                UserId = _spConfiguration.DefaultUserId
            };
        }

        /// <summary>
        /// The product made from templates parsed from a product definition, with the rendering
        /// settings the definition gives over the defaults.
        /// </summary>
        public async Task<EditorInitData> GetInitDataByTemplates(IEnumerable<BaseTemplate> templates, RenderingConfig renderingConfig, string userId)
        {
            var product = await GetProductAsync(templates.ToList(), userId).ConfigureAwait(false);
            return new EditorInitData
            {
                Product = product,
                RenderingConfig = GetRenderingConfig(renderingConfig),
                UiConfig = SpUiConfig.GetDefault<SpUiConfig>(),
                UserId = userId
            };
        }

        /// <summary>
        /// The cached product of the templates, or the product converted from them (and cached);
        /// the templates are validated before they are converted. A multi-page template alone
        /// gives one surface for each of its pages.
        /// </summary>
        private Task<Product> GetProductAsync(IList<BaseTemplate> templates, string userId)
        {
            return Task.Run(() =>
            {
                using (_requestCounterService.MeasureMethod($"{nameof(EditorInitController)}.{nameof(GetProductAsync)}"))
                {
                    var cached = _productCachingService.GetCachedProduct(templates, userId);
                    if (cached != null && _productCachingService.CheckProductImagesExist(cached))
                    {
                        return cached;
                    }

                    foreach (var template in templates)
                    {
                        _surfaceValidator.Validate(template, License.IdmlFeatureEnabled);
                    }

                    var result = templates.Count == 1 && templates[0] is MultipageTemplate multipageTemplate
                        ? _surfaceTemplateConverter.Convert(multipageTemplate)
                        : _surfaceTemplateConverter.Convert(templates);
                    _productCachingService.CacheProduct(templates, result.Product, result.DesignImages, userId);
                    return result.Product;
                }
            });
        }

        /// <summary>
        /// The defaults, then the client configuration's rendering settings, then the given ones.
        /// </summary>
        private RenderingConfig GetRenderingConfig(RenderingConfig renderingConfig)
        {
            var clientRenderingConfig = PublicApiConfig.Deserialize(_clientConfigJsonService.Get()).Rendering?.ToRenderingConfig();
            var result = _mergeUtil.Merge(RenderingConfig.GetDefault(), clientRenderingConfig);
            return renderingConfig == null ? result : _mergeUtil.Merge(result, renderingConfig);
        }
    }
}
