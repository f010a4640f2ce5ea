/*
 * Reads surface mockups through the upgrade base class, using one step toward "5.0.0" that renames
 * the container lists; writing is switched off.
 */
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class SurfaceMockupUpgradeConverter : ModelComponentUpgradeConverter
    {
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>
        {
            new UpgradeAlgorithm(new VersionPattern("3.1.*", "4.*.*"), "5.0.0", UpgradeToVersion5)
        };

        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            #region Update SurfaceMockup JSON
            // Copies rather than moves: "downContainers" and "upContainers" stay in the object,
            // and a missing old key gives its new key a null value. Example:
            // {"downContainers":[a]} gains "underContainers":[a] and "overContainers":null.
            itemJObject["underContainers"] = itemJObject["downContainers"];
            itemJObject["overContainers"] = itemJObject["upContainers"];
            #endregion
            return itemJObject;
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(SurfaceMockup);

        public override bool CanRead => true;
        /// <summary>
        /// With CanWrite false the serializer never calls the throwing WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}
