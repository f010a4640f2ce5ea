/*
 * Request data for updating an item through its handler: serialized canvas and handler strings,
 * the item as a JSON object, and the preview color settings.
 */
using Newtonsoft.Json.Linq;
using System.Web;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class UpdateHandlerRequest
    {
        public UpdateHandlerRequest()
        {

        }

        /// <summary>
        /// Copies the canvas, handler and item data from a batch item, mapping ItemHandlersData to
        /// ItemHandlerData. ColorSettings is not copied, so it stays null unless it is assigned
        /// afterwards.
        /// </summary>
        public UpdateHandlerRequest(MultiCallRequestItem requestItem)
        {
            this.CanvasData = requestItem.CanvasData;
            this.ItemHandlerData = requestItem.ItemHandlersData;
            this.ItemData = requestItem.ItemData;
        }

        public string CanvasData { get; set; }
        public string ItemHandlerData { get; set; }
        public JObject ItemData { get; set; }
        public PreviewColorSettings ColorSettings { get; set; }
    }
}
