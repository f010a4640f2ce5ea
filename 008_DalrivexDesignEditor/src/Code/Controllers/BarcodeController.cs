/*
 * Exposes barcode creation and validation as HTTP POST actions that pass the request's BarcodeData
 * to the injected IBarcodeService and return the result as a camelCase JSON string. The four QR
 * actions forward identical arguments and differ only in route, all passing the QR code name.
 * CreateForBarcode first requires a barcode format and passes the barcode name instead. Every
 * action returns through Serialize, so all responses from this controller share one JSON casing.
 */
using System.Net;
using System.Web.Http;
using Dalrivex.DesignEditor.Code.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [ApiKeyAuthorizationFilter(false)]
    [AwaitInitializationActionFilter]
    public class BarcodeController : ApiController
    {
        /// <summary>
        /// Passed as the last argument of GetBarcodeMetadata; the constant chosen is the only
        /// difference between the QR actions and CreateForBarcode.
        /// </summary>
        private const string _qrCodeName = "QR code";
        private const string _barcodeName = "Barcode";

        private readonly IBarcodeService _barcodeService;

        public BarcodeController(IBarcodeService barcodeService)
        {
            _barcodeService = barcodeService;
        }

        [HttpPost]
        public string CreateForVCard(BarcodeData barcode, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            // QR actions need no format check; when the request omits them, stubText defaults to
            // "Sample" and stubPostScriptName to null.
            return Serialize(_barcodeService.GetBarcodeMetadata(barcode, dpi, size, stubText, stubPostScriptName,
                _qrCodeName));
        }

        [HttpPost]
        public string CreateForUrl(BarcodeData barcode, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            return Serialize(_barcodeService.GetBarcodeMetadata(barcode, dpi, size, stubText, stubPostScriptName,
                _qrCodeName));
        }

        [HttpPost]
        public string CreateForData(BarcodeData barcode, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            return Serialize(_barcodeService.GetBarcodeMetadata(barcode, dpi, size, stubText, stubPostScriptName,
                _qrCodeName));
        }

        [HttpPost]
        public string CreateForPhone(BarcodeData barcode, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            return Serialize(_barcodeService.GetBarcodeMetadata(barcode, dpi, size, stubText, stubPostScriptName,
                _qrCodeName));
        }

        [HttpPost]
        public string CreateForBarcode(BarcodeData barcode, float dpi, int size, string stubText = "Sample", string stubPostScriptName = null)
        {
            // A missing format is rejected with 400 Bad Request before the service is called.
            if (barcode.BarcodeFormat == null)
            {
                throw ControllerHelper.CreateHttpResponseException("Parameter: \"bar code format\"", HttpStatusCode.BadRequest);
            }

            return Serialize(_barcodeService.GetBarcodeMetadata(barcode, dpi, size, stubText, stubPostScriptName,
            _barcodeName));
        }

        [HttpPost]
        public string ValidateBarcodeContent(BarcodeData barcode)
        {
            return Serialize(_barcodeService.ValidateBarcodeContentData(barcode));
        }

        private string Serialize(object objectForSerialize)
        {
            // CamelCasePropertyNamesContractResolver writes a property named IsValid as isValid,
            // so clients read lower-camel keys.
            return JsonConvert.SerializeObject(objectForSerialize, new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
