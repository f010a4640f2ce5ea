/*
 * Produces high-resolution output for one or more product states in a single POST. GenerateHiRes
 * first builds a rendering config by layering defaults, the client config JSON and per-request
 * overrides. GetProducts then turns the product definitions, optionally with item data or a data
 * set, into states through the VDP states service. Each state goes in turn to
 * RenderingController.FinishProductDesign, and its hi-res URLs, state id and, when proofs are
 * wanted, proof image URLs become one item of the JSON response. Unexpected failures are turned
 * into JSON error responses by WebApiExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.Exceptions;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.Producers;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Entities;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Utils.AssetsMappingProviders.Classes;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model;
using NJsonSchema;
using NLog;
using ILogger = Dalrivex.DesignAtoms.Services.Logger.ILogger;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Usage example: Call this method first to get state id and Info. Then download high resolution files using HiResUrls.
    /// <code>
    /// {
    ///  "productDefinitions": [
    ///    {
    ///      "productionProductId": "31",
    ///      "templateId": "31",
    ///      "states": [
    ///        {
    ///          "stateId": null,
    ///          "state": "4451918"
    ///        }
    ///      ]
    ///    }
    ///  ]
    /// }
    /// </code>
    /// </summary>
    [RoutePrefix("api/HiRes")]
    [ApiKeyAuthorizationFilter]
    [AwaitInitializationActionFilter]
    public class HiResController :ApiController
    {
        private readonly NLog.Logger _logger = LogManager.GetLogger("HiResController");
        private readonly RenderingController _renderingController;
        private readonly IMergeUtil _mergeUtil;
        private readonly IClientConfigJsonService _clientConfigJsonService;
        private readonly ILogger _ccLogger;
        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        /// <summary>
        /// Shared with other controllers' error handling so that failures here produce the same
        /// JSON error shape and X-ClientData echo.
        /// </summary>
        private readonly WebApiExceptionHandler _webApiExceptionHandler;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IVdpStatesService _vdpStatesService;

        public HiResController(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, RenderingController renderingController, IClientConfigJsonService clientConfigJsonService, IMergeUtil mergeUtil, ILogger logger, WebApiExceptionHandler webApiExceptionHandler, ISpConfiguration spConfiguration, IVdpStatesService vdpStatesService)
        {
            _renderingController = renderingController;
            _mergeUtil = mergeUtil;
            _configuration = configuration;
            _clientConfigJsonService = clientConfigJsonService;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _ccLogger = logger;
            _webApiExceptionHandler = webApiExceptionHandler;
            _spConfiguration = spConfiguration;
            _vdpStatesService = vdpStatesService;
        }

        [HttpPost]
        public async Task<HttpResponseMessage> GenerateHiRes(GenerateHiResRequest request)
        {
            _logger.InfoExt("begin", methodName: nameof(GenerateHiRes));
            try
            {
                // This HttpResponseException is caught by the HttpResponseException clause below
                // and rethrown, so the client gets a 400 instead of the generic 500 error body.
                if (request == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Request must not be empty", HttpStatusCode.BadRequest);
                }

                var response = new GenerateHiResResponse();

                if (request.ProductDefinitions == null)
                {
                    return ControllerHelper.ErrorMessageToResponse("ProductDefinitions is required.", HttpStatusCode.BadRequest);
                }

                // HttpContext.Current is thread-bound, and the awaits below use
                // ConfigureAwait(false), so the context is captured here and passed explicitly to
                // every later call that needs it.
                var currentHttpContext = HttpContext.Current;

                if (string.IsNullOrWhiteSpace(request.UserId))
                {
                    // Fills in a missing or blank user id with the default from
                    // EditorInitController; this changes the request object, which later steps
                    // read.
                    request.UserId = EditorInitController.GetDefaultUserId(currentHttpContext, _spConfiguration);
                }

                var renderingConfig = GenerateRenderingConfig(request);
                // StoreDataInState falls back to the server configuration, while
                // ApplyDataToVariablesOnly falls back to false.
                bool storeDataInState = request.StoreDataInState ?? _spConfiguration.HiResControllerStoreDataInState,
                    applyDataToVariablesOnly =  request.ApplyDataToVariablesOnly ?? false;

                _logger.TraceExt("GetProducts begin", methodName: nameof(GenerateHiRes));
                IEnumerable<StateWithId> products = await GetProducts(request, renderingConfig, currentHttpContext,
                    storeDataInState, applyDataToVariablesOnly).ConfigureAwait(false);
                _logger.TraceExt("GetProducts end", methodName: nameof(GenerateHiRes));

                // States are rendered one after another in the order GetProducts returns them, so
                // the response items line up with that order.
                foreach (var stateWithId in products)
                {
                    var renderingData = new RenderingData
                    {
                        userId = request.UserId,
                        state = stateWithId.State,
                        stateId = stateWithId.StateId,
                        options = new Dictionary<string, object>(),
                        HiResOptions = request.HiResOptions
                    };

                    bool needProofs = false;
                    // RenderProofImages is nullable, so only an explicit true asks for proofs;
                    // null or false leaves needProofs unset unless PreviewOptions is present.
                    if (request.HiResOptions?.RenderProofImages != null && request.HiResOptions.RenderProofImages == true)
                    {
                        needProofs = true;
                        renderingData.options["forceProofImages"] = true;
                    }

                    // Any PreviewOptions, even without RenderProofImages, forces proof images
                    // because the preview settings apply to the proofs.
                    if (request.PreviewOptions != null)
                    {
                        needProofs = true;
                        renderingData.options["forceProofImages"] = true;
                        renderingData.PreviewOptions = request.PreviewOptions;
                    }

                    var finishProductDesignResult = await _renderingController.FinishProductDesign(renderingData, currentHttpContext).ConfigureAwait(false);
                    
                    // The item type follows needProofs, so ProofImageUrls appears in the JSON only
                    // when proofs were requested.
                    var hiResResponseItem = !needProofs ? new HiResResponseItem() : new HiResResponseItemWithProof() { ProofImageUrls = finishProductDesignResult.proofImageUrls };

                    // A null hiResOutputUrls gives a null HiResUrls instead of an empty array.
                    hiResResponseItem.HiResUrls = finishProductDesignResult.hiResOutputUrls?.ToArray();
                    hiResResponseItem.StateId = finishProductDesignResult.stateId;
                    response.Add(hiResResponseItem);
                }

                var httpResponse = ControllerHelper.ToJsonResponse(response);
                // ClientData is never used for rendering; it is serialized and echoed back in the
                // X-ClientData response header for the caller.
                if (request.ClientData != null)
                {
                    var jsonSerializer = new JsonSerializer(_configuration,
                        _fileCache, _ccLogger, _colorManagement);

                    var clientDataJson = jsonSerializer.Serialize(request.ClientData);
                    httpResponse.Headers.Add("X-ClientData", clientDataJson);
                }

                return httpResponse;
            }
            catch (ArgumentOutOfRangeException e)
            {
                // Only an out-of-range previewSurfaces argument becomes a client-facing message;
                // any other ArgumentOutOfRangeException is rethrown. Neither case reaches the
                // general handler below, because an exception thrown from a catch clause is not
                // caught by the sibling clauses.
                if (e.ParamName == "previewSurfaces")
                {
                    throw ControllerHelper.CreateHttpResponseException("Invalid value in surfaces parameter");
                }
                throw;
            }
            catch (HttpResponseException)
            {
                // Rethrown untouched so Web API sends the response the exception already carries,
                // such as the 400 for an empty request.
                throw;
            }
            catch (Exception e)
            {
                // request may be null here, so ClientData is read with a null check before it is
                // echoed in the error response.
                var response = _webApiExceptionHandler.WebApiExceptionToJsonResponse(e, request?.ClientData,"Exception in GenerateHiRes", HttpStatusCode.InternalServerError);
                // The error body is read synchronously with Result only to put it into the log
                // message.
                _logger.Error(e, $"Exception in GenerateHiRes, {response.Content.ReadAsStringAsync().Result}");
                return response;
            }
            finally
            {
                // Runs on every path, including rethrows, so each "begin" log entry gets a
                // matching "end".
                _logger.InfoExt("end", methodName: nameof(GenerateHiRes));
            }
        }

        /// <summary>
        /// Builds the effective config in increasing priority. For example, a property set in the
        /// client config JSON overrides the default, and the same property in
        /// HiResOptions.RenderingConfig overrides both. Proof rendering options from PreviewOptions
        /// are merged only into DefaultProofRendering, after the other merges.
        /// </summary>
        private Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig
            GenerateRenderingConfig(GenerateHiResRequest request)
        {
            // Rendering may be absent from the client config, in which case a null is passed to
            // the first merge.
            var clientConfigRenderingConfig = PublicApiConfig
                .Deserialize(_clientConfigJsonService.Get())
                .Rendering?.ToRenderingConfig();

            var renderingConfig = _mergeUtil.Merge(DesignAtoms.Configuration.RenderingConfig.RenderingConfig.GetDefault(),
                clientConfigRenderingConfig);

            if (request.HiResOptions?.RenderingConfig != null)
                renderingConfig = _mergeUtil.Merge(renderingConfig, request.HiResOptions.RenderingConfig);

            if (request.PreviewOptions?.ProofImageRendering != null)
                renderingConfig.DefaultProofRendering =
                    _mergeUtil.Merge(renderingConfig.DefaultProofRendering, request.PreviewOptions.ProofImageRendering);

            return renderingConfig;
        }

        /// <summary>
        /// ItemsData takes priority over DataSet; if both are set, DataSet is ignored. Without
        /// either, plain GetStates is used, and storeDataInState and vdpOptions have no effect.
        /// </summary>
        private Task<IEnumerable<StateWithId>> GetProducts(GenerateHiResRequest request, RenderingConfig renderingConfig,
            HttpContext currentHttpContext, bool storeDataInState, bool applyDataToVariablesOnly)
        {
            var vdpOptions = new VdpOptions() { ApplyDataToVariablesOnly = applyDataToVariablesOnly };

            if (request.ItemsData != null)
            {
                // Item data is checked and logged before the VDP states are built, so problems
                // with the data show up before any rendering starts.
                ItemsDataValidator.ValidateAndLog(request.ItemsData, _logger);

                return _vdpStatesService.GetVdpStates(request.ItemsData, request.ProductDefinitions, request.UserId,
                    request.ProductTheme, request.ProductThemeName, renderingConfig, currentHttpContext, false, storeDataInState, vdpOptions);
            }

            if (request.DataSet != null)
            {
                return _vdpStatesService.GetVdpStates(request.DataSet, request.ProductDefinitions, request.UserId,
                    request.ProductTheme, request.ProductThemeName, renderingConfig, currentHttpContext, false, storeDataInState, vdpOptions);
            }

            return _vdpStatesService.GetStates(request.ProductDefinitions, request.UserId,
                request.ProductTheme, request.ProductThemeName, renderingConfig, currentHttpContext, false);
        }
    }
}
