/*
 * Upgrades a barcode item's stored JSON through three steps and never writes it. The 3.1 step
 * turns the old currentBarcodeType and the flat content dictionary into a subtype, a
 * WritableBarcodeFormat and serialized barcode content. The 5.0.0 step adds encoding options,
 * fills in content when it is absent and drops retired fields. The 6.5.0 step renames the stored
 * format from the ZXing enum to the model's own enum. The later steps read the barcodeFormat field
 * that the 3.1 step writes when a document starts that far back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ZXing;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class BarcodeItemUpgradeConverter : ModelComponentUpgradeConverter
    {
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>()
		{
            new UpgradeAlgorithm(new VersionPattern("3.1.*", "4.3.8"), "4.3.9", UpgradeVersion31),
			new UpgradeAlgorithm(new VersionPattern("4.3.9", "4.*.*"), "5.0.0", UpgradeToVersion5),
			new UpgradeAlgorithm(new VersionPattern("5.0.0", "6.4.*"), "6.5.0", UpgradeToVersion65)
		};

		protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;


        static private JObject UpgradeToVersion65(JObject itemJObject, JsonSerializer serializer)
        {
            // set `BarcodeFormat` from ZXing to Da type
            itemJObject["barcodeFormat"] = ConvertFromZXingBarcodeFormatToDaBarcodeFormat(itemJObject["barcodeFormat"]);
            
            return itemJObject;
        }

        /// <summary>
        /// Translates a format stored under a ZXing BarcodeFormat name into the
        /// WritableBarcodeFormat member with the same name. It parses the string into the ZXing
        /// enum, then parses that member's name into the model enum. For example, "QR_CODE" parses
        /// to ZXing QR_CODE, that name parses to WritableBarcodeFormat.QR_CODE, and the string
        /// token "QR_CODE" is returned. A name that is missing from either enum makes Enum.Parse
        /// throw ArgumentException.
        /// </summary>
        public static JToken ConvertFromZXingBarcodeFormatToDaBarcodeFormat(JToken oldBarcodeFormat)
        {
            if (oldBarcodeFormat == null)
            {
                return null;
            }
            // Only string tokens need translation; a non-string token, such as a number, is
            // returned as it is.
            if (oldBarcodeFormat.Type != JTokenType.String)
            {
                return oldBarcodeFormat;
            }
            var zXingBarcodeFormat = (BarcodeFormat) Enum.Parse(typeof(BarcodeFormat), ((string)oldBarcodeFormat));
            return JToken.FromObject(Enum.Parse(typeof(Model.Items.WritableBarcodeFormat), zXingBarcodeFormat.ToString()).ToString());
        }

        static private JObject UpgradeToVersion5(JObject itemJObject, JsonSerializer serializer)
        {
            // Every item gets new encoding options with PureBarcode set, and these replace any
            // barcodeOptions already present.
            var encodingOptions = new Model.Items.BarcodeItem.EncodingOptions { PureBarcode = true };
            itemJObject["barcodeOptions"] = JObject.FromObject(encodingOptions);

            // Content is rebuilt only when barcodeContent is missing or JSON null. The new
            // BarcodeData takes its format from barcodeFormat. If the serializer returns null, the
            // content becomes an empty string.
            if (itemJObject["barcodeContent"] == null || itemJObject["barcodeContent"].Type == JTokenType.Null)
            {
                var barcodeData = itemJObject["barcodeContent"]?.ToObject<Model.Items.BarcodeData>() ?? new Model.Items.BarcodeData();
                barcodeData.BarcodeFormat = itemJObject["barcodeFormat"].ToObject <Model.Items.WritableBarcodeFormat>();
                var serializedData = BarcodeDataSerializer.Serialize(barcodeData);
                itemJObject["barcodeContent"] = serializedData != null ? JToken.FromObject(serializedData) : "";                
            }

            // source and fillColor are removed before the print-area transform runs.
            itemJObject.Remove("source");
            itemJObject.Remove("fillColor");

            Version45UpgradeHelper.ApplyPrintAreaTransform(itemJObject, nameof(Model.Items.BarcodeItem));
            return itemJObject;
        }

        /// <summary>
        /// Converts the 3.x barcode layout, where barcodeContent holds a flat string dictionary of
        /// fields and currentBarcodeType chooses both the subtype and the format. These two are
        /// written back as separate fields.
        /// </summary>
        static private JObject UpgradeVersion31(JObject itemJObject, JsonSerializer serializer)
        {
            var barcodeData = itemJObject["barcodeContent"].ToObject<Dictionary<string, string>>();
            // Copying into an ordinal ignore-case dictionary lets keys such as "barcodevalue" or
            // "EMAIL" match. A key that is absent leaves the matching BarcodeData property null.
            barcodeData = new Dictionary<string, string>(barcodeData, StringComparer.OrdinalIgnoreCase);
            var newBarcodeData = new Model.Items.BarcodeData
            {
                BarcodeValue = barcodeData.ContainsKey("BarcodeValue") ? barcodeData["BarcodeValue"] : null,
                Email = barcodeData.ContainsKey("Email") ? barcodeData["Email"] : null,
                FirstName = barcodeData.ContainsKey("FirstName") ? barcodeData["FirstName"] : null,
                LastName = barcodeData.ContainsKey("LastName") ? barcodeData["LastName"] : null,
                MobilePhone = barcodeData.ContainsKey("MobilePhone") ? barcodeData["MobilePhone"] : null,
                Organization = barcodeData.ContainsKey("Organization") ? barcodeData["Organization"] : null,
                Phone = barcodeData.ContainsKey("Phone") ? barcodeData["Phone"] : null,
                Position = barcodeData.ContainsKey("Position") ? barcodeData["Position"] : null,
                Url = barcodeData.ContainsKey("Url") ? barcodeData["Url"] : null,
            };
            Model.Items.BarcodeType currentBarcodeType = itemJObject["currentBarcodeType"].ToObject<Model.Items.BarcodeType>();
            // currentBarcodeType is removed, so the upgraded item keeps only barcodeSubType and
            // barcodeFormat.
            itemJObject.Remove("currentBarcodeType");

            Model.Items.BarcodeSubType barcodeSubType;
            Model.Items.WritableBarcodeFormat barcodeFormat;
            // The three QR types keep their meaning as a subtype, and the other formats get
            // Undefined. Any other barcode type throws ArgumentOutOfRangeException, which stops
            // the upgrade.
            switch (currentBarcodeType)
            {
                case Model.Items.BarcodeType.QrPhone:
                    barcodeSubType = Model.Items.BarcodeSubType.Phone;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.QR_CODE;
                    break;
                case Model.Items.BarcodeType.QrVCard:
                    barcodeSubType = Model.Items.BarcodeSubType.VCard;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.QR_CODE;
                    break;
                case Model.Items.BarcodeType.QrUrl:
                    barcodeSubType = Model.Items.BarcodeSubType.Url;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.QR_CODE;
                    break;
                case Model.Items.BarcodeType.Ean8:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.EAN_8;
                    break;
                case Model.Items.BarcodeType.Ean13:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.EAN_13;
                    break;
                case Model.Items.BarcodeType.UpcA:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.UPC_A;
                    break;
                case Model.Items.BarcodeType.UpcE:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.UPC_E;
                    break;
                case Model.Items.BarcodeType.Pdf417:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.PDF_417;
                    break;
                case Model.Items.BarcodeType.DataMatrix:
                    barcodeSubType = Model.Items.BarcodeSubType.Undefined;
                    barcodeFormat = Model.Items.WritableBarcodeFormat.DATA_MATRIX;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            itemJObject["barcodeSubType"] = JToken.FromObject(barcodeSubType);
            itemJObject["barcodeFormat"] = JToken.FromObject(barcodeFormat);

            newBarcodeData.BarcodeSubType = barcodeSubType;
            newBarcodeData.BarcodeFormat = barcodeFormat;

            // barcodeContent is replaced only when the serializer returns text; when it returns
            // null, the old dictionary value stays in the item.
            var serializedData = BarcodeDataSerializer.Serialize(newBarcodeData);

            if (serializedData != null)
            {
                // Fixed-length formats keep only a fixed number of leading characters, and
                // BarcodeValue is updated to the same text: 12 for EAN_13, 7 for EAN_8, 11 for
                // UPC_A and 7 for UPC_E. For example, 13 serialized characters for EAN_13 leave
                // the first 12. Substring needs the data to be at least that long, otherwise it
                // throws ArgumentOutOfRangeException. Since the switch sets exactly one format, at
                // most one of these cuts applies.
                if (newBarcodeData.BarcodeFormat == Model.Items.WritableBarcodeFormat.EAN_13)
                {
                    serializedData = serializedData.Substring(0, 12);
                    newBarcodeData.BarcodeValue = serializedData;
                }

                if (newBarcodeData.BarcodeFormat == Model.Items.WritableBarcodeFormat.EAN_8)
                {
                    serializedData = serializedData.Substring(0, 7);
                    newBarcodeData.BarcodeValue = serializedData;
                }

                if (newBarcodeData.BarcodeFormat == Model.Items.WritableBarcodeFormat.UPC_A)
                {
                    serializedData = serializedData.Substring(0, 11);
                    newBarcodeData.BarcodeValue = serializedData;
                }

                if (newBarcodeData.BarcodeFormat == Model.Items.WritableBarcodeFormat.UPC_E)
                {
                    serializedData = serializedData.Substring(0, 7);
                    newBarcodeData.BarcodeValue = serializedData;
                }

                if (newBarcodeData.BarcodeFormat == Model.Items.WritableBarcodeFormat.PDF_417)
                {
                    // PDF417 content is cut to at most 48 characters; shorter content is kept whole.
                    serializedData = serializedData.Substring(0, Math.Min(48, serializedData.Length));
                    newBarcodeData.BarcodeValue = serializedData;
                }

                itemJObject["barcodeContent"] = JToken.FromObject(serializedData);
            }

            return itemJObject;
        }


		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
			throw new NotSupportedException();
        }

        /// <summary>
        /// Matches BarcodeItem itself only, and no derived types.
        /// </summary>
        public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Model.Items.BarcodeItem);
		}

		public override bool CanRead => true;


		/// <summary>
		/// With CanWrite false, Json.NET does not use this converter for writing, so the throwing
		/// WriteJson is not reached through normal serialization.
		/// </summary>
		public override bool CanWrite => false;
	}
}
