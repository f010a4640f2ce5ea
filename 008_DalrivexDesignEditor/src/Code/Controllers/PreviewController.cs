/*
 * Turns a preview request into proof image URLs for one or more products. GeneratePreview checks
 * that product definitions are present and fills in a default user id. It may also build a
 * rendering config from the requested proof rendering, then asks GetProducts for product states.
 * GetProducts takes them from item data, from a data set or from the definitions alone. Each state
 * is combined into a VDP product and passed to a RenderingController resolved from the lifetime
 * scope, and the collected URL lists are returned as JSON. Any exception becomes a logged 500 JSON
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Autofac;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using NLog;
using ILogger = NLog.ILogger;
using JsonSerializer = Dalrivex.DesignAtoms.Storage.JsonSerializer;
using IVdpService = Dalrivex.DesignAtoms.VDP.IVdpService;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Every action here is routed under api/Preview and runs through the two filters named on the
    /// class.
    /// </summary>
    [RoutePrefix("api/Preview"), ApiKeyAuthorizationFilter(false), AwaitInitializationActionFilter]
    public class PreviewController : ApiController
    {
        private readonly IMergeUtil _mergeUtil;
        private readonly DesignAtoms.Services.Logger.ILogger _ccLogger;
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        private readonly DesignAtoms.Configuration.IConfiguration _configuration;
        private readonly ILifetimeScope _scope;
        private readonly WebApiExceptionHandler _webApiExceptionHandler;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IVdpStatesService _vdpStatesService;
        private readonly IVdpService _vdpService;
        private readonly IUserDataPathResolver _userDataPathResolver;
        /// <summary>
        /// NLog logger for this controller's own messages; _ccLogger is only handed on to the
        /// JsonSerializer.
        /// </summary>
        private readonly ILogger _logger = LogManager.GetLogger("PreviewController");

        public PreviewController(IMergeUtil mergeUtil, DesignAtoms.Services.Logger.ILogger logger, IFileCache fileCache, IColorManagement colorManagement, DesignAtoms.Configuration.IConfiguration configuration, ILifetimeScope scope, WebApiExceptionHandler webApiExceptionHandler, ISpConfiguration spConfiguration, IVdpStatesService vdpStatesService, IVdpService vdpService, IUserDataPathResolver userDataPathResolver)
        {
            _mergeUtil = mergeUtil;
            _ccLogger = logger;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _configuration = configuration;
            _scope = scope;
            _webApiExceptionHandler = webApiExceptionHandler;
            _spConfiguration = spConfiguration;
            _vdpStatesService = vdpStatesService;
            _vdpService = vdpService;
            _userDataPathResolver = userDataPathResolver;
        }

        [HttpPost]
        public async Task<HttpResponseMessage> GeneratePreview(GeneratePreviewRequest request)
        {
            try
            {
                // Resolved from the injected lifetime scope on each call instead of being a
                // constructor dependency.
                var renderingController = _scope.Resolve<RenderingController>();
                // One entry per product, in the order of the states from GetProducts; each entry
                // is that product's sequence of pages, each page a sequence of strings.
                var result = new List<IEnumerable<IEnumerable<string>>>();


                // Checked before any state is built, so a missing definitions list gives 400
                // rather than failing deeper in the state services.
                if (request.ProductDefinitions == null)
                {
                    return ControllerHelper.ErrorMessageToResponse("ProductDefinitions is required.", HttpStatusCode.BadRequest);
                }

                // Captured before the first await, because the ConfigureAwait(false) continuations
                // below may run where HttpContext.Current is not available.
                var currentHttpContext = HttpContext.Current;
                if (string.IsNullOrWhiteSpace(request.UserId))
                {
                    // Written back into the request so GetProducts and the URL creation both use
                    // the same id.
                    request.UserId = EditorInitController.GetDefaultUserId(currentHttpContext, _spConfiguration);
                }

                RenderingConfig renderingConfig = null;
                // Without a proof rendering option the config stays null and is passed on as null
                // to the state services.
                if (request.PreviewOptions?.ProofImageRendering != null)
                {
                    renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), new RenderingConfig
                    {
                        DefaultProofRendering = request.PreviewOptions.ProofImageRendering,
                        DefaultHiResOutputRendering = null
                    });
                }

                var previewProducts = await GetProducts(request, renderingConfig, currentHttpContext).ConfigureAwait(false);

                // Defaults are applied only after GetProducts has run; for example MaxWidth 800
                // with no MaxHeight gives 800 by 500.
                request.PreviewOptions = request.PreviewOptions ?? new PreviewOptions();
                request.PreviewOptions.MaxWidth = request.PreviewOptions.MaxWidth ?? 500;
                request.PreviewOptions.MaxHeight = request.PreviewOptions.MaxHeight ?? 500;
                foreach (var previewProduct in previewProducts)
                {
                    // Each state is combined into a VDP product before its proof image URLs are
                    // made.
                    var vdpProduct = await _vdpService.GetCombinedVdpProductFromStateAsync(previewProduct.State).ConfigureAwait(false);
                    var previewPages = renderingController.CreateProofImageUrls(currentHttpContext, vdpProduct, previewProduct.State.RenderingConfig, request.UserId, previewProduct.StateId, request.PreviewOptions);
                    result.Add(previewPages);
                }

                var response = result.ToJsonResponse();

                // Client data is echoed back as JSON in the X-ClientData response header rather
                // than in the body.
                if (request.ClientData != null)
                {
                    var serializer = new JsonSerializer(_configuration, _fileCache, _ccLogger, _colorManagement);
                    var jsonContent = serializer.Serialize(request.ClientData);
                    response.Headers.Add("X-ClientData", jsonContent);
                }

                return response;
            }
            catch (Exception ex)
            {
                // request may itself be null, in which case the access to ProductDefinitions
                // throws and ends up here, hence the null-conditional on ClientData.
                var exceptionResult = _webApiExceptionHandler.WebApiExceptionToJsonResponse(ex, request?.ClientData, "Exception in GeneratePreview", HttpStatusCode.InternalServerError);
                // Blocks on reading the error body so that the logged text matches what is
                // returned.
                _logger.Error(ex, $"Exception in GeneratePreview, {exceptionResult.Content.ReadAsStringAsync().Result}");
                return exceptionResult;
            }
        }

        /// <summary>
        /// Gets products from request
        /// </summary>
        private Task<IEnumerable<StateWithId>> GetProducts(GeneratePreviewRequest request, RenderingConfig renderingConfig, HttpContext currentHttpContext)
        {
            // Built on every call but only passed to the two VDP branches below.
            var vdpOptions = new VdpOptions { ApplyDataToVariablesOnly = request.ApplyDataToVariablesOnly };
            // Item data takes priority when both ItemsData and DataSet are set; it is validated
            // and logged before any states are built.
            if (request.ItemsData != null)
            {
                ItemsDataValidator.ValidateAndLog(request.ItemsData, _logger);
                return _vdpStatesService.GetVdpStates(request.ItemsData, request.ProductDefinitions, request.UserId, request.ProductTheme, request.ProductThemeName,
                    renderingConfig, currentHttpContext, true, true, vdpOptions);
            }
            if (request.DataSet != null)
            {
                return _vdpStatesService.GetVdpStates(request.DataSet, request.ProductDefinitions, request.UserId, request.ProductTheme, request.ProductThemeName,
                    renderingConfig, currentHttpContext, true, true, vdpOptions);
            }
            // With neither item data nor a data set, states come from the definitions alone and no
            // VDP options are applied.
            return _vdpStatesService.GetStates(request.ProductDefinitions, request.UserId, request.ProductTheme, request.ProductThemeName, renderingConfig, currentHttpContext, true);
        }
    }
}
