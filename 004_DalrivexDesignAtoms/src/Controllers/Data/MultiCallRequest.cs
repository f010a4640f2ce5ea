/*
 * Request data for running several calls in one round trip. Each item names a method in MethodName
 * and carries whichever inputs that call uses. The nullable flags and page index let an item leave
 * unused inputs unset. The single-call request types copy their fields from an item through their
 * constructors.
 */
using Newtonsoft.Json.Linq;
using System.Web;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class MultiCallRequestItem
    {
        public string CanvasData { get; set; }
        public string ItemHandlersData { get; set; }
        public string ColorData { get; set; }

        public bool? ActualSize { get; set; }
        public bool? PreserveAspectRatio { get; set; }
        public string Url { get; set; }
        public string ImageId { get; set; }
        public int? PageIndex { get; set; }
        public string MethodName { get; set; }
        public JObject ItemData { get; set; }
        public PreviewColorSettings ColorSettings { get; set; }
    }

    public class MultiCallRequest
    {
        public MultiCallRequestItem[] Items { get; set; }
    }
}
