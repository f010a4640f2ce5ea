using System;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    /// <summary>
    /// Matches BasePermissions and every type derived from it.
    /// </summary>
    public class BasePermissionsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(BasePermissions).IsAssignableFrom(objectType);
        }
    }
}
