using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Where the source of an image came from: a kind (for example "MemorySource") and the data
    /// that kind reads back (for a memory source, the URL the image was loaded from). Other JSON
    /// fields are kept as read and written back unchanged.
    /// </summary>
    public class SourceOrigin
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("data")]
        public JToken Data { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; } = new Dictionary<string, JToken>();
    }
}
