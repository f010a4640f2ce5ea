/*
 * Upgrades the JSON of any model item from older versions, rewriting the raw JObject before it is
 * read. Five steps are held in a static list shared by all instances. Each step pairs a source
 * version pattern with a target version, and each target (4.1.0, 4.2.0, 4.3.7, 6.2.0) falls at the
 * start of the next pattern, so the steps chain in order. The steps are static and need no
 * services. Several of them branch on the item's $type name to choose values for each kind of
 * item. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        protected override List<UpgradeAlgorithm> UpgradeAlgorithms
        {
            get { return _upgradeAlgorithms; }
        }

        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>
            {
                new UpgradeAlgorithm(new VersionPattern("3.1.1", "4.0.98"), "4.1.0", UpgradeVersion40),
                new UpgradeAlgorithm(new VersionPattern("4.1", "4.1.98"), "4.2.0", UpgradeVersion41),
                new UpgradeAlgorithm(new VersionPattern("4.2.0", "4.3.6"), "4.3.7", UpgradeVersion43),
                new UpgradeAlgorithm(new VersionPattern("4.3.7", "6.1.*"), "6.2.0", UpgradeToVersion62),
                new UpgradeAlgorithm(new VersionPattern("6.2.*", "6.5.0"), "6.5.1", UpgradeToVersion65),
            };

        /// <summary>
        /// showOutOfRegionWarning moves into violationSettings.allowRegion; an item without
        /// frontendPermissions has nothing to move.
        /// </summary>
        private static JObject UpgradeToVersion65(JObject itemJObject, JsonSerializer serializer)
        {
            JToken frontendPermissions = itemJObject["frontendPermissions"];
            if (frontendPermissions?["showOutOfRegionWarning"] != null)
            {
                // When no violation settings exist yet, a settings object matching the item kind
                // is chosen from the $type name. It is given AllowRegion and serialized with the
                // active serializer. For example, an ImageItem with showOutOfRegionWarning true
                // gets ImageViolationSettings with AllowRegion true.
                if (itemJObject["violationSettings"] == null)
                {
                    ViolationSettings violationSettings = null;
                    var itemType = itemJObject["$type"].ToString();
                    switch (itemType)
                    {
                        case nameof(ArchedTextItem):
                        case nameof(AutoScaledTextItem):
                        case nameof(BoundedTextItem):
                        case nameof(CurvedTextItem):
                        case nameof(PathBoundedTextItem):
                        case nameof(PlainTextItem):
                            violationSettings = new TextViolationSettings();
                            break;
                        case nameof(BarcodeItem):
                        case nameof(EllipseItem):
                        case nameof(RectangleItem):
                        case nameof(ShapeItem):
                            violationSettings = new ShapeViolationSettings();
                            break;
                        case nameof(ClipartItem):
                        case nameof(DashedLineItem):
                        case nameof(GridItem):
                        case nameof(GroupItem):
                        case nameof(LayoutItem):
                        case nameof(LineItem):
                        case nameof(PolylineItem):
                        case nameof(SmartItem):
                            violationSettings = new ViolationSettings();
                            break;
                        case nameof(ImageItem):
                        case nameof(PlaceholderItem):
                            violationSettings = new ImageViolationSettings();
                            break;
                    }
                    // Any $type not listed above stops the read with a serialization error instead
                    // of falling back to a default settings kind.
                    if (violationSettings == null)
                    {
                        throw new JsonSerializationException("Unknown item type: " + itemType);
                    }
                    violationSettings.AllowRegion = frontendPermissions["showOutOfRegionWarning"].ToObject<bool>();
                    itemJObject["violationSettings"] = JObject.FromObject(violationSettings, serializer);
                }
                else
                {
                    // Existing settings keep all their other values, and only allowRegion is
                    // overwritten. In both branches showOutOfRegionWarning stays in
                    // frontendPermissions.
                    itemJObject["violationSettings"]["allowRegion"] = frontendPermissions["showOutOfRegionWarning"].ToObject<bool>();
                }
            }

            return itemJObject;
        }

        static JObject UpgradeToVersion62(JObject itemJObject, JsonSerializer serializer)
        {
            JToken blendMode = itemJObject["blendMode"];
            // Only numeric blend modes, which are GraphicsMill BlendMode values, are converted to
            // the model's names (the library's name with a Blend prefix); names and missing values
            // pass through.
            if (blendMode == null || blendMode.Type != JTokenType.Integer)
            {
                return itemJObject;
            }

            // Enum.GetName returns null for an integer that matches no member, so such a value
            // becomes JSON null. A member named X becomes the string BlendX.
            itemJObject["blendMode"] =
                Enum.GetName(typeof(Dalrivex.GraphicsMill.Transforms.BlendMode), itemJObject["blendMode"].ToObject<int>()) is string name ? "Blend" + name : null;
            return itemJObject;
        }

        private static JObject UpgradeVersion40(JObject itemJObject, JsonSerializer serializer)
        {
            JToken manipulationPermissions = itemJObject.GetValue("manipulationPermissions");
            var itemType = itemJObject.GetValue("$type").Value<string>();
            if(manipulationPermissions != null)
            {
                // Defaults used when a flag is absent: arbitrary resize off, proportional resize
                // on.
                var canBeResizedArbitrarily = false;
                var canBeResizedProportionally = true;
                bool? allowArbitraryResize = manipulationPermissions.Value<bool?>("allowArbitraryResize");
                if (allowArbitraryResize != null)
                {
                    canBeResizedArbitrarily = allowArbitraryResize.Value;
                }
                bool? allowProportionalResize = manipulationPermissions.Value<bool?>("allowProportionalResize");
                if (allowProportionalResize != null)
                {
                    canBeResizedProportionally = allowProportionalResize.Value;
                }
                // Non-rectangular grips are shown for every type except images, barcodes and
                // placeholders.
                bool showGripsForNonRectangularItem = itemType != nameof(ImageItem) && itemType != nameof(BarcodeItem) &&
                                                      itemType != nameof(PlaceholderItem);
                var resizeGripsPermissions = new ResizeGripsPermissions(canBeResizedProportionally, canBeResizedArbitrarily, showGripsForNonRectangularItem);
                // The result is nested under manipulationPermissions.resizeGrips, and the old
                // allowArbitraryResize and allowProportionalResize keys stay in place.
                itemJObject["manipulationPermissions"]["resizeGrips"] = JObject.FromObject(resizeGripsPermissions);
            }

            return itemJObject;
        }

        private static JObject UpgradeVersion41(JObject itemJObject, JsonSerializer serializer)
        {
            var itemType = itemJObject.GetValue("$type").Value<string>();
            // Placeholders and the five text types listed get true. Every other type, including
            // ArchedTextItem, gets false. The flag is written only when itemPermissions exists.
            bool allowRemoveOnLayoutChange = itemType == nameof(PlaceholderItem) || itemType == nameof(PlainTextItem) || itemType == nameof(BoundedTextItem) ||
                         itemType == nameof(PathBoundedTextItem) || itemType == nameof(CurvedTextItem) ||
                         itemType == nameof(AutoScaledTextItem);

            if (itemJObject["itemPermissions"] != null)
            {
                itemJObject["itemPermissions"]["allowRemoveOnLayoutChange"] = allowRemoveOnLayoutChange;
            }

            JToken frontendPermissions = itemJObject.GetValue("frontendPermissions");
            // A missing or empty frontendPermissions has no type marker to strip, so the item is
            // returned as it is.
            if (frontendPermissions == null || !frontendPermissions.HasValues)
            {
                return itemJObject;
            }

            // The permissions are rebuilt as a JObject. When it has a $type key, that key is
            // removed and the rebuilt object replaces the old value. Otherwise the item is
            // returned unchanged.
            var jFrontendPermissions = JObject.FromObject(frontendPermissions);
            if (!jFrontendPermissions.TryGetValue("$type", out JToken _))
            {
                return itemJObject;
            }

            jFrontendPermissions.Remove("$type");
            itemJObject["frontendPermissions"] = jFrontendPermissions;

            return itemJObject;
        }

        private static JObject UpgradeVersion43(JObject itemJObject, JsonSerializer serializer)
        {
            JToken itemPermissions = itemJObject["itemPermissions"] ?? JObject.FromObject(new ItemPermissions());
            // Toolbar permissions are added to itemPermissions. The duplicate and edit flags
            // default to true when their source flag is absent, and the lock and replace buttons
            // are always set to true.
            itemPermissions["itemToolbarPermissions"] = JObject.FromObject(new 
            {
                showDuplicateButton = itemPermissions["showDeleteButton"]?.ToObject<bool>() ?? true,
                showEditButton = itemPermissions["showEditButton"]?.ToObject<bool>() ?? true,
                showLockButton = true,
                showReplaceButton = true
            });

            return itemJObject;
        }

        #region Overrided Members

        public override bool CanConvert(Type objectType)
        {
            // Applies to Item and every type derived from it.
            return typeof(Item).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer does not route writing through this converter.
            throw new NotSupportedException();
        }

        public override bool CanRead => true;
        public override bool CanWrite => false;

        #endregion
    }
}
