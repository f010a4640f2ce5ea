/*
 * Plain holder pairing an HttpResponseMessage with a Task; it does no work itself.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalrivex.DesignEditor.Code.Controllers.Data
{
    public class RestItemDataResponseHolder
    {
        public Task SerializationTask { get; set; }
        public HttpResponseMessage ResponseMessage { get; set; }
    }
}
