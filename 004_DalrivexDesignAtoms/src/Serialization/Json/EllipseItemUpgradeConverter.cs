/*
 * Reads ellipse items, subclasses included, through the upgrade base class, which is given one
 * step to apply to older item JSON; writing is switched off.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class EllipseItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        /// <summary>
        /// The single step pairs a version pattern built from "3.1.*" and "4.*.*" with the target
        /// "5.0.0"; the base class decides when it runs.
        /// </summary>
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>
        {
            new UpgradeAlgorithm(new VersionPattern("3.1.*", "4.*.*"), "5.0.0", UpgradeToVersion5)
        };

        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        /// <summary>
        /// Changes the incoming JObject in place and returns it. The source rectangle is upgraded
        /// first, then "sourcePath" is dropped, then the print area transform is applied for the
        /// ellipse type name.
        /// </summary>
        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            Version45UpgradeHelper.UpgradeSourceRectangle(itemJObject);
            itemJObject.Remove("sourcePath");
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "EllipseItem");
            return itemJObject;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType) =>
             objectType == typeof(EllipseItem) || objectType.IsSubclassOf(typeof(EllipseItem));

        public override bool CanRead => true;
        /// <summary>
        /// With CanWrite false the serializer never calls WriteJson, which would throw.
        /// </summary>
        public override bool CanWrite => false;
    }
}
