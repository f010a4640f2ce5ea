using System;
using System.Collections.Generic;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class PlainTextItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        public PlainTextItemUpgradeConverter(ILifetimeScope scope)
            : base(scope)
        {
        }


        /// <summary>
        /// This name is passed both to the skippable algorithm and to the rotation helper, so the
        /// two can agree on when the version 5 upgrade is skipped. The two values must match.
        /// </summary>
        const string _v5skipAlgorithmName = "__PlainTextItemUpgradeConverter.Skip";

        // version update notes:
        // keep the first part of a pair (source versions) in one notation, all the second parts (target versions) in another - lets simplify control over updates:
        // source versions notation: x.x.x, can contain wildcards, for ex. "5.*"
        // target versions notation: x.x.x, cannot contain wildcards, for ex. "5.4.1"
        // keep the pairs list sorted from the least version to the highest, so:
        // new pairs go at the end the list
        // versions data:
        // next version data goes to the end of the list
        // next version update goes to the end of upgradeAlgorithms list
        // remove target version from the source pair when a new pair with the previous source->target combination is to be added, example:
        // ("5.0.0","5.0.1") update goes to the list
        // ("5.0.1","5.1.0") update goes to the list
        // you get ("5.0.0","5.1.0") pair in this case

        // first pair in the list should have the upgraded version from model as a target, so updates can be chained

        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms =
            new List<UpgradeAlgorithm>
            {
                new UpgradeAlgorithm(new VersionPattern("3.1.1", "3.2.*"), "4.0.0", UpgradeVersion31),

                new SkippableUpgradeAlgorithm(new VersionPattern("4.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5, _v5skipAlgorithmName)
            };


        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;


        /// <summary>
        /// This algorithm also takes the lifetime scope, because the rotation upgrade resolves
        /// services through it.
        /// </summary>
        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer, ILifetimeScope scope)
        {
            var newBaselineLocation = Version45UpgradeHelper.UpgradeRotation<Model.Items.PlainTextItem>(itemJObject, serializer, scope, _v5skipAlgorithmName);

            // A null result means the helper did not move the baseline, so the stored
            // baselineLocation is kept.
            if (newBaselineLocation != null)
            {
                itemJObject["baselineLocation"] = JObject.FromObject(newBaselineLocation, serializer);
            }

            // The print-area transform runs after the baseline is recalculated, so it acts on the
            // upgraded location.
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "PlainTextItem");
            return itemJObject;
        }

        private static JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            // Renames sourceBaselineLocation to baselineLocation and keeps the value. An item with
            // neither property is returned unchanged.
            JToken baselineLocationJToken = itemJObject.GetValue("sourceBaselineLocation");

            if (baselineLocationJToken is null)
                return itemJObject;

            itemJObject.Remove("sourceBaselineLocation");
            itemJObject["baselineLocation"] = baselineLocationJToken;
            return itemJObject;
        }




        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Model.Items.PlainTextItem);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;
    }

}
