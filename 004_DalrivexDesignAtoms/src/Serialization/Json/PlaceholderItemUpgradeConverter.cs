using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class PlaceholderItemUpgradeConverter : ModelComponentUpgradeConverter
    {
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
                new UpgradeAlgorithm("3.1.*", "3.2.0", UpgradeVersion31),
                new UpgradeAlgorithm(new VersionPattern("3.2.*", "4.0.*"), "4.1.0", UpgradeVersion32),
                new UpgradeAlgorithm(new VersionPattern("4.1.0", "4.2.11"), "4.2.12", UpgradeVersion41),
                new UpgradeAlgorithm(new VersionPattern("4.3.0", "4.3.1"), "4.3.2", UpgradeVersion43),
                new UpgradeAlgorithm(new VersionPattern("4.3.2", "4.*.*"), "5.0.0", UpgradeToVersion5),
                new UpgradeAlgorithm(new VersionPattern("5.0.0", "6.4.*"), "6.5.0", UpgradeToVersion65)
            };


        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        /// <summary>
        /// Barcode formats saved before 6.5.0 are remapped to the current enum through the shared
        /// barcode upgrade routine.
        /// </summary>
        private static JObject UpgradeToVersion65(JObject itemJObject, JsonSerializer serializer)
        {
            itemJObject["barcodeFormat"] =
                BarcodeItemUpgradeConverter.ConvertFromZXingBarcodeFormatToDaBarcodeFormat(itemJObject["barcodeFormat"]);
            return itemJObject;
        }


        /// <summary>
        /// Wraps the old permissions token in ContentPermissionsV42 and re-serializes it, so the
        /// old flat layout is mapped onto the newer structure.
        /// </summary>
        private static JObject UpgradeVersion43(JObject itemJObject, JsonSerializer serializer)
        {
            var contentPermissionsJToken = itemJObject["contentPermissions"];
            if (contentPermissionsJToken != null)
            {
                itemJObject["contentPermissions"] = JToken.FromObject(new ContentPermissionsV42<JToken>(contentPermissionsJToken));
            }

            return itemJObject;
        }

        /// <summary>
        /// Converts the source rectangle and applies the print-area transform for the version 5
        /// coordinate model. Both helpers edit itemJObject in place.
        /// </summary>
        private static JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            Version45UpgradeHelper.UpgradeSourceRectangle(itemJObject);
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, "PlaceholderItem");
            return itemJObject;
        }

        private static JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            //upgrade SourceRectangle to SourcePath
            JToken sourceRectangleJToken = itemJObject.GetValue("sourceRectangle");
            if (sourceRectangleJToken == null)
            {
                return itemJObject;
            }

            // The old property is removed so the deserializer does not meet an unknown or
            // conflicting field next to sourcePath.
            itemJObject.Remove("sourceRectangle");

            // Example: a rectangle of (0,0,100,50) becomes a closed four-corner path covering the
            // same area.
            var path = Path.CreateRectanglePath(sourceRectangleJToken.ToObject<System.Drawing.RectangleF>(serializer)
                );
            var sourcePathJToken = JToken.FromObject(path, serializer);

            itemJObject["sourcePath"] = sourcePathJToken;

            return itemJObject;
        }

        private static JObject UpgradeVersion41(JObject itemJObject, JsonSerializer serializer)
        {
            // The old property is copied, not moved. If allowedPublicSubfolder is absent,
            // allowedSubfolder becomes null.
            itemJObject["allowedSubfolder"] = itemJObject["allowedPublicSubfolder"];
            return itemJObject;
        }


        private static JObject UpgradeVersion32(JObject itemJObject, JsonSerializer serializer)
        {
            JToken placeholderPermissions = itemJObject.GetValue("placeholderPermissions");
            // Items without placeholderPermissions or without showEditButton need no change.
            if (placeholderPermissions?["showEditButton"] is null)
            {
                return itemJObject;
            }

            // Only a hidden edit button turns into a denial of content editing. A true value
            // leaves allowEditContent at its default.
            if (!placeholderPermissions["showEditButton"].ToObject<bool>())
            {
                placeholderPermissions["allowEditContent"] = placeholderPermissions["showEditButton"];
            }

            // The handle button is always switched on for upgraded items that had the
            // showEditButton flag.
            placeholderPermissions["showHandleButton"] = JToken.FromObject(true);

            return itemJObject;
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(PlaceholderItem);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;

        /// <summary>
        /// Content permissions as 4.2 stored them: the image permissions stood flat in the
        /// content permissions, and later versions nest them under ImagePermissions.
        /// </summary>
        private class ContentPermissionsV42<TImagePermissions>
        {
            public ContentPermissionsV42(TImagePermissions imagePermissions)
            {
                ImagePermissions = imagePermissions;
            }

            public TImagePermissions ImagePermissions { get; }
        }
    }
}
