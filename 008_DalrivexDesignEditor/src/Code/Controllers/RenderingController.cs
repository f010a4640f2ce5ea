/*
 * Turns editor states sent by clients into saved states, print-ready hi-res files, proof previews
 * and thumbnails, and serves the rendered files from a file cache. The POST action dispatches on
 * methodName to finish, save, proof or thumbnail handlers; these return URLs that point back at
 * GetHiResOutput and GetProofImage, and those GET actions render lazily on the first request. Each
 * render runs as a long-running task keyed by user, state, parameter string and method, on a task
 * factory with limited concurrency. Output lands in the file cache under an id that includes an
 * MD5 of the state hash, so changing a state changes every derived id. Proofs of unchanged
 * surfaces are also reused through a process-wide MemoryCache, and the PSD thumbnail actions
 * resolve template names inside the design folder.
 */
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers.ActionFilters;
using Dalrivex.DesignEditor.Code.Exceptions;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.StateManagement;
using HigLabo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Caching;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using ModelConst = Dalrivex.DesignAtoms.Model.Const;
using SpSessionManager = Dalrivex.DesignEditor.Code.StateManagement.SessionManager;
using ControllerParametersParser = Dalrivex.DesignEditor.Code.Controllers.Helpers.ControllerParametersParser;
using Surface = Dalrivex.DesignAtoms.Model.Surface;
using Color = Dalrivex.GraphicsMill.Color;
using ResizeMode = Dalrivex.GraphicsMill.Transforms.ResizeMode;
using ResizeInterpolationMode = Dalrivex.GraphicsMill.Transforms.ResizeInterpolationMode;
using ImageEffect = Dalrivex.DesignAtoms.Model.Items.ImageEffect;
using IVdpService = Dalrivex.DesignAtoms.VDP.IVdpService;
using ProofImageRendering = Dalrivex.DesignAtoms.Configuration.RenderingConfig.RenderingConfig.ProofImageRendering;
using Dalrivex.DesignAtoms.Services.FontDataProvider;
using Dalrivex.DesignAtoms.VectorImage;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.GmConverters;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [RoutePrefix("api/Rendering")]
    [ApiKeyAuthorizationFilter(false)]
    [AwaitInitializationActionFilter]
    public class RenderingController : ApiController
    {
        /// <summary>
        /// Static so the static return-URL helpers at the end of the class can log too; internal,
        /// so other types in the assembly can reach it.
        /// </summary>
        internal static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IStatesService _statesService;
        /// <summary>
        /// Turns the serializedState string of a request into an SpState; the finish, save, proof
        /// and thumbnail handlers each start from it.
        /// </summary>
        private readonly StateSerializer _stateSerializer;
        private readonly IProductArtifactsHelper _artifactsHelper;
        private readonly IFileCache _fileCache;
        /// <summary>
        /// Holds states that GetProofImages stores temporarily; GetProofImageStorageId falls back
        /// to it for the state hash and for loading the state when the states service has no such
        /// state.
        /// </summary>
        private readonly FileCacheStateSerializer _fileCacheStateSerializer;
        private readonly IConfiguration _configuration;
        private readonly IMergeUtil _mergeUtil;
        private readonly IProductHandler _productHandler;
        private readonly IProductRenderer _productRenderer;
        private readonly IColorManagement _colorManagement;
        private readonly IFontService _fontService;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IVdpService _vdpService;
        private readonly IUserDataPathResolver _userDataPathResolver;
        /// <summary>
        /// Built here from the configuration rather than injected; its only use is being handed to
        /// the ImageResizer for PSD thumbnails.
        /// </summary>
        private readonly IExternalConverter _externalConverter;
        private readonly IRenderingService _renderingService;
        private readonly IFinishProductDesignNotificationService _notificationService;
        private readonly ISourceImageParamsReader _imageParamsReader;
        private readonly ISvgReaderFactory _svgReaderFactory;

        // create a separate thread pool for rendering tasks 
        private readonly TaskFactory _renderingTaskFactory;

        public const string GetProofImagesMethodName = "getProofImages";

        /// <summary>
        /// Parses hi-res parameters as surface_printArea[_container].extension, where either of the
        /// first two may be -1. For "1_0_2.pdf", group 1 is 1, group 2 is 0, group 4 is 2 and group
        /// 5 is pdf; for "0_0.png", group 4 is unmatched.
        /// </summary>
        private static readonly Regex _hiResOutoutParamsRegex =
            new Regex(@"^(-1|\d+)_(-1|\d+)(_(\d+))?\.(\w+)",
                    RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Two alternatives. With a size, "0_1[200x300].png" gives group 1 = 0, group 3 = 1, group
        /// 4 = 200, group 5 = 300 and group 7 = png, with dotted resize words in group 6. Without
        /// one, "-1_-1.pdf" fails the first alternative and the second gives group 8 = -1, group 10
        /// = -1 and group 12 = pdf, with dotted words in group 11. A repeated _index group keeps
        /// its last capture.
        /// </summary>
        private static readonly Regex _proofImageParamsRegex =
            new Regex(@"^(-1|\d+)(_(-1|\d+))*\[(\d+)x(\d+)\](\.\w+)*\.(\w+)|^(-1|\d+)(_(-1|\d+))*(\.\w+)*\.(\w+)",
                    RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

        public RenderingController(
            IStatesService statesService,
            StateSerializer stateSerializer,
            IProductArtifactsHelper artifactsHelper,
            IFileCache fileCache,
            FileCacheStateSerializer fileCacheStateSerializer,
            IConfiguration configuration,
            IMergeUtil mergeUtil,
            IProductHandler productHandler,
            IProductRenderer productRenderer,
            IColorManagement colorManagement,
            IFontService fontService,
            ISpConfiguration spConfiguration,
            IVdpService vdpService,
            IUserDataPathResolver userDataPathResolver,
            ITaskFactoryProvider taskFactoryProvider,
            IRenderingService renderingService,
            IFinishProductDesignNotificationService notificationService,
            ISourceImageParamsReader imageParamsReader,
            ISvgReaderFactory svgReaderFactory)
        {
            _stateSerializer = stateSerializer;
            _statesService = statesService;
            _fileCache = fileCache;
            _fileCacheStateSerializer = fileCacheStateSerializer;
            _configuration = configuration;
            _artifactsHelper = artifactsHelper;
            _mergeUtil = mergeUtil;
            _productHandler = productHandler;
            _productRenderer = productRenderer;
            _colorManagement = colorManagement;
            _fontService = fontService;
            _spConfiguration = spConfiguration;
            _vdpService = vdpService;
            _userDataPathResolver = userDataPathResolver;
            _externalConverter = new ExternalConverter(_configuration);
            _renderingService = renderingService;
            _notificationService = notificationService;
            _imageParamsReader = imageParamsReader;
            _svgReaderFactory = svgReaderFactory;
            // Concurrency of rendering tasks comes from MaxConcurrentRenderingTasks and falls back
            // to 12 when that setting is null.
            _renderingTaskFactory = taskFactoryProvider.GetTaskFactory("RenderingTaskFactory",
                _spConfiguration.MaxConcurrentRenderingTasks ?? 12);
        }

        /// <summary>
        /// Search PSD in a input PSD collection and create its thumbnail
        /// </summary>
        /// <param name="data"> collection of PSD information for search</param>
        [HttpPost]
        public Task<GetPsdThumbnailsResult> GetPsdThumbnails(GetPsdThumbnailsData data)
        {
            // Validation, path checks and rendering all happen in GeneratePsdThumbnails; this
            // action only exposes it.
            return GeneratePsdThumbnails(data);
        }

        /// <summary>
        /// One POST entry point for several operations, selected by data.methodName. The null check
        /// below sits outside the try, so it reaches the client unchanged as a BadRequest.
        /// </summary>
        [ActionName("DefaultAction")]
        public async Task<object> Post(RenderingData data)
        {
            if (data == null)
            {
                throw ControllerHelper.CreateHttpResponseException("Parameter data cannot be null", HttpStatusCode.BadRequest,
                    null);
            }

            // Checked for every method name, so the handlers below can assume serializedState
            // holds text.
            if (string.IsNullOrWhiteSpace(data.serializedState))
            {
                throw ControllerHelper.CreateHttpResponseException(
                    "serializedProduct cannot be null or an empty string", HttpStatusCode.BadRequest, null);
            }

            try
            {
                // An unknown or missing methodName reaches the default case and throws, which the
                // catch below then rewraps.
                switch (data.methodName)
                {
                    case "finishProductDesign":
                        return await FinishProductDesign(data).ConfigureAwait(false);
                    case GetProofImagesMethodName:
                        return await GetProofImages(data).ConfigureAwait(false);
                    case "getThumbnails":
                        return await GetThumbnails(data).ConfigureAwait(false);
                    case "saveProduct":
                        return await SaveProduct(data).ConfigureAwait(false);
                    default:
                        throw ControllerHelper.CreateHttpResponseException($"Unknown or undefined method methodName {data.methodName}", HttpStatusCode.BadRequest);
                }
            }
            catch (Exception ex)
            {
                // Any exception from a handler, including the BadRequest from the default case, is
                // rewrapped from its message alone through the helper's overload that takes no
                // status.
                throw ControllerHelper.CreateHttpResponseException(ex.Message);
            }
        }

        public Task<HttpResponseMessage> GetHiResOutput(string userId, string state, string parameters, string filename = null, int? projectId = null)
        {
            // Public form used for lazily rendered URLs; it passes a null state, so the state is
            // loaded by id only when the file is not cached yet.
            return GetHiResOutput(userId, state, parameters, null, filename, projectId);
        }

        private async Task<HttpResponseMessage> GetHiResOutput(string userId, string stateId, string parameters, SpState state, string filename, int? projectId)
        {
            try
            {
                // Waits for the shared rendering task and streams the cached file; the true flag
                // asks the helper for the download form of the response.
                string fileId = await GetOrCreateHiResRenderingTask(userId, stateId, parameters, state, projectId).ConfigureAwait(false);
                return ControllerHelper.CacheFileToResponse(_fileCache, fileId, true, filename);
            }
            catch (ColorSpaceNotSupportedException exception)
            {
                // Only these two exception types become error responses here: an unsupported color
                // space maps to 400 and renderer failures to 500. Any other exception propagates.
                return ControllerHelper.ErrorMessageToResponse(exception.Message, HttpStatusCode.BadRequest);
            }
            catch (RenderingControllerException exception)
            {
                return ControllerHelper.ErrorMessageToResponse(exception.Message, HttpStatusCode.InternalServerError);
            }
        }

        private Task<string> GetOrCreateHiResRenderingTask(string userId, string stateId, string parameters, SpState state, int? projectId)
        {
            // The key is an anonymous object whose Equals and GetHashCode compare member values,
            // so calls with the same userId, stateId and parameters build equal keys. methodName
            // keeps hi-res keys apart from proof keys that use the same parameter text.
            var task = ControllerHelper.GetOrAddLongRunningTask(
                       new { userId, stateId, parameters, methodName = "GetHiResOutput" },
                       async () => await GetHiResStorageId(userId, stateId, parameters, state, projectId).ConfigureAwait(false),
                       _logger, _renderingTaskFactory);

            return task;
        }

        // Note: userId is required to create valid file id. We should not try to guess it from the file id
        private async Task<string> GetHiResStorageId(string userId, string stateId, string parameters, SpState state, int? projectId)
        {
            // Works out the cache id for a hi-res file and renders into that id only when the file
            // cache lacks it. The id is returned even when parsing fails or no state is found, so
            // the caller always gets something to look up.
            _logger.InfoExt($"GetHiResStorageId(userId: {userId}, stateId: {stateId}, parameters: {parameters}, projectId: {projectId}) begin");
            string stateHashStr;
            try
            {
                // Get state hash to ensure, that fileId will be changed with any update of the state
                var stateHash = await _statesService.GetStateHashAsync(userId, stateId).ConfigureAwait(false);
                // The hash is hashed again with MD5 so it fits into the storage id; any change to
                // the stored state therefore changes the id and forces a new render.
                stateHashStr = Md5Utils.CalculateMD5(stateHash);
            }
            catch (StateNotFoundException ex)
            {
                _logger.ErrorExt($"state not found userId: {userId} stateId: {stateId} parameters: {parameters}");
                // A missing state yields a null id instead of an exception; the caller passes it
                // on to the response helper as is.
                return null;
            }

            var storageId = _artifactsHelper.GetHiresStorageId(userId, stateId, stateHashStr, parameters);
            if (!_fileCache.FileExists(storageId))
            {
                _logger.InfoExt($"File '{storageId}' does not exist. Need to generate");
                // Parameters come from the URL file name built in CreateFinishProductDesignTask,
                // for example "1_0_2.pdf". If the text does not match, nothing is rendered and the
                // id is still returned.
                var match = _hiResOutoutParamsRegex.Match(parameters);
                if (match.Success && match.Groups[1].Success && match.Groups[2].Success)
                {
                    var surfaceIndex = int.Parse(match.Groups[1].Value);
                    var printAreaIndex = int.Parse(match.Groups[2].Value);
                    // Without a third number the container index is -1, so "0_0.png" renders
                    // surface 0, print area 0 and container -1.
                    var containerIndex = match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : -1;

                    // A state handed in by pre-generation is reused; otherwise it is loaded only
                    // now, after the cache miss, so cached requests never touch the state store.
                    if (state == null)
                    {
                        _logger.TraceExt($"statesService.LoadState({userId}, {stateId}) begin");
                        try
                        {
                            state = (await _statesService.LoadStateAsync(userId, stateId).ConfigureAwait(false)).State;
                        }
                        catch (StateServiceException ex)
                        {
                            var message = $"Unable to load state '{stateId}' of user '{userId}'";
                            _logger.ErrorExt(ex, message);
                            throw new RenderingControllerException(message, ex);
                        }
                        _logger.TraceExt($"statesService.LoadState({userId}, {stateId}) end");
                    }

                    // LoadStateAsync can give a null State, in which case nothing is rendered and
                    // the uncached id is returned.
                    if (state != null)
                    {
                        await TryRenderHiResOutputAsync(state, storageId, userId, stateId, surfaceIndex, printAreaIndex,
                            containerIndex, projectId).ConfigureAwait(false);
                    }
                }
                _logger.InfoExt($"Finish generating '{storageId}'");
            }
            else
            {
                _logger.InfoExt($"File '{storageId}' exists");
            }
            _logger.InfoExt($"GetHiResStorageId(userId: {userId}, stateId: {stateId}, parameters: {parameters}, projectId: {projectId} ) end");
            return storageId;
        }

        private async Task TryRenderHiResOutputAsync(State productState, string storageId, string userId, string stateId, int surfaceIndex, int printAreaIndex
            , int containerIndex, int? projectId)
        {
            try
            {
                // Checked on the original state before VDP data is combined into one product; the
                // flag only travels into the rendering state below.
                var isVdp = _vdpService.ContainsVdpData(productState);
                var combinedProduct =
                    await
                        _vdpService.GetCombinedVdpProductFromStateAsync(productState).ConfigureAwait(false);
                var timeStart = DateTime.Now;
                // RenderHiResOutput is only on the concrete ProductRenderer, so the injected
                // interface is cast to reach it.
                var productRenderer = _productRenderer as ProductRenderer;
                // Carries the state id, VDP flag and optional project id into the renderer
                // alongside the product.
                var designEditorState = new DesignEditorRenderingState(stateId, isVdp, projectId);
                var outputFileName = await productRenderer.RenderHiResOutput(combinedProduct,
                    productState.RenderingConfig,
                    surfaceIndex,
                    printAreaIndex,
                    containerIndex,
                    designEditorState);
                // The renderer gives the path of a temporary file; a null path leaves the cache
                // without this id.
                if (outputFileName != null)
                {
                    AddResultToFileCache(storageId, outputFileName);
                }

                _logger.TraceExt($"RenderHiResOutput time {DateTime.Now - timeStart}");
            }
            catch (GraphicsMill.CMInappropriateProfileException ex)
            {
                // Color-profile and missing-glyph failures are logged and rethrown as
                // RenderingControllerException, which GetHiResOutput turns into a 500 with this
                // message.
                var message = "The profile doesn't match to color space required. Please check your configuration";
                _logger.Error(ex, message);
                throw new RenderingControllerException(message, ex);
            }
            catch (GlyphNotFoundException ex)
            {
                _logger.Error(ex, ex.Message);
                throw new RenderingControllerException(ex.Message, ex);
            }
        }

        // Note: This method is internal to support integration unit testing
        internal Task<FinishProductDesignResult> FinishProductDesign(RenderingData data, HttpContext httpContext = null)
        {
            // Rendering runs in Task.Run; when notifications are enabled, a continuation posts the
            // result to the notification service before the caller sees it.
            _logger.InfoExt($"FinishProductDesign data.stateId: {data.stateId} data.userId: {data.userId} start");

            // Capture HTTP context for async operation
            httpContext = httpContext ?? HttpContext.Current;

            // The captured context goes into the task because HttpContext.Current is not set on
            // thread-pool threads; the return-to-edit and preview URLs are built from it.
            var renderingTask = Task.Run(async () => await CreateFinishProductDesignTask(data, httpContext).ConfigureAwait(false));

            // Skip notification step if notifications are disabled
            if (!_notificationService.IsFinishProductDesignNotificationEnabled)
            {
                return renderingTask;
            }

            // The returned task then completes only after the notification succeeds or fails, so a
            // notification error faults the request.
            return AddNotificationTask(renderingTask);
        }

        /// <summary>
        /// Method <see cref="CreateFinishProductDesignTask" /> contains code for FinishProductDesign.
        /// </summary>
        /// <param name="data">Rendering data</param>
        /// <param name="httpContext">Http context for request</param>
        private async Task<FinishProductDesignResult> CreateFinishProductDesignTask(RenderingData data, HttpContext httpContext)
        {
            string stateId = null;
            try
            {
                // Requests without a user id are stored under the configured default user.
                var userId = data.userId ?? _spConfiguration.DefaultUserId;
                // Each options object is filled from the loose data.options dictionary on top of
                // any typed options already sent; the preview options are used below for the
                // overwrite id, file name and proof flags.
                data.HiResOptions = HiResOptions.FromOptions(data.HiResOptions, data.options);
                data.PreviewOptions = PreviewOptions.FromOptions(data.PreviewOptions, data.options);
                data.VdpOptions = FromOptions(data.VdpOptions, data.options);

                // Finishing reads the id to overwrite from PreviewOptions.StateId, while
                // SaveProduct reads PreviewOptions.OverwriteStateId.
                var overwritedStateId = data.PreviewOptions.StateId;

                if (overwritedStateId != null)
                {
                    // Overwriting a state is refused for the shared default and master users; the
                    // ValidationException reaches the caller through the catch below.
                    if (userId == _spConfiguration.DefaultUserId || userId == _spConfiguration.MasterUserId)
                    {
                        throw new ValidationException("overwriteStateId is disallowed for default and master users");
                    }
                }

                var productState = data.state;
                Product product;

                // data.state is set only by internal callers; HTTP requests arrive with the
                // serialized form and are deserialized here.
                if (productState == null)
                {
                    _logger.TraceExt("Deserializing state...");
                    productState = _stateSerializer.Deserialize<SpState>(data.serializedState);
                    _logger.TraceExt("Deserializing state done");
                }

                // VDP data is applied before saving, so the state that is saved and rendered is
                // the one the data was applied to.
                await ApplyStateVdpData(productState, data).ConfigureAwait(false);

                // save product to state if we can
                if (overwritedStateId != null || data.state == null)
                {
                    _logger.TraceExt($"calling SaveState({userId}, state, {overwritedStateId}) ...");
                    // A deserialized state has no stored id yet, so it is always saved; a
                    // passed-in state is saved again only when an overwrite id is given, otherwise
                    // data.stateId is reused.
                    stateId = await SaveState(userId, productState, overwritedStateId).ConfigureAwait(false);
                    _logger.TraceExt("SaveState date");
                }
                else
                {
                    stateId = data.stateId;
                }

                // The product with VDP data combined is what the URLs, bounds and artifacts below
                // describe.
                product = await
                   _vdpService.GetCombinedVdpProductFromStateAsync(productState).ConfigureAwait(false);
               var filename = data.PreviewOptions.FileName;

                // produce urls for split pdf and hi res previews
                Func<ProductArtifact, string> transform = artifact =>
                {
                    // An index of -1 means the whole surface or all print areas. Only for choosing
                    // the file format does it stand in for the first entry; the URL keeps -1.
                    var surface = artifact.surfaceIndex == -1 ? product.Surfaces[0] : product.Surfaces[artifact.surfaceIndex];
                    var printArea = artifact.printAreaIndex == -1 ? surface.PrintAreas[0] : surface.PrintAreas[artifact.printAreaIndex];
                    var extension = ImageUtils.GetImageExtension(
                        productState.RenderingConfig
                            .GetHiResOutputRendering(_mergeUtil, surface, printArea).FileFormat.Value
                    );

                    var containerParam = artifact.containerIndex.HasValue ? $"_{artifact.containerIndex}" : "";

                    // For surface 1, print area 0, container 2 and a PDF format this gives
                    // "1_0_2.pdf", the shape the hi-res parameter regex parses when the URL is
                    // requested.
                    var baseFileName = $"{artifact.surfaceIndex}_{artifact.printAreaIndex}{containerParam}.{extension}";
                    // With a file name the URL gets one more segment, which the GetHiResOutput
                    // action receives as its filename argument.
                    if (filename != null)
                    {
                        return $"{UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, httpContext)}/api/rendering/GetHiResOutput/{userId}/{stateId}/{baseFileName}/{filename}";
                    }

                    return $"{UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, httpContext)}/api/rendering/GetHiResOutput/{userId}/{stateId}/{baseFileName}";
                };

                _logger.TraceExt("Creating hiResOutputUrls...");
                // One URL per artifact the helper reports for this product and rendering config,
                // in the helper's order.
                var hiResOutputUrls = _artifactsHelper.ProductArtifacts(product, productState.RenderingConfig)
                    .Select(transform)
                    .ToArray();
                _logger.TraceExt("Creating hiResOutputUrls done");

                // The return-to-edit URL receives the original data.userId, so a request without a
                // user id gets a URL without one.
                var response = new FinishProductDesignResult
                {
                    stateId = stateId,
                    userId = userId,
                    hiResOutputUrls = hiResOutputUrls,
                    returnToEditUrl = CreateReturnToEditUrl(stateId, httpContext, data.EditorUrl, data.userId),
                    boundsData = CalculateBoundsData(product)
                };

                // produce urls for pdf and png proof files 
                if (data.PreviewOptions.ForceProofImages)
                {
                    // Proof URLs are built only on request, and the combined product is fetched
                    // again for them.
                    var combinedProduct =
                        await
                            _vdpService.GetCombinedVdpProductFromStateAsync(productState).ConfigureAwait(false);

                    _logger.TraceExt("Creating proofImageUrls...");
                    response.proofImageUrls = CreateProofImageUrls(httpContext, combinedProduct, productState.RenderingConfig, userId, stateId,
                        data.PreviewOptions);
                    _logger.TraceExt("Creating proofImageUrls done");
                }

                // Missing option objects count as no pre-generation.
                var genPreviewImages = data.PreviewOptions?.PregeneratePreviewImages ?? false;
                var genHiResImages = data.HiResOptions?.PregenerateHiRes ?? false;

                // Regenerate hires cache to acelerate the hires downloading of the uploaded project by the clintSDK, which launches this command 
                PreGeneratePreviewImages(genHiResImages, genPreviewImages, response.hiResOutputUrls, response.proofImageUrls, userId, stateId, productState);

                // The whole response is serialized into the log, including every URL.
                _logger.InfoExt("FinishProductDesign response: " + Environment.NewLine + JsonConvert.SerializeObject(response));

                return response;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"FinishProductDesign failed. Error:'{ex.Message}'");
                // Logged here and rethrown; when called through Post, the message is rewrapped
                // there.
                throw;
            }
            finally
            {
                // Logs the saved state id, which stays null if the failure came before the save.
                _logger.InfoExt($"FinishProductDesign stateId {stateId} data.stateId: {data.stateId} data.userId: {data.userId} done");
            }
        }

        private BoundsData CalculateBoundsData(Product product)
        {
            // The product handler computes per-surface bounds; they are returned next to the URLs.
            return new BoundsData { surfaces = _productHandler.GetBoundsData(product) };
        }

        private async Task ApplyStateVdpData(SpState state, RenderingData renderingData)
        {
            var userId = renderingData.userId;
            // Unless HiResOptions says otherwise, VDP data is stored into the state.
            var saveToState =  renderingData.HiResOptions?.StoreDataInState ?? true;

            string userAssetPath = userId != null ? _userDataPathResolver.GetImageFolderPath(userId) : null;
            var gallerySharedPath = _spConfiguration.PublicGalleryFolderPath;
            // The state is modified in place with the request's data set, item data and VDP
            // options.
            await _vdpService.ApplyStateVdpData(state, saveToState, renderingData.DataSet, renderingData.ItemsData,
                renderingData.VdpOptions).ConfigureAwait(false);
        }

        private void PreGeneratePreviewImages(bool preGenerateHires, bool preGenerateProof,
            IEnumerable<string> hiresUrls, IEnumerable<IEnumerable<string>> proofImageUrls, string userId,
            string stateId, SpState state, int? projectId = null)
        {
            // Neither flag set means no background work at all.
            if (!preGenerateHires && !preGenerateProof)
            {
                return;
            }

            // Started without being awaited, so the finish and proof responses return while files
            // render in the background.
            Task.Factory.StartNew(() =>
            {
                _logger.TraceExt($"PreGeneratePreviewImages start");
                var tasks = new List<Task>();

                if (preGenerateHires && hiresUrls != null && hiresUrls.Any())
                {

                    foreach (var url in hiresUrls)
                    {
                        // Takes the text after the last slash and URL-decodes it; for a proof URL
                        // ending in "0_1%5b200x300%5d.png" this gives "0_1[200x300].png", the
                        // parameter string the renderers parse.
                        var index = url.LastIndexOf("/");
                        if (index != -1)
                        {
                            var fileName = HttpUtility.UrlDecode(url.Substring(index + 1));
                            _logger.TraceExt($"PreGeneratePreviewImages create task for {url}");
                            // Goes through the same keyed task path as GetHiResOutput, passing the
                            // in-memory state so it is not loaded again.
                            tasks.Add(GetOrCreateHiResRenderingTask(userId, stateId, fileName, state, projectId));
                        }
                    }
                }

                if (preGenerateProof && proofImageUrls != null && proofImageUrls.Any())
                {
                    foreach (var urls in proofImageUrls)
                    {
                        foreach (var url in urls)
                        {
                            var index = url.LastIndexOf("/");
                            if (index != -1)
                            {
                                var fileName = HttpUtility.UrlDecode(url.Substring(index + 1));
                                _logger.TraceExt($"PregeneratePreviewImages create task for {url}");
                                // The proof list is nested, one inner list per product proof or
                                // surface, so both levels are walked.
                                tasks.Add(GetOrCreateProofRenderingTask(userId, stateId, fileName, state));
                            }
                        }
                    }
                }

                // Blocks only the background worker, until every pre-generation task has ended.
                Task.WaitAll(tasks.ToArray());
                _logger.TraceExt($"PregeneratePreviewImages end");
            });
        }

        private Task<FinishProductDesignResult> AddNotificationTask(Task<FinishProductDesignResult> renderingTask)
        {
            // This routine simulates what async/await does in the compiler layer.
            // It's necessary to make sure the other part of the application do not throw Exceptions
            // because nobody is waiting this task.
            return renderingTask.ContinueWith(task =>
            {
                _logger.TraceExt($"XXX ContinueWhenAll start");

                // If rendering faulted, Result throws, the continuation faults too and no
                // notification is sent.
                var result = task.Result;
                var jsonObj = JObject.FromObject(result);

                // Custom data from the referrer query is attached under the state custom-data key
                // before notifying.
                jsonObj[ModelConst.StateCustomDataFolderName] = (dynamic)GetCustomData();

                try
                {
                    // A failing notification is logged and rethrown, so the finish request fails
                    // even though the state was already saved.
                    _notificationService.Notify(jsonObj);

                    _logger.TraceExt($"XXX ContinueWhenAll wait done");
                    return result;
                }
                catch (Exception ex)
                {
                    _logger.ErrorExt($"FinishProductDesignAndNotify failed. Error: '{ex.Message}'");
                    throw;
                }
            });
        }

        private object GetCustomData()
        {
            // Reads a query value from the Referer header. Returns null when there is no referrer,
            // no query or no such key.
            var referrerUri = Request.Headers.Referrer;
            if (referrerUri == null || String.IsNullOrEmpty(referrerUri.Query))
                return null;
            var customDataArray = HttpUtility.ParseQueryString(referrerUri.Query)[ModelConst.StateCustomDataFolderName];
            if (customDataArray == null)
                return null;
            try {
                // JSON text becomes a parsed object; text that is not JSON, such as "abc", fails
                // to parse and is returned as the raw string.
                return JsonConvert.DeserializeObject(customDataArray);
            }
            catch (Exception) {
                return customDataArray;
            }
        }

        private void AddResultToFileCache(string fileId, string resultFilepath)
        {
            // The cache takes its own copy first; the temporary render is deleted only afterwards.
            _fileCache.AddFileWithId(fileId, resultFilepath);

            // remove file only after it was copied to the file cache
            try
            {
                // A failed delete is only logged, so the cached result is kept and the request
                // still succeeds.
                System.IO.File.Delete(resultFilepath);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt($"Unable to delete {resultFilepath} file. Error: {ex.Message}");
            }
        }

        public async Task<HttpResponseMessage> GetProofImage(string userId, string state, string parameters,
            string fileName = null, string pageIndexes = null)
        {
            // Public form for proof URLs; the optional pageIndexes comes from the query string of
            // product proof URLs.
            return await GetProofImage(userId, state, parameters, null, fileName, pageIndexes).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> GetProofImage(string userId, string stateId, string parameters, SpState state, string fileName, string pageIndexes = null)
        {
            _logger.TraceExt($"GetProofImage(userId: {userId}, stateId: {stateId}, parameters: {parameters})");
            try
            {
                string fileId = await GetOrCreateProofRenderingTask(userId, stateId, parameters, state, pageIndexes).ConfigureAwait(false);
                // An explicit file name or the ProofImageDownloadEnabled setting makes the
                // response a download rather than inline content.
                var doDownload = !String.IsNullOrEmpty(fileName) || _spConfiguration.ProofImageDownloadEnabled;

                return ControllerHelper.CacheFileToResponse(_fileCache, fileId, doDownload, fileName);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"GetProofImage(userId: {userId}, stateId: {stateId}, parameters: {parameters}) exception");
                // Logged and rethrown unchanged; unlike the hi-res path, no exception type is
                // mapped to a response here.
                throw;
            }
            finally
            {
                _logger.TraceExt($"GetProofImage(userId: {userId}, stateId: {stateId}, parameters: {parameters}) done");
            }
        }

        private Task<string> GetOrCreateProofRenderingTask(string userId, string stateId, string parameters, SpState state, string pageIndexes = null)
        {
            // Keyed like the hi-res task but with its own methodName, so proof and hi-res requests
            // with the same parameter text never share a task.
            var task = ControllerHelper.GetOrAddLongRunningTask(
                new { userId, stateId, parameters, methodName = "GetProofImage" },
                () => GetProofImageStorageId(userId, stateId, parameters, state, pageIndexes), _logger,
                _renderingTaskFactory);

            return task;
        }

        public async Task<string> GetProofImageStorageId(string userId, string stateId, string parameters, SpState state = null, string pageIndexes = null)
        {
            _logger.TraceExt($"GetProofImageStorageId({userId}, {stateId}, {parameters}) begin");
            string stateHashStr;
            try
            {
                // Get state hash to ensure, that fileId will be changed with any update of the state
                var stateExistsResult = await _statesService.StateExistsAsync(userId, stateId, true).ConfigureAwait(false);
                // States stored only temporarily by GetProofImages are not in the states service,
                // so their hash comes from the file-cache serializer.
                var stateHash = stateExistsResult.Exists
                    ? await _statesService.GetStateHashAsync(userId, stateId).ConfigureAwait(false)
                    : _fileCacheStateSerializer.GetStateHash(userId, stateId);

                stateHashStr = Md5Utils.CalculateMD5(stateHash);
            }
            catch (StateNotFoundException ex)
            {
                _logger.ErrorExt($"state not found userId: {userId} stateId: {stateId} parameters: {parameters}");
                // As for hi-res, a missing state gives a null id rather than an error.
                return null;
            }

            IEnumerable<int> surfaceIndexes = null;
            try
            {
                // Only product proofs carry page indexes. Parsed indexes become part of the
                // storage id and restrict which surfaces are rendered.
                if (pageIndexes != null)
                {
                    surfaceIndexes = ControllerParametersParser.ParsePageIndexes(pageIndexes);
                }
            }
            catch (FormatException ex)
            {
                // A malformed pageIndexes value becomes a 400 instead of a failed rendering task.
                throw ControllerHelper.CreateHttpResponseException(ex.Message, HttpStatusCode.BadRequest);
            }

            var storageId = _artifactsHelper.GetProofStorageId(userId, stateId, stateHashStr, parameters, surfaceIndexes);

            // A cache hit returns at once, before any parsing or state loading.
            if (_fileCache.FileExists(storageId))
            {
                _logger.TraceExt($"GetProofImageStorageId({userId}, {stateId}, {parameters}) found in cache storageId {storageId}. end");
                return storageId;
            }

            // Text the regex does not match skips rendering, and the id is still returned.
            var match = _proofImageParamsRegex.Match(parameters);
            if (match.Success)
            {
                int surfaceIndex = 0;
                int previewIndex = 0;
                Size? maxSize = null;
                ResizeMode? resizeMode = null;
                ResizeInterpolationMode? interpolationMode = null;

                // search for {surfaceIndex}_{previewMockupIndex}[{maxWidth}x{maxHeight}].resizeMode.format
                if (match.Groups[1].Success && match.Groups[4].Success && match.Groups[5].Success)
                {
                    surfaceIndex = int.Parse(match.Groups[1].Value);

                    if (match.Groups[3].Success)
                    {
                        previewIndex = int.Parse(match.Groups[3].Value);
                    }

                    // For "0_1[200x300].png" this gives w = 200 and h = 300, so maxSize is
                    // 200x300.
                    int w = int.Parse(match.Groups[4].Value);
                    int h = int.Parse(match.Groups[5].Value);

                    // "[0x0]" leaves maxSize null, meaning no size limit; "[200x0]", which
                    // CreateProofImageUrls builds when only MaxWidth is set, keeps a zero height.
                    if (w > 0 || h > 0)
                    {
                        maxSize = new Size(w, h);
                    }
                }
                // search for {surfaceIndex}_{previewMockupIndex}
                else if (match.Groups[8].Success)
                {
                    // Without brackets only the indexes are read: "-1_-1.pdf" gives surface -1,
                    // which later selects the whole-product proof.
                    surfaceIndex = int.Parse(match.Groups[8].Value);

                    if (match.Groups[10].Success)
                    {
                        previewIndex = int.Parse(match.Groups[10].Value);
                    }
                }

                // if resizeMode has been specified.
                if (match.Groups[6].Success)
                {
                    // Group 6 exists only in the bracketed form and group 11 only in the plain
                    // form, so at most one branch has words to parse.
                    resizeMode = ParseResizeMode<ResizeMode>(match.Groups[6], 0);
                    interpolationMode = ParseResizeMode<ResizeInterpolationMode>(match.Groups[6], 1);
                }
                else if (match.Groups[11].Success)
                {
                    resizeMode = ParseResizeMode<ResizeMode>(match.Groups[11], 0);
                    interpolationMode = ParseResizeMode<ResizeInterpolationMode>(match.Groups[11], 1);
                }

                // Tracks whether the state came from the caller; such a product is cloned before
                // rendering, while a state loaded here is used directly.
                var externalState = true;

                if (state == null)
                {
                    externalState = false;

                    try
                    {
                        // The temporary file-cache copy is tried first and the states service
                        // second. Only StateServiceException is translated into
                        // RenderingControllerException.
                        state = _fileCacheStateSerializer.Deserialize(userId, stateId, true);

                        if (state == null)
                        {
                            state = (await _statesService.LoadStateAsync(userId, stateId).ConfigureAwait(false)).State;
                        }
                    }
                    catch (StateServiceException ex)
                    {
                        _logger.ErrorExt(ex, ex.Message);
                        throw new RenderingControllerException(ex.Message, ex);
                    }
                }

                // A state without a product gets its id back with nothing written under it.
                if (state.Product == null)
                {
                    _logger.TraceExt($"GetProofImageStorageId({userId}, {stateId}, {parameters}) state.Product == null. storageId {storageId} end");
                    return storageId;
                }

                var product = await
                    _vdpService.GetCombinedVdpProductFromStateAsync(state).ConfigureAwait(false);

                if (externalState)
                {
                    product = (Product)product.Clone();
                }

                // Surface -1 renders every surface, or just those in pageIndexes, straight into
                // the cache stream for this storage id.
                if (surfaceIndex == -1)
                {
                    try
                    {
                        _fileCache.WriteToStream(storageId, stream =>
                        {
                            _productRenderer.RenderProof(stream, product, state.RenderingConfig, maxSize, resizeMode, interpolationMode?.ToModel(), surfaceIndexes);
                        }, false);
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        // An out-of-range index from the renderer becomes a 400 whose message is
                        // the name of the offending parameter.
                        throw ControllerHelper.CreateHttpResponseException(ex.ParamName, HttpStatusCode.BadRequest, ex);
                    }
                }
                else
                {
                    // An index past the surface list throws ArgumentOutOfRangeException from the
                    // list indexer; nothing here catches it.
                    var previewSourceSurface = product.Surfaces[surfaceIndex];
                    var proofImageRendering = state.RenderingConfig.GetSurfaceConfig(_mergeUtil, previewSourceSurface).ProofImage;

                    // The handler's cached surface is compared with the current one; only when
                    // they are equal is the process-wide memory cache used.
                    var previewSurface = _productHandler.GetCachedSurface(product, state.RenderingConfig, surfaceIndex);

                    if (previewSurface != null && previewSurface.Equals(previewSourceSurface))
                    {
                        var mc = System.Runtime.Caching.MemoryCache.Default;
                        // That cache is keyed by surface content and render settings rather than
                        // by state, so different states with the same surface can share one
                        // rendered file.
                        var previewCacheId = GetProofImageCacheId(previewSourceSurface, proofImageRendering, previewIndex, maxSize, resizeMode, interpolationMode);
                        var cachedStorageId = mc.Get(previewCacheId) as string;

                        if (cachedStorageId != null && _fileCache.FileExists(cachedStorageId))
                        {
                            // The earlier cached file is returned under its own id, which can
                            // differ from the id computed for this state.
                            storageId = cachedStorageId;
                        }
                        else
                        {
                            var generatedStorageId = await (_productRenderer as ProductRenderer).RenderProofImage(product, state.RenderingConfig,
                                surfaceIndex, previewIndex, maxSize, resizeMode, interpolationMode: interpolationMode?.ToModel());
                            if (generatedStorageId != null)
                            {
                                AddResultToFileCache(storageId, generatedStorageId);
                                // A default CacheItemPolicy sets no expiration, so entries stay
                                // until memory pressure evicts them or the process ends.
                                mc.Set(previewCacheId, storageId, new CacheItemPolicy());
                            }
                        }
                    }
                    else
                    {
                        // Surfaces that differ from the cached one render directly and are stored
                        // only under this state's id; renderer errors become a 500 with their
                        // message.
                        try
                        {
                            var generatedStorageId = await (_productRenderer as ProductRenderer).RenderProofImage(product, state.RenderingConfig,
                                surfaceIndex, previewIndex, maxSize, resizeMode, interpolationMode: interpolationMode?.ToModel());
                            if (generatedStorageId != null)
                            {
                                AddResultToFileCache(storageId, generatedStorageId);
                            }
                        }
                        catch (ProductRendererException ex)
                        {
                            _logger.ErrorExt(ex, $"GetProofImageStorageId({userId}, {stateId}, {parameters}) exception");
                            throw ControllerHelper.CreateHttpResponseException(ex.Message, HttpStatusCode.InternalServerError);
                        }
                    }
                }
            }
            _logger.TraceExt($"GetProofImageStorageId({userId}, {stateId}, {parameters}) storageId {storageId} end");
            return storageId;
        }

        private T? ParseResizeMode<T>(Group resizeGroup, int captureIndex) where T : struct
        {
            // With exactly two captures, index 0 is the resize mode and index 1 the interpolation
            // mode: for ".A.B", A and B. With one capture, or with three or more, Value holds the
            // last word and both enums are tried against it.
            var rawValue = (resizeGroup.Captures.Count == 2) ? resizeGroup.Captures[captureIndex].Value : resizeGroup.Value;

            T result;
            // Strips the leading dot and matches enum names ignoring case; Enum.TryParse also
            // takes numeric text. Text that matches nothing yields null.
            if (!String.IsNullOrEmpty(rawValue) && Enum.TryParse(rawValue.Substring(1), true, out result))
            {
                return result;
            }

            return null;
        }

        public string GetProofImageCacheId(Surface surface, ProofImageRendering proofImageRendering, int previewIndex = 0, Size? maxSize = null,
            ResizeMode? resizeMode = null, ResizeInterpolationMode? interpolationMode = null)
        {
            // The surface part comes from the product handler. Other parts are added only when
            // set, so previewIndex 1, a 200x300 size and resize mode M give
            // "proofImage_{surfaceId}_1[200x300].M".
            var cacheId = $"proofImage_{_productHandler.GetInitialSurfaceCacheId(surface, proofImageRendering)}_{previewIndex}";
            if (maxSize.HasValue)
            {
                cacheId += $"[{maxSize.Value.Width}x{maxSize.Value.Height}]";
            }

            if (resizeMode.HasValue)
            {
                cacheId += $".{resizeMode.Value}";
            }

            if (interpolationMode.HasValue)
            {
                cacheId += $".{interpolationMode.Value}";
            }

            return cacheId;
        }

        public static VdpOptions FromOptions(VdpOptions sourceVdpOptions, Dictionary<string, object> dataOptions)
        {
            // The given options object is changed and returned; a new one is made only when none
            // was sent.
            var result = sourceVdpOptions ?? new VdpOptions();
            if (dataOptions == null)
                return result;

            // Only applyDataToVariablesOnly is read. A null value is skipped, and a value
            // Convert.ToBoolean cannot read throws, for example the string "1".
            if (dataOptions.ContainsKey("applyDataToVariablesOnly") && dataOptions["applyDataToVariablesOnly"] != null)
                result.ApplyDataToVariablesOnly = global::System.Convert.ToBoolean(dataOptions["applyDataToVariablesOnly"]);

            return result;
        }

        private async Task<GetProofImagesResult> GetProofImages(RenderingData data)
        {
            // Capture HTTP context for async operation
            HttpContext httpContext = HttpContext.Current;
            string stateId = null;

            _logger.Info($"GetProofImages data.stateId {data.stateId} data.userId {data.userId} start");
            try
            {
                // Only preview and VDP options are merged; the proof flow has no hi-res options.
                data.PreviewOptions = PreviewOptions.FromOptions(data.PreviewOptions, data.options);
                data.VdpOptions = FromOptions(data.VdpOptions, data.options);

                var state = _stateSerializer.Deserialize<SpState>(data.serializedState);
                await ApplyStateVdpData(state, data).ConfigureAwait(false);


                // The state is stored under a temporary id by the next call; because stateId is
                // passed by ref, the URLs use whatever id the serializer leaves in it.
                var userId = data.userId ?? _spConfiguration.DefaultUserId;

                // Temporary store state on disk to be able to use temporary assets from state for Asset Converter
                _fileCacheStateSerializer.Serialize(userId, state, ref stateId);

                var product =
                   await
                       _vdpService.GetCombinedVdpProductFromStateAsync(state).ConfigureAwait(false);

                // The URLs point at GetProofImage with the temporary state id, which
                // GetProofImageStorageId later resolves through the file-cache serializer.
                var result = new GetProofImagesResult()
                {
                    proofImageUrls =
                        CreateProofImageUrls(httpContext, product, state.RenderingConfig, userId, stateId, data.PreviewOptions)
                };

                // Only proofs are pre-generated here; the hi-res flag is passed as false.
                var preGenerateProofImages = data.PreviewOptions?.PregeneratePreviewImages ?? false;
                if (preGenerateProofImages)
                {
                    PreGeneratePreviewImages(false, true, null, result.proofImageUrls, userId, stateId, state);
                }

                _logger.InfoExt("GetProofImages response: " + Environment.NewLine + JsonConvert.SerializeObject(result));

                return result;
            }
            catch (Exception ex)
            {
                _logger.ErrorExt($"GetProofImages failed. Error: '{ex.Message}'");
                throw;
            }
            finally
            {
                _logger.Info($"GetProofImages stateId {stateId} data.stateId {data.stateId} data.userId {data.userId} done");
            }
        }

        // Note: This method is internal to support integration unit testing
        internal IEnumerable<IEnumerable<string>> CreateProofImageUrls(HttpContext context, Product product, RenderingConfig renderConfig, string userId,
            string state, PreviewOptions previewOptions)
        {
            // Builds the nested URL lists; the resize and interpolation modes and the size end up
            // in each file name.
            ResizeMode? resizeMode = PreviewOptions.ConvertResizeMode(previewOptions.ResizeMode);
            ResizeInterpolationMode? interpolationMode = previewOptions.InterpolationMode;

            // A size is made if either bound is given and the missing one is 0: MaxWidth 200 with
            // no MaxHeight gives 200x0.
            var maxSize = previewOptions.MaxWidth != null || previewOptions.MaxHeight != null
                        ? new Size(previewOptions.MaxWidth ?? 0, previewOptions.MaxHeight ?? 0)
                        : (Size?)null;

            string applicationUrl = UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, context);
            var previewPdfs = new List<IEnumerable<string>>();

            // The whole-product proof comes first, as its own one-element list with indexes -1_-1.
            if (previewOptions.GenerateProductProof)
            {
                previewPdfs.Add(GetProductProofPdfUrl(userId, state, maxSize, resizeMode, interpolationMode, applicationUrl, previewOptions.ProductProofPageIndexes));
            }

            // Without an explicit surface list every surface gets previews, in index order.
            var indexes = GetProofUrlsSurfaceIndexes(previewOptions, product.Surfaces.Count);

            foreach (var i in indexes)
            {
                // Any requested index outside the product throws ArgumentOutOfRangeException
                // before its URLs are added.
                if (i < 0 || i >= product.Surfaces.Count)
                    throw new ArgumentOutOfRangeException(
                        "previewSurfaces",
                        "Invalid value in previewSurfaces parameter");

                var surface = product.Surfaces[i];

                // generate multiple previews urls
                IEnumerable<string> toAdd = GetSurfacePreviewUrls(userId, state, surface, i, renderConfig, maxSize, resizeMode, interpolationMode, applicationUrl);
                previewPdfs.Add(toAdd);

                // generate additional previews urls with higher image resolution if it was requested.
                if (previewOptions.GenerateLargePreviews)
                {
                    // Large previews use the configured bounds only when both are set; otherwise
                    // the surface's own width and height, rounded by Convert.ToInt32.
                    var largeMaxSize = (previewOptions.LargePreviewMaxWidth != null && previewOptions.LargePreviewMaxHeight != null)
                                     ? new Size(previewOptions.LargePreviewMaxWidth.Value, previewOptions.LargePreviewMaxHeight.Value)
                                     : new Size(global::System.Convert.ToInt32(surface.Width), global::System.Convert.ToInt32(surface.Height));

                    toAdd = GetSurfacePreviewUrls(userId, state, surface, i, renderConfig, largeMaxSize, resizeMode, interpolationMode, applicationUrl);
                    previewPdfs.Add(toAdd);
                }
            }


            // Two surfaces with both product proof and large previews enabled give five inner
            // lists: the product proof, then a normal and a large list per surface.
            return previewPdfs;
        }

        // Supports preview url, which displays all whole product in one document.
        private IEnumerable<string> GetProductProofPdfUrl(string userId, string stateId, Size? maxSize, ResizeMode? resizeMode, ResizeInterpolationMode? interpolationMode, string appUrl,
            string pageIndexes = null)
        {
            // The product proof is always PDF, whatever the surface configs say.
            var extension = ImageUtils.GetImageExtension(GraphicsMill.Codecs.FileFormat.Pdf);
            yield return BuildPreviewUrl(userId, stateId, -1, -1, maxSize, resizeMode, interpolationMode, extension, appUrl, pageIndexes);
        }

        private IEnumerable<string> GetSurfacePreviewUrls(string userId, string state, Surface surface, int surfaceIndex,
            RenderingConfig renderingConfig, Size? maxSize, ResizeMode? resizeMode, ResizeInterpolationMode? interpolationMode, string appUrl)
        {
            var extension = ImageUtils.GetImageExtension(renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage.FileFormat.Value);
            // A surface without preview mockups contributes an empty list.
            int previewMockupCount = surface.PreviewMockupsCount;

            for (int mockupIndex = 0; mockupIndex < previewMockupCount; mockupIndex++)
                yield return BuildPreviewUrl(userId, state, surfaceIndex, mockupIndex, maxSize, resizeMode, interpolationMode, extension, appUrl);
        }

        private string BuildPreviewUrl(string userId, string stateId, int surfaceIndex, int mockupIndex, Size? maxSize,
            ResizeMode? resizeMode, ResizeInterpolationMode? interpolationMode, string extension, string appUrl, string proofPageIndexes = null)
        {
            // For user u, state s, surface 0, mockup 1, size 200x300 and png, the file name is
            // "0_1[200x300].png" and the URL ends in "GetProofImage/u/s/0_1%5b200x300%5d.png".
            string resizeClause = maxSize.HasValue ? $"[{maxSize.Value.Width}x{maxSize.Value.Height}]" : "";
            string resizeModeClause = resizeMode.HasValue ? $".{resizeMode.Value}" : "";
            string interpolationModeClause = interpolationMode.HasValue ? $".{interpolationMode}" : string.Empty;
            string arguments = string.IsNullOrEmpty(proofPageIndexes) ? "" : $"?pageIndexes={proofPageIndexes}";
            string fileName = $"{surfaceIndex}_{mockupIndex}{resizeClause}{resizeModeClause}{interpolationModeClause}.{extension}";

            // The file name is URL-encoded because brackets would otherwise sit bare in the path;
            // page indexes follow as a query string.
            return $"{appUrl}/api/rendering/GetProofImage/{userId}/{stateId}/{HttpUtility.UrlEncode(fileName)}{arguments}";
        }

        private IEnumerable<int> GetProofUrlsSurfaceIndexes(PreviewOptions options, int surfaceCount)
        {
            // A null or empty list means all surfaces, 0 through surfaceCount - 1.
            return (options?.Surfaces == null || options.Surfaces.Length == 0)
                ? Enumerable.Range(0, surfaceCount)
                : options.Surfaces;
        }

        public async Task<HttpResponseMessage> GetThumbnail(string thumbnailCacheId)
        {
            // Looks up a thumbnail render task by cache id; without one the file is served
            // straight from the cache.
            var task = ControllerHelper.GetLongRunningTask(
                new { thumbnailCacheId, methodName = "RenderThumbnailToCache" });
            if (task != null)
            {
                await task.ConfigureAwait(false);

                // A faulted render is turned into a 500 whose text depends on the inner exception.
                if (task.IsFaulted)
                {
                    var aggException = task.Exception;
                    var message = $"thumbnailCacheId: {thumbnailCacheId}: ";
                    if (aggException != null)
                    {
                        if (aggException.InnerException is GraphicsMill.FontMissingException)
                            return ControllerHelper.ErrorMessageToResponse(
                                message + $"{aggException.InnerException.Message} is missing.",
                                HttpStatusCode.InternalServerError);

                        // Names every missing font with the right verb: one font gives "A is
                        // missing.", two give "A, B are missing."
                        var missingFontException = aggException.InnerException as MissingFontException;
                        if (missingFontException != null)
                        {
                            var missingFonts = missingFontException.MissingFonts;
                            return
                                ControllerHelper.ErrorMessageToResponse(
                                    message +
                                    $"{String.Join(", ", missingFonts)} {(missingFonts.Count() == 1 ? "is" : "are")} missing.",
                                    HttpStatusCode.InternalServerError);
                        }
                    }
                    return ControllerHelper.ErrorMessageToResponse(message + $"State preview error", HttpStatusCode.InternalServerError);
                }
            }

            // The same response helper as for PSD thumbnails, with no download flag or file name.
            return ControllerHelper.CacheFileToResponse(_fileCache, thumbnailCacheId);
        }

        private Task<GetThumbnailsResult> GetThumbnails(RenderingData data)
        {
            // All three keys are required even though PreviewOptions parses them later; each
            // missing key is a 400.
            if (data.options == null)
                throw ControllerHelper.CreateHttpResponseException("data.options cannot be null", HttpStatusCode.BadRequest, null);

            if (!data.options.ContainsKey("maxWidth"))
                throw ControllerHelper.CreateHttpResponseException("data.options.maxWidth not found", HttpStatusCode.BadRequest, null);

            if (!data.options.ContainsKey("maxHeight"))
                throw ControllerHelper.CreateHttpResponseException("data.options.maxHeight not found", HttpStatusCode.BadRequest, null);

            if (!data.options.ContainsKey("surfaceIndexes"))
                throw ControllerHelper.CreateHttpResponseException("data.options.surfaceIndexes not found", HttpStatusCode.BadRequest, null);

            if (data.serializedState == null)
                throw ControllerHelper.CreateHttpResponseException("serializedState cannot be null", HttpStatusCode.BadRequest, null);

            // Capture HTTP context for async operation
            HttpContext httpContext = HttpContext.Current;
            // The context is captured first because HttpContext.Current is not set inside the
            // started task.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    try
                    {
                        data.PreviewOptions = PreviewOptions.FromOptions(data.PreviewOptions, data.options);
                    }
                    catch (Exception)
                    {
                        throw new InvalidOperationException("Can not parse rendering options");
                    }

                    Size thumbnailSize;

                    // Both bounds must parse to values; unlike proof URLs, a partial size is
                    // rejected.
                    if (data.PreviewOptions.MaxWidth.HasValue && data.PreviewOptions.MaxHeight.HasValue)
                    {
                        thumbnailSize = new Size(data.PreviewOptions.MaxWidth.Value, data.PreviewOptions.MaxHeight.Value);
                    }
                    else
                    {
                        throw new InvalidOperationException("Can not parse maxWidth or maxHeight");
                    }

                    var state = _stateSerializer.Deserialize<SpState>(data.serializedState);

                    var surfaceIndexes = data.PreviewOptions.Surfaces;

                    string applicationUrl = UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, httpContext);

                    // Thumbnail URLs come from the rendering service for the deserialized product
                    // and the requested surfaces; no state is saved.
                    string[] thumbnailsUrls = _renderingService.CreateThumbnailUrls(state.Product, state.RenderingConfig, thumbnailSize, surfaceIndexes, applicationUrl);

                    return new GetThumbnailsResult()
                    {
                        thumbnailsUrls = thumbnailsUrls
                    };
                }
                catch (Exception ex)
                {
                    _logger.ErrorExt($"GetThumbnails failed. Error: '{ex.Message}'");
                    throw;
                }
            });
        }

        [HttpGet]
        [AcceptVerbs("GET")]
        [Route("GetPsdThumbnail/{psdThumbnailCacheId}", Name = "GetPsdThumbnail")]
        public Task<HttpResponseMessage> GetPsdThumbnail(string psdThumbnailCacheId)
        {
            // Only reads the cache; the file must have been written by GeneratePsdThumbnails
            // first.
            return Task.FromResult(ControllerHelper.CacheFileToResponse(_fileCache, psdThumbnailCacheId));
        }

        private async Task<GetPsdThumbnailsResult> GeneratePsdThumbnails(GetPsdThumbnailsData data)
        {
            // An empty name list or a width or height of zero or less is rejected with a 400
            // before any file is touched.
            if (data.psdTemplateNames == null || data.psdTemplateNames.Length == 0)
                throw ControllerHelper.CreateHttpResponseException("data.psdTemplateNames cannot be null or empty", HttpStatusCode.BadRequest, null);

            if (data.maxWidth <= 0)
                throw ControllerHelper.CreateHttpResponseException("data.maxWidth is out of the range of valid values", HttpStatusCode.BadRequest, null);

            if (data.maxHeight <= 0)
                throw ControllerHelper.CreateHttpResponseException("data.maxHeight is out of the range of valid values", HttpStatusCode.BadRequest, null);

            // Read before the first await, while HttpContext.Current is still set.
            string applicationUrl = UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, HttpContext.Current);

            try
            {
                string[] thumbnails = await CreatePsdThumbnailsUrls(data.psdTemplateNames, data.maxWidth, data.maxHeight, applicationUrl).ConfigureAwait(false);

                return new GetPsdThumbnailsResult()
                {
                    thumbnailsImageUrls = thumbnails
                };
            }
            catch (Exception ex)
            {
                _logger.ErrorExt($"GetPsdThumbnails failed. Error: '{ex.Message}'");
                throw;
            }
        }

        private async Task<string[]> CreatePsdThumbnailsUrls(string[] psdTemplateNames, int width, int height, string applicationUrl)
        {
            // Each template gets its own task, so all thumbnails are created concurrently.
            var tasks = new List<Task<string>>(psdTemplateNames.Length);
            foreach (var psdTemp in psdTemplateNames)
            {
                var templatePath = GetPsdTemplatePath(psdTemp);
                tasks.Add(CreatePsdThumbnailUrl(templatePath, width, height, applicationUrl));
            }

            // Task.WhenAll keeps the input order, so each URL lines up with its template name.
            return await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        private string GetPsdTemplatePath(string psdTemplateName)
        {
            // An empty DesignFolderPath means the process's current directory.
            var designFolder = Path.GetFullPath(string.IsNullOrEmpty(_spConfiguration.DesignFolderPath) ? "." : _spConfiguration.DesignFolderPath);
            var templatePath = Path.GetFullPath(Path.Combine(designFolder, psdTemplateName + ".psd"));
            var designFolderPrefix = designFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? designFolder
                : designFolder + Path.DirectorySeparatorChar;

            // The separator on the prefix stops a sibling folder from passing. With design folder
            // "D:\d", name "a" gives "D:\d\a.psd" and passes, while "..\x" gives "D:\x.psd" and
            // fails; the comparison ignores case.
            if (!templatePath.StartsWith(designFolderPrefix, StringComparison.OrdinalIgnoreCase))
                throw ControllerHelper.CreateHttpResponseException("data.psdTemplateNames contains an invalid template name", HttpStatusCode.BadRequest, null);

            return templatePath;
        }

        private async Task<string> CreatePsdThumbnailUrl(string templatePath, int width, int height, string applicationUrl)
        {
            string psdTemplateResultFile;

            // A PSD with a merged image is resized directly; any other file goes through the
            // rendering service as a product.
            if (IsPsdHasMergedImageFrame(templatePath))
            {
                psdTemplateResultFile = RenderTemplateThumbnail(templatePath, width, height);
            }
            else
            {
                psdTemplateResultFile = await _renderingService.RenderTemplateThumbnailByProduct(templatePath, width, height).ConfigureAwait(false);
            }

            // The result file name is URL-encoded because it can contain brackets.
            return $"{applicationUrl}/api/rendering/GetPsdThumbnail/{ HttpUtility.UrlEncode(psdTemplateResultFile) }";
        }

        internal string RenderTemplateThumbnail(string templatePath, int width, int height)
        {
            var template = new FileInfo(templatePath);
            // For template "card.psd" and 200x100 the name is "card_{checksum}[200x100]".
            string templateChecksum = Md5Utils.ComputeFileIdString(templatePath);
            var resultFileName = $"{Path.GetFileNameWithoutExtension(templatePath)}_{templateChecksum}[{width}x{height}]";

            var resizeOption = new ResizeOptions(_configuration, _imageParamsReader, template, new Size(width, height), resultFileName, _colorManagement);

            // The color converter comes from the global container, not from the constructor.
            var imageResizer = new ImageResizer(_configuration, _fileCache, _fontService, _externalConverter, _svgReaderFactory, Injector.Instance.Resolve<DesignAtoms.ColorManagement.IGmColorConverter>(), _colorManagement);
            // Blocks on the resize, so this synchronous branch holds its thread until the
            // thumbnail is written.
            return imageResizer.GetThumbnail(resizeOption).GetAwaiter().GetResult();
        }

        internal static bool IsPsdHasMergedImageFrame(string templatePath)
        {
            // Files that are not PSDs, or PSDs without a merged image frame, return false.
            if (GraphicsMill.Codecs.ImageReader.RecognizeFormat(templatePath) == GraphicsMill.Codecs.FileFormat.Psd)
            {
                using (var reader = new GraphicsMill.Codecs.Psd.PsdReader(templatePath))
                {
                    if (reader.MergedImageFrame != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private async Task<SaveProductResult> SaveProduct(RenderingData data)
        {
            try
            {
                // Options are merged and VDP data applied before the state is saved, so the saved
                // state holds the data.
                data.HiResOptions = HiResOptions.FromOptions(data.HiResOptions, data.options);
                data.VdpOptions = FromOptions(data.VdpOptions, data.options);

                var state = _stateSerializer.Deserialize<SpState>(data.serializedState);
                await ApplyStateVdpData(state, data).ConfigureAwait(false);

                var userId = data.userId ?? _spConfiguration.DefaultUserId;
                data.PreviewOptions = PreviewOptions.FromOptions(data.PreviewOptions, data.options);


                // Same overwrite rule as finishing, but read from OverwriteStateId.
                var overwriteStateId = data.PreviewOptions.OverwriteStateId;

                if (overwriteStateId != null)
                {
                    if (userId == _spConfiguration.DefaultUserId || userId == _spConfiguration.MasterUserId)
                    {
                        throw new ValidationException("overwriteStateId is disallowed for default and master users");
                    }
                }

                var stateId = await SaveState(userId, state, overwriteStateId).ConfigureAwait(false);

                // Here the resolved user id, including the default user, is used for the return
                // URL.
                return new SaveProductResult()
                {
                    stateId = stateId,
                    userId = userId,
                    returnToEditUrl = CreateReturnToEditUrl(stateId, HttpContext.Current, data.EditorUrl, userId),
                };
            }
            catch (Exception ex)
            {
                _logger.ErrorExt($"SaveProduct failed. Error: '{ex.Message}'");
                throw;
            }
        }

        private Task<string> SaveState(string userId, SpState state, string overwriteStateId = null)
        {
            // Every save gives the product a new GUID, overwriting whatever id the client sent.
            state.Product.Id = Guid.NewGuid().ToString();

            // The configured flag decides whether the states service saves synchronously; the
            // returned id is the saved state's id.
            return _statesService.SaveStateAsync(userId, state, overwriteStateId, _spConfiguration.SaveStatesSynchronously);
        }

        private static string CreateReturnToEditUrl(string stateId, HttpContext httpContext, string editorUrl, string userId)
        {
            _logger.TraceExt($"CreateReturnToEditUrl Page stateId {stateId} userId {userId} editorUrl '{editorUrl}' userAgent: '{httpContext?.Request.UserAgent}' referrer: '{httpContext?.Request.UrlReferrer}' ");
            // Without an editor URL the result is the relative "/?state={id}".
            if (!string.IsNullOrEmpty(editorUrl))
            {
                return CreateReturnToEditUrlFromEditorUrl(stateId, httpContext, new Uri(editorUrl), userId);
            }

            return "/?state=" + stateId;
        }

        private static string CreateReturnToEditUrlFromEditorUrl(string stateId, HttpContext httpContext, Uri editorUrl, string userId)
        {
            _logger.TraceExt($"CreateReturnToEditUrl(stateId: {stateId}, userId: {userId}, editorUrl: {editorUrl})");
            var uri = editorUrl;
            var queryParams = HttpUtility.ParseQueryString(uri.Query);
            // Any of these parameters marks the URL as a product page; all that are present are
            // removed so the saved state replaces them.
            var productQueryParams = new[] {
                "design",
                "design_page2",
                "designFolder",
                "mockup",
                "mockup_page2",
                "mockupFolder",
                "previewMockup",
                "previewMockup_page2",
                "previewMockupFolder",
                "surfaces",
                "state",
            };

            bool productInfo = false;
            foreach (string productQueryParam in productQueryParams)
            {
                if (queryParams[productQueryParam] != null)
                {
                    queryParams.Remove(productQueryParam);
                    productInfo = true;
                }
            }

            // Only when no product parameter was found does an iframeapi flag of true, in any
            // letter case, make the page supported; it is then removed.
            if (!productInfo && string.Equals(queryParams["iframeapi"], "true", StringComparison.InvariantCultureIgnoreCase)) //iframeApi can be "true", "True" or "TRUE" 
            {
                queryParams.Remove("iframeapi");
                productInfo = true;
            }

            if (!productInfo)
            {
                _logger.WarnExt($"CreateReturnToEditUrl Page is unsupported editorUrl: '{editorUrl}' userAgent: '{httpContext?.Request.UserAgent}' ");
                // Unsupported pages get this literal text in place of a URL.
                return "Page is unsupported";
            }

            queryParams["state"] = stateId;

            // An empty user id removes any userId already in the URL, so the link never points at
            // a stale user.
            if (!string.IsNullOrEmpty(userId))
            {
                queryParams["userId"] = userId;
            }
            else
            {
                queryParams.Remove("userId");
            }

            // The original query is escaped and swapped for the rebuilt one, ignoring case: a
            // query "?design=a&x=1" with state S and user u becomes "?x=1&state=S&userId=u".
            var regex = new Regex(Regex.Escape(uri.Query), RegexOptions.IgnoreCase);
            return regex.Replace(uri.AbsoluteUri, "?" + queryParams);
        }
    }
}
