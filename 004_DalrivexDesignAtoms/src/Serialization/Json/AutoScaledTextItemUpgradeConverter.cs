/*
 * Upgrades the stored JSON of an auto-scaled text item from older formats, and is used for reading
 * only. Each entry in the algorithm list pairs a version pattern with a target version and a
 * static step. Each step edits the item's JObject in place and returns it. The list reaches the
 * base class through UpgradeAlgorithms.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class AutoScaledTextItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        /// <summary>
        /// Passes textRectangle to the shared rectangle upgrade, drops sourcePath, and then applies
        /// the print-area transform for this item type, in that order.
        /// </summary>
        static private JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            Version45UpgradeHelper.UpgradeRectangle(itemJObject, "textRectangle");
            itemJObject.Remove("sourcePath");
            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, nameof(Model.Items.AutoScaledTextItem));
            return itemJObject;
        }

		private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
		{
			new UpgradeAlgorithm(new VersionPattern("3.1.*", "3.2.*"), "4.0.0", UpgradeVersion32),
            new UpgradeAlgorithm(new VersionPattern("4.0.0", "4.*.*"), "5.0.0", UpgradeToVersion5),
		};

		protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

		/// <summary>
		/// Renames sourceRectangle to textRectangle and keeps its value; an item without
		/// sourceRectangle passes through unchanged.
		/// </summary>
		static private JObject UpgradeVersion32(JObject itemJObject, JsonSerializer serializer)
		{
			var oldSourceRectangle = itemJObject.GetValue("sourceRectangle");

			if (oldSourceRectangle != null)
			{
				itemJObject.Remove("sourceRectangle");
				itemJObject["textRectangle"] = oldSourceRectangle;
			}

			return itemJObject;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Model.Items.AutoScaledTextItem);
		}

		public override bool CanRead => true;

		public override bool CanWrite => false;
	}
}
