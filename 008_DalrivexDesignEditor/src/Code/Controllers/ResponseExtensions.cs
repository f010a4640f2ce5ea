using System.Net;
using System.Net.Http;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Turns a result into a response: ToJsonResponse takes a string as JSON text already and
    /// serializes any other object with camel-cased names; ErrorMessageToResponse answers with the
    /// message and the status code; CacheFileToResponse sends a file of the file cache.
    /// </summary>
    public static class ResponseExtensions
    {
        public static HttpResponseMessage ToJsonResponse(this string json)
        {
            return ControllerHelper.StringToJsonResponse(json);
        }

        public static HttpResponseMessage ToJsonResponse<T>(this T obj) where T : class
        {
            return ControllerHelper.ToJsonResponse(obj);
        }

        public static HttpResponseMessage ErrorMessageToResponse(this string message, HttpStatusCode statusCode)
        {
            return ControllerHelper.ErrorMessageToResponse(message, statusCode);
        }

        public static HttpResponseMessage CacheFileToResponse(this IFileCache fileCache, string id, bool isAttachment = false, string fileName = null)
        {
            return ControllerHelper.CacheFileToResponse(fileCache, id, isAttachment, fileName);
        }
    }
}
