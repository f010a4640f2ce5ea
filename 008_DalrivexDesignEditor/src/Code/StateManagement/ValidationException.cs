/*
 * Exception that ends a Web API request with 400 Bad Request, sending the message as both reason
 * phrase and plain-text body.
 */
using System.Net.Http;
using System.Net;
using System.Web.Http;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
    public class ValidationException : HttpResponseException
    {
        public ValidationException(string message)
            : base(new HttpResponseMessage(HttpStatusCode.BadRequest)
            {
                ReasonPhrase = message,
                Content = new StringContent(message)
            }) { }
    }
}
