using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Where the source of an image came from. The model does not interpret it; its JSON fields
    /// are kept as read and written back unchanged.
    /// </summary>
    public class SourceOrigin
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Data { get; set; } = new Dictionary<string, JToken>();
    }
}
