/*
 * Read-only converter that upgrades PrintArea JSON from versions 2.0.0 through 4.x to 5.0.0 by
 * handing the ModelComponentUpgradeConverter base a single upgrade algorithm. That algorithm
 * rewrites the "bounds" rectangle.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class PrintAreaUpgradeConverter : ModelComponentUpgradeConverter
    {
        /// <summary>
        /// One entry: JSON matching "2.0.0" to "4.*.*" is upgraded to "5.0.0" by UpgradeToVersion5.
        /// </summary>
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
        {
            new UpgradeAlgorithm(new VersionPattern("2.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5),
        };

        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            // The helper edits "bounds" inside the passed object, and that same object is
            // returned.
            Version45UpgradeHelper.UpgradeRectangle(itemJObject, "bounds");
            return itemJObject;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(PrintArea);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            // With CanWrite false, Json.NET writes PrintArea without this converter, so the
            // throwing WriteJson is not reached through it.
            get { return false; }
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms
        {
            get { return _upgradeAlgorithms; }
        }
    }
}
