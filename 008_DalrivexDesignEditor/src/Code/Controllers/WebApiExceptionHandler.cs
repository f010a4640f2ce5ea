/*
 * Converts exceptions raised in Web API actions into JSON HTTP responses whose body is a list of
 * error objects with Message and ErrorLevel keys. WebApiExceptionToJsonResponse picks a formatter
 * by exception type, then replaces the status code with the caller's value and echoes optional
 * client data as an X-ClientData header. The injected configuration, file cache, logger and color
 * management are used only to build the serializer for that header.
 * HandleTemplateConvertorException is a separate public entry point that returns a flat list of
 * message strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration.Exceptions;
using static Dalrivex.DesignAtoms.Convert.TemplateConfig;
using JsonSerializer = Dalrivex.DesignAtoms.Storage.JsonSerializer;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class WebApiExceptionHandler
    {
        private readonly IConfiguration _configuration;
        private readonly IFileCache _fileCache;
        private readonly IColorManagement _colorManagement;
        private readonly ILogger _ccLogger;

        public WebApiExceptionHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement, ILogger ccLogger)
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _ccLogger = ccLogger;
        }

        /// <summary>
        /// Type checks run in order and the first match wins. Any exception not listed falls
        /// through to HandleGeneralException, which does not include the exception's own message.
        /// </summary>
        public HttpResponseMessage WebApiExceptionToJsonResponse(Exception exception, object clientData, string generalExceptionLogMessage, HttpStatusCode statusCode = HttpStatusCode.InternalServerError)
        {
            HttpResponseMessage response;
            if (exception is ControllerHelper.CcHttpResponseException cce)
            {
                response = HandleCcHttpResponseException(cce);
            }

            else if (exception is ItemsDataValidationException idve)
            {
                response = HandleItemsDataValidationException(idve);
            }
            else if (exception is VdpProductBuilderException vdpe)
            {
                response = HandleVdpProductBuilderException(vdpe);
            }

            else if (exception is ImageDownloadException ide)
            {
                response = HandleImageDownloadException(ide);
            }

            else
            {
                response = HandleGeneralException(exception);
            }

            // Whatever status the formatter's response carried is replaced here, so every
            // exception type gets the caller's code, which defaults to 500.
            response.StatusCode = statusCode;
            if (clientData != null)
            {
                var jsonSerializer = new JsonSerializer(_configuration,
                    _fileCache, _ccLogger, _colorManagement);

                var clientDataJson = jsonSerializer.Serialize(clientData);
                response.Headers.Add("X-ClientData", clientDataJson);
            }
            
            return response;
        }

        /// <summary>
        /// Collects readable messages from the aggregated inner exceptions. Inner exceptions of any
        /// other type add nothing, so the result can be an empty list, which is still returned with
        /// status 500.
        /// </summary>
        public HttpResponseMessage HandleTemplateConvertorException(
            TemplateConvertorException templateConvertorException)
        {
            var messages = new List<string>();

            foreach (var ex in templateConvertorException.InnerExceptions)
            {
                if (ex is TemplateParserFrameException)
                {
                    // A parser frame failure is reported only when its inner exception is one of
                    // the five listed types; other causes are dropped.
                    var inner = ex.InnerException; 

                    if (inner is MarkerArgumentOutOfRangeException
                        || inner is BlendModeNotSupportedException
                        || inner is LicenseException
                        || inner is ImageNotFoundException
                        || inner is IdmlLinkMissingException)
                    {
                        messages.Add(inner.Message);
                    }
                }

                if (ex is MissingFontException missingFontEx)
                {
                    var fonts = missingFontEx.MissingFonts.ToArray();
                    // The wording depends on the count; for example, fonts "A" and "B" give "The
                    // following product fonts are missing: A, B.", while a single font uses the
                    // singular sentence.
                    var message = fonts.Length > 1 ? String.Format("The following product fonts are missing: {0}.", String.Join(", ", fonts)) : String.Format("The following product font is missing: {0}.", fonts.First());

                    messages.Add(message);
                }
            }

            return ControllerHelper.ToJsonResponse(messages, HttpStatusCode.InternalServerError);
        }

        private HttpResponseMessage HandleImageDownloadException(ImageDownloadException imageDownloadException)
        {
            return ControllerHelper.ToJsonResponse(
                new List<object>()
                {
                    new Dictionary<string, object>()
                    {
                        // The failing Url is reported, with ErrorLevel "server" marking it as a
                        // server-side failure rather than a problem in one item.
                        ["Message"] = "Image not found: " + imageDownloadException.Url,
                        ["ErrorLevel"] = "server"
                    }
                });
        }

        private HttpResponseMessage HandleVdpProductBuilderException(VdpProductBuilderException vdpProductBuilderException)
        {
            return ControllerHelper.ToJsonResponse(
                new List<object>()
                {
                    new Dictionary<string, object>()
                    {
                        ["Message"] = vdpProductBuilderException.Message,
                        ["ErrorLevel"] = "server"
                    }
                });
        }

        private HttpResponseMessage HandleGeneralException(Exception exception)
        {
            return ControllerHelper.ToJsonResponse(
                new List<object>()
                {
                    new Dictionary<string, object>()
                    {
                        ["Message"] = "Internal server error",
                        ["ErrorLevel"] = "unexpected"
                    }
                });
        }

        private HttpResponseMessage HandleCcHttpResponseException(ControllerHelper.CcHttpResponseException ccHttpResponseException )
        {
            return ControllerHelper.ToJsonResponse(
                new List<object>()
                {
                    new Dictionary<string, object>()
                    {
                        // The message comes from the reason phrase of the response the exception
                        // carries, not from the exception's Message.
                        ["Message"] = ccHttpResponseException.Response.ReasonPhrase,
                        ["ErrorLevel"] = "server"
                    }
                });
            
        }

        /// <summary>
        /// Returns one error object for each validation result with Error set; results that passed
        /// are skipped. An empty list is returned if no result has Error set.
        /// </summary>
        private HttpResponseMessage HandleItemsDataValidationException(ItemsDataValidationException itemsDataValidationException)
        {
            var errorObjects = new List<object>();
            foreach (var ivr in itemsDataValidationException.ValidationResults)
            {
                if (ivr.Error)
                {
                    var errorObject = new Dictionary<string, object>()
                    {
                        ["Message"] = ivr.ErrorMessage,
                        ["ErrorLevel"] = "item"
                    };

                    // These subtype checks are independent ifs, so a result matching several types
                    // gets all their keys; if more than one sets ErrorType, the later check wins.
                    if (ivr is ItemDataValidationResult idvr)
                    {
                        errorObject["ItemName"] = idvr.ItemName;
                        errorObject["ItemVariableType"] = idvr.ItemVariableType;
                    }

                    if (ivr is ItemDataImageNotFoundValidationResult idnfvr)
                    {
                        errorObject["ErrorType"] = "download-fail";
                        // The anonymous object serializes as a Params object with a single
                        // ImagePath property.
                        errorObject["Params"] = new { idnfvr.ImagePath };
                    }

                    if (ivr is ItemDataNullArgumentValidationResult idnavr)
                    {
                        errorObject["ErrorType"] = "bad-argument";
                        errorObject["Params"] = new { idnavr.ArgumentName };
                    }

                    if (ivr is BarcodeDataValidationResult)
                    {
                        errorObject["ErrorType"] = "bad-barcode-argument";
                    }

                    errorObjects.Add(errorObject);
                }
            }
            return ControllerHelper.ToJsonResponse(errorObjects);
        }
    }
}
