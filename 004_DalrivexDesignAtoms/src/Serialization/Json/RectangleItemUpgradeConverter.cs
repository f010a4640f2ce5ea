/*
 * Reads rectangle items, exact type only, through the upgrade base class, using one step that
 * rewrites older JSON toward "5.0.0"; writing is switched off.
 */
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class RectangleItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        /// <summary>
        /// The version pattern is built from "2.0.0" and "4.*.*"; the base class decides which
        /// documents match.
        /// </summary>
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>
        {
            new UpgradeAlgorithm(new VersionPattern("2.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5)
        };

        /// <summary>
        /// Changes the JObject in place and returns it: the source rectangle is upgraded, then the
        /// print area transform is applied for "RectangleItem". "sourcePath" is left as it is.
        /// </summary>
        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            Version45UpgradeHelper.UpgradeSourceRectangle(itemJObject);
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "RectangleItem");
            return itemJObject;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        public override bool CanConvert(Type objectType) => objectType == typeof(RectangleItem);

        public override bool CanRead => true;
        /// <summary>
        /// With CanWrite false the serializer never calls the throwing WriteJson.
        /// </summary>
        public override bool CanWrite => false;
    }
}
