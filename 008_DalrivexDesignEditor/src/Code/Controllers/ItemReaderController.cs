/*
 * Returns the JSON of one design item taken from a product definition. The request holds a product
 * definition, an optional user, and a target made of a surface index and an item name. The
 * definition is converted into editor data through the product definitions service, then the
 * surface and the item are looked up and the item is serialized with the product and color
 * converters. Every failure, including the 400s raised for missing pieces, goes through the
 * exception handler and comes back as a JSON error response.
 */
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.Serialization;
using Dalrivex.DesignAtoms.Serialization;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Dalrivex.DesignAtoms.Model.Items;
using System.Web;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignEditor.Code.Filters;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter]
    public class ItemReaderController : ApiController
    {
        private readonly NLog.Logger _logger = NLog.LogManager.GetLogger("ItemReaderController");
        private readonly ISpConfiguration _spConfiguration;
        private readonly ProductDefinitionsService _productDefinitionsService;
        private readonly WebApiExceptionHandler _webApiExceptionHandler;
        private readonly ProductJsonConverter _productConverter;
        private readonly ColorConverter _colorConverter;

        public ItemReaderController(ISpConfiguration spConfiguration, ProductDefinitionsService productDefinitionsService, WebApiExceptionHandler webApiExceptionHandler,
        ProductJsonConverter productConverter, ColorConverter colorConverter)
        {
            _spConfiguration = spConfiguration;
            _productDefinitionsService = productDefinitionsService;
            _webApiExceptionHandler = webApiExceptionHandler;
            _productConverter = productConverter;
            _colorConverter = colorConverter;
        }

        [HttpPost]
        public async Task<HttpResponseMessage> Post(ItemReaderRequest request)
        {
            try
            {
                // Both the definition and the target are required; thanks to the null-conditional,
                // a null request body fails this same check.
                if (request?.ProductDefinition == null ||
                    request.Target == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Request must not be empty", HttpStatusCode.BadRequest);
                }

                // A missing UserId falls back to the configured default user for the conversion.
                string userId = request.UserId ?? _spConfiguration.DefaultUserId;
                var editorInitData = await _productDefinitionsService.ConvertToEditorInitData(request.ProductDefinition, userId, HttpContext.Current).ConfigureAwait(false);

                if (editorInitData == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Invalid ProductDefinition", HttpStatusCode.BadRequest);
                }

                var product = editorInitData.Product;

                if (product == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Invalid ProductDefinition", HttpStatusCode.BadRequest);
                }

                // Surface is a zero-based index; any value out of range, negatives included, gives
                // null from ElementAtOrDefault and then a 400.
                var surface = product.Surfaces.ElementAtOrDefault(request.Target.Surface);
                if (surface == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Target surface not found", HttpStatusCode.BadRequest);
                }

                // Children of group items are not searched; among the rest, the first item whose
                // name matches exactly is used, so duplicate names resolve to the earliest one.
                var item = surface.GetAllItems(new DesignAtoms.Model.GetAllItemsOptions() { IncludeGroupItemChildren = false }).FirstOrDefault(i => i.Name == request.Target.Item);

                if (item == null)
                {
                    throw ControllerHelper.CreateHttpResponseException("Target item not found", HttpStatusCode.BadRequest);
                }

                // To avoid circular references
                item.ParentContainer = null;
                
                var body = JsonConvert.SerializeObject(item, new JsonConverter[] { _productConverter, _colorConverter });

                return ControllerHelper.StringToJsonResponse(body);
            }
            catch (Exception e)
            {
                // This catch also receives the HttpResponseExceptions thrown above, so the same
                // handler turns those into responses.
                var response = _webApiExceptionHandler.WebApiExceptionToJsonResponse(e, null, "Exception in GeneratePreview");
                // The error body is read synchronously with .Result, so the log line carries the
                // same JSON the client receives.
                _logger.Error(e, $"Exception in ItemReaderController, {response.Content.ReadAsStringAsync().Result}");
                
                return response;
            }

        }

        /// <summary>
        /// Surface is a zero-based index into the product's surfaces, and Item is compared with
        /// each item's Name.
        /// </summary>
        public class ItemReaderTarget
        {
            public int Surface { get; set; }
            public string Item { get; set; }
        }

        public class ItemReaderRequest
        {
            /// <summary>
            /// The product definition is read by its own converter when the request body is
            /// deserialized.
            /// </summary>
            [JsonConverter(typeof(ProductDefinitionItemConverter))]
            public ProductDefinitionsItem ProductDefinition { get; set; }
            public string UserId { get; set; }
            public ItemReaderTarget Target { get; set; }
        }
    }
}
