/*
 * Response for a batched call. Each entry can hold a handler result, a string result, an item
 * image string, and an error flag with its message. The response as a whole also carries a
 * combined image description.
 */
using System.Web;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class MultiCallResponseItem
    {
        public UpdateHandlerResponse Result { get; set; }
        public string StringResult { get; set; }
        public string ItemImage { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class MultiCallResponse
    {
        public MultiCallResponseItem[] Items { get; set; }
        public CombinedImageDescription CombinedImageDescription { get; set; }
    }
}
