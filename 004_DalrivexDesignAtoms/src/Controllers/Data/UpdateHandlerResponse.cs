/*
 * Result of a handler update: item id, handler data, image cache id and the item. The bitmap and
 * the large-bitmap flag are excluded from JSON output.
 */
using Dalrivex.GraphicsMill;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class UpdateHandlerResponse
    {
        public string ItemId { get; set; }
        public string ItemHandlerData { get; set; }
        public string ImageFileCacheId { get; set; }
        [JsonIgnore]
        public Bitmap ImageBitmap { get; set; }
        public Model.Items.Item Item { get; set; }
        [JsonIgnore]
        public bool IsLargeBitmap { get; set; }
    }
}
