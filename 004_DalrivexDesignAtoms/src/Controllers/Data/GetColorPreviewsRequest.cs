/*
 * Batch request: a JSON array of colors that share one set of preview profile settings.
 */
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetColorPreviewsRequest
    {
        public JArray ColorData { get; set; }
        public PreviewColorSettings ColorSettings { get; set; }
    }
}
