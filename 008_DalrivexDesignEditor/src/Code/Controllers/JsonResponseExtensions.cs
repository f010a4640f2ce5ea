using System.Net.Http;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    /// <summary>
    /// Turns a result into a JSON response: a string is taken as JSON text already, any other
    /// object is serialized with camel-cased names.
    /// </summary>
    public static class JsonResponseExtensions
    {
        public static HttpResponseMessage ToJsonResponse(this string json)
        {
            return ControllerHelper.StringToJsonResponse(json);
        }

        public static HttpResponseMessage ToJsonResponse<T>(this T obj) where T : class
        {
            return ControllerHelper.ToJsonResponse(obj);
        }
    }
}
