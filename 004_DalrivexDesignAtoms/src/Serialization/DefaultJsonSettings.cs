using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization
{
    public static class DefaultJsonSettings
    {
        public static JsonSerializerSettings Get(IConfiguration configuration)
        {
            // Reference loops are skipped rather than thrown, and nulls are omitted, so clients
            // must treat an absent property as null.
            return new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new CcCamelCaseNamesContractResolver(null),
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter>
                {
                    new EffectConverter(configuration.SepiaAlgorithm),
                    // Imaging-library colours as effects carry them (web-colour strings or
                    // objects); a colour with a profile needs a file cache, which these lack.
                    new ColorConverter(null, null)
                }
            };
        }
    }
}
