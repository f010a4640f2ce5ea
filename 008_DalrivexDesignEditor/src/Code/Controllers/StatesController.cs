/*
 * Exposes a user's saved design states over Web API: existence checks, paged listing, reading the
 * product model, tags and variable items, patching, deleting, copying, uploading, downloading and
 * building a VDP-processed copy. Most actions check or load a state through IStatesService keyed
 * by userId and stateId, while listing goes through IStatesInfoService. PostState branches on the
 * request body, treating multipart content as an uploaded state file and anything else as JSON
 * copy parameters. The load-based actions log exceptions through NLog and rethrow them, so the
 * framework still builds the failure response.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Autofac.Integration.WebApi;
using Dalrivex.DesignAtoms.Exceptions.StateService;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Modification;
using Dalrivex.DesignAtoms.Modification.Data;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Deserialization;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.StateManagement.Model;
using Newtonsoft.Json;
using NLog;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter(true)]
    [AwaitInitializationActionFilter]
    public class StatesController : ApiController
    {
        private readonly NLog.Logger _logger = LogManager.GetLogger("StatesController");

        private readonly IStatesService _statesService;
        private readonly IStatesInfoService _statesInfoService;
        private readonly IFileCache _fileCache;
        private readonly IVdpService _vdpService;
        private readonly IStateFileSerializer _stateFileSerializer;
        private readonly ISpConfiguration _spConfiguration;
        private readonly IUserDataPathResolver _userDataPathResolver;
        private readonly VariableItemsHandler _variableItemsHandler;

        public StatesController(IStatesService statesService, IStatesInfoService statesInfoService, IFileCache fileCache,
            IVdpService vdpService, IStateFileSerializer stateFileSerializer, IUserDataPathResolver userDataPathResolver,
            ISpConfiguration spConfiguration, VariableItemsHandler variableItemsHandler) {

            _statesService = statesService;
            _statesInfoService = statesInfoService;
            _fileCache = fileCache;
            _vdpService = vdpService;
            _stateFileSerializer = stateFileSerializer;
            _spConfiguration = spConfiguration;
            _userDataPathResolver = userDataPathResolver;
            _variableItemsHandler = variableItemsHandler;
        }

        [HttpPatch]
        public async Task<IHttpActionResult> Patch(string userId, string stateId, [FromBody] IStatePatchCommand command) {

            // A missing body leaves command null, answered with 400 before any storage access.
            if (command == null)
            {
                return BadRequest("State patch command must be passed in the body of the request.");
            }

            // Existence is checked first so an unknown state gets 404 instead of reaching the
            // load.
            if (!(await _statesService.StateExistsAsync(userId, stateId, true).ConfigureAwait(false)).Exists)
            {
                return NotFound();
            }

            try
            {
                // Load, patch and save run in this order on one in-memory state; if Patch throws,
                // SaveStateAsync is never reached and the stored state stays as it was.
                var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);

                _logger.InfoExt($"Patch state! userId = {userId}, stateId = {stateId}", "Patch");
                await command.Patch(state, _fileCache).ConfigureAwait(false);
                await _statesService.SaveStateAsync(userId, state, stateId, true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in StateController.Patch: {ex.Message}", "Patch");
                throw;
            }


            // Success returns 204 with no body.
            return this.StatusCode(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public StateInfo[] GetStates(string userId, bool extendedStateInfo = true, int? page = null, int? items = null) {

            var statesInfoResult = _statesInfoService.GetStatesInfo(userId, extendedStateInfo, page, items);

            // Paging headers are added only when both page and items are given and a current
            // HttpContext exists. For example, page=2&items=10 adds TotalPages and TotalItems from
            // the service result, while a request without paging gets only the array.
            if (HttpContext.Current != null && page != null && items != null)
            {
                HttpContext.Current.Response.Headers.Add("TotalPages", statesInfoResult.PageCount.ToString());
                HttpContext.Current.Response.Headers.Add("TotalItems", statesInfoResult.ItemsCount.ToString());
            }

            return statesInfoResult.StatesInfo;
        }

        [HttpGet]
        [Route("api/users/{userId}/states/{stateId}/model")]
        public async Task<HttpResponseMessage> GetModel(string userId, string stateId) {

            _logger.TraceExt($"Get model for state {stateId}, userId = {userId}.", "GetModel");

            try
            {
                var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);

                // Only state.Product is serialized, not the rest of the loaded state.
                return ControllerHelper.ToJsonResponse(state.Product);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in GetModel: {ex.Message}", "GetModel");
                throw;
            }

        }

        [HttpDelete]
        public async Task<bool> Delete(string userId, string stateId, [FromBody] string data) {
            _logger.InfoExt($"Delete state! userId = {userId}, stateId = {stateId}", "Delete");

            // The service's boolean result becomes the response body.
            return await _statesService.DeleteStateAsync(userId, stateId).ConfigureAwait(false);
        }

        [HttpPost]
        public async Task<HttpResponseMessage> PostState(string userId, string stateId = null) {

            // userId is required for both upload and copy. stateId is checked only on the copy
            // path, because an upload may leave it null and take the id returned by
            // SaveStateFromStreamAsync.
            if (string.IsNullOrWhiteSpace(userId))
            {
                return ControllerHelper.ErrorMessageToResponse("UserId is empty.", HttpStatusCode.BadRequest);
            }

            var requestContent = Request.Content;

            if (requestContent.IsMimeMultipartContent())
            {
                var provider = new MultipartMemoryStreamProvider();
                await requestContent.ReadAsMultipartAsync(provider).ConfigureAwait(false);
                // Only the first multipart section is used as the state file; any further parts
                // are ignored.
                var file = provider.Contents.FirstOrDefault();

                if (file == null)
                {
                    return ControllerHelper.ErrorMessageToResponse("File is empty.", HttpStatusCode.BadRequest);
                }

                return await UploadState(userId, stateId, file).ConfigureAwait(false);
            }


            if (string.IsNullOrWhiteSpace(stateId))
            {
                return ControllerHelper.ErrorMessageToResponse("StateId is empty.", HttpStatusCode.BadRequest);
            }
            
            var content = await requestContent.ReadAsStringAsync().ConfigureAwait(false);
            // The non-multipart body is JSON for DtoCopyStateParams, with the source state in
            // CopyFrom and the Overwrite flag.
            var dtoCopyStateParams = JsonConvert.DeserializeObject<DtoCopyStateParams>(content);

            // Copying a state onto itself is rejected with 400. For example, userId u1 and stateId
            // s1 with CopyFrom {UserId u1, StateId s1} stops here.
            if ((userId == dtoCopyStateParams.CopyFrom.UserId) && (stateId == dtoCopyStateParams.CopyFrom.StateId))
            {
                return ControllerHelper.ErrorMessageToResponse("Source file is equal destination file.",HttpStatusCode.BadRequest);
            }
            
            try
            {
                await CopyState(userId, stateId, dtoCopyStateParams).ConfigureAwait(false);
            }
            catch (StateCopyException ex)
            {
                return ControllerHelper.ErrorMessageToResponse(ex.Message, HttpStatusCode.Conflict);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }
        
        private async Task CopyState(string userId, string stateId, DtoCopyStateParams dtoCopyStateParams)
        {
            // Null source ids fall back to the destination ids, so CopyFrom may name just a user
            // or just a state. For example, CopyFrom {UserId u2} with stateId s1 copies u2/s1 to
            // userId/s1.
            string sourceUserId = dtoCopyStateParams.CopyFrom.UserId ?? userId;
            string sourceStateId = dtoCopyStateParams.CopyFrom.StateId ?? stateId;
            var overwrite = dtoCopyStateParams.Overwrite;
            if (!(await _statesService.StateExistsAsync(sourceUserId, sourceStateId, true).ConfigureAwait(false)).Exists)
            {
                throw ControllerHelper.CreateHttpResponseException($"Source file \"{sourceStateId}\" not found!", HttpStatusCode.NotFound);
            }

            // On the PostState path stateId is never blank, so stateIdWithPostfix equals stateId;
            // sourceStateId is used only when stateId is null.
            var stateIdWithPostfix = stateId ?? sourceStateId;

            var destinationExists = (await _statesService.StateExistsAsync(userId, stateIdWithPostfix, true).ConfigureAwait(false)).Exists;

            // Without Overwrite an existing destination is refused; with Overwrite the flag is
            // passed on to CopyStateAsync, which handles the replacement.
            if (!dtoCopyStateParams.Overwrite && destinationExists)
            {
                throw ControllerHelper.CreateHttpResponseException($"The state \"{stateId}\" already exists.", HttpStatusCode.BadRequest);
            }

            _logger.InfoExt($"Copy state from sourceUserId = {sourceUserId}, sourceStateId = {sourceStateId}, to userId = {userId}, with stateId = {stateId}, overwrite = {overwrite}", "CopyState");

            await _statesService.CopyStateAsync(sourceUserId, sourceStateId, userId, stateId, overwrite).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> UploadState(string userId, string stateId, HttpContent file) {

            _logger.InfoExt($"Upload state to user {userId} with stateId = '{stateId}' started", "UploadState");

            // The using block disposes the part stream after saving and also on the empty-content
            // early return.
            using (var stream = await file.ReadAsStreamAsync().ConfigureAwait(false))
            {
                // A zero-length part is rejected with 400 before anything is saved.
                if (stream.Length == 0)
                {
                    return ControllerHelper.ErrorMessageToResponse("Content is empty.", HttpStatusCode.BadRequest);
                }

                // The returned id replaces the requested one, so even a null stateId yields the id
                // actually stored, and that id is sent back as JSON.
                stateId = await _statesService.SaveStateFromStreamAsync(userId, stateId, stream, false).ConfigureAwait(false);

                _logger.InfoExt($"State {stateId} uploading completed successfully", "UploadState");

                return ControllerHelper.ToJsonResponse(stateId);
            }
        }

        [HttpGet]
        public async Task<HttpResponseMessage> DownloadState(string userId, string stateId) {

            // A missing state is logged and raised as 404 before any stream is opened.
            if (!(await _statesService.StateExistsAsync(userId, stateId, false).ConfigureAwait(false)).Exists)
            {
                _logger.ErrorExt($"State file {stateId} not found, userId = {userId}.", "DownloadState");
                throw ControllerHelper.CreateHttpResponseException("File not found!", HttpStatusCode.NotFound);
            }

            var stream = await _statesService.GetStateStreamAsync(userId, stateId).ConfigureAwait(false);

            // The download name is the state id with a .st extension, while the MIME type is
            // looked up from stateId itself.
            var fileName = $"{stateId}.st";

            _logger.InfoExt($"Sending state stream. State {stateId} from user {userId}", "DownloadState");

            // The state stream is handed to the response and is not disposed in this method.
            return ControllerHelper.StreamToResponse(stream, MimeMapping.GetMimeMapping(stateId), fileName);
        }

        [HttpPost]
        [Route("api/users/{userId}/states/vdp/{stateId}")]
        public async Task<IHttpActionResult> CreateVdpState(string userId, string stateId, [FromBody] string request) {

            try
            {
                var fileName = $"{stateId}.st";

                var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);

                var dataSet = new DataSet();

                // The result is a new SpState built from the loaded product, with the rendering
                // config copied over; no other part of the loaded state is carried into it.
                var resultState = new SpState(state.Product) { RenderingConfig = state.RenderingConfig };

                var publicGalleryFolderPath = _spConfiguration.PublicGalleryFolderPath;
                var userGalleryFolderPath = _userDataPathResolver.GetImageFolderPath(userId);

                // VDP processing runs on resultState with a freshly created DataSet, the flag true
                // and a null final argument.
                await _vdpService.ApplyStateVdpData(resultState, true, dataSet, null).ConfigureAwait(false);

                // The state is serialized into memory and rewound to position 0 so StreamResult
                // sends it from the start; without the Seek the stream would be read from its end
                // and the body would be empty.
                var stream = new MemoryStream();
                _stateFileSerializer.Serialize(resultState, stream);
                stream.Seek(0, SeekOrigin.Begin);

                return new StreamResult(stream, MimeMapping.GetMimeMapping(stateId), fileName);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in CreateVdpState: {ex.Message}", "CreateVdpState");
                throw;
            }

        }

        [HttpGet]
        [Route("api/users/{userId}/states/{stateId}/tags")]
        public async Task<HttpResponseMessage> GetTags(string userId, string stateId) {

            _logger.TraceExt($"Get tags for state {stateId}, userId = {userId}.", "GetTags");

            try
            {
                var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);

                // Only the tag stored under ModelComponent.UserTagKey is returned; a product
                // without that key yields JSON null rather than an error.
                var tags = state.Product.Tags.ContainsKey(ModelComponent.UserTagKey) ? state.Product.Tags[ModelComponent.UserTagKey] : null;

                return ControllerHelper.ToJsonResponse(tags);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in GetTags: {ex.Message}", "GetTags");
                throw;
            }
        }

        [HttpGet]
        [Route("api/users/{userId}/states/{stateId}/variables")]
        public async Task<HttpResponseMessage> GetVariables(string userId, string stateId) {

            _logger.TraceExt($"Get variables for state {stateId}, userId = {userId}.", "GetVariables");

            try
            {
                var state = await _statesService.LoadStateAsync(userId, stateId, false).ConfigureAwait(false);

                // All items of the product are collected and passed to
                // VariableItemsHandler.GetVariableItems, whose result is serialized as the
                // response.
                return ControllerHelper.ToJsonResponse(_variableItemsHandler.GetVariableItems(state.Product.GetAllItems()));
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, $"Exception in GetVariables: {ex.Message}", "GetVariables");
                throw;
            }
        }

        [HttpHead]
        public async Task<HttpResponseMessage> CheckState(string userId, string stateId) {

            // HEAD replies carry only a status: 400 for a blank id, otherwise 200 or 404 from
            // StateExistsAsync.
            if (string.IsNullOrWhiteSpace(userId))
            {
                return ControllerHelper.ErrorMessageToResponse("UserId is empty.", HttpStatusCode.BadRequest);
            }

            if (string.IsNullOrWhiteSpace(stateId))
            {
                return ControllerHelper.ErrorMessageToResponse("StateId is empty.", HttpStatusCode.BadRequest);
            }

            return (await _statesService.StateExistsAsync(userId, stateId, true).ConfigureAwait(false)).Exists
                ? new HttpResponseMessage(HttpStatusCode.OK)
                : new HttpResponseMessage(HttpStatusCode.NotFound);
        }
    }
}
