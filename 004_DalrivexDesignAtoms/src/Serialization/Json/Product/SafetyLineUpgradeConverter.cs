/*
 * Read-only converter that upgrades SafetyLine JSON from versions 2.0.0 through 4.x to 5.0.0
 * through the ModelComponentUpgradeConverter base. The upgrade folds the older paired margin keys
 * into a single "margin" object.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class SafetyLineUpgradeConverter : ModelComponentUpgradeConverter
    {
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
        {
            new UpgradeAlgorithm(new VersionPattern("2.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5),
        };

        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            // Each lookup yields null when its key is absent, which the condition below relies on.
            var margin = itemJObject["margin"];
            var leftRightMargin = itemJObject["leftRightMargin"];
            var topBottomMargin = itemJObject["topBottomMargin"];

            // Runs only when no "margin" exists and at least one old key does. An existing
            // "margin" is left as it is, and the old keys are never removed.
            if (margin == null &&
                (leftRightMargin != null || topBottomMargin != null))
            {
                // For example, leftRightMargin 5 alone gives left 5, right 5, top 0, bottom 0.
                var newMargin = new JObject
                {
                    ["left"] = (leftRightMargin ?? 0),
                    ["top"] = (topBottomMargin ?? 0),
                    ["right"] = (leftRightMargin ?? 0),
                    ["bottom"] = (topBottomMargin ?? 0)
                };

                itemJObject["margin"] = newMargin;
            }

            return itemJObject;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SafetyLine);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            // With CanWrite false, Json.NET writes SafetyLine without this converter, so the
            // throwing WriteJson is not reached through it.
            get { return false; }
        }

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms
        {
            get { return _upgradeAlgorithms; }
        }
    }
}
