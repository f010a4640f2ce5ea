/*
 * Narrows Json.NET's default property list for each type to the properties it marks writable, so
 * read-only properties drop out of the contract for both serialization and deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class WritablePropertiesOnlyResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();
        }
    }
}
