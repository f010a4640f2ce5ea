/*
 * Request body that pairs one color, given as a JSON object, with its preview profile settings.
 */
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Controllers.Data
{
    public class GetColorPreviewRequest
    {
        public JObject ColorData { get; set; }
        public PreviewColorSettings ColorSettings { get; set; }
    }
}
