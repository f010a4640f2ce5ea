using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes placeholder default config during parse notebook
    /// </summary>
    public class PlaceholderItemDefaultConfig : ShapeItemDefaultConfig
    {
        public PlaceholderPermissonsDefault PlaceholderPermissions;
        public ContentPermissionsDefault ContentPermissions;

        [JsonConverter(typeof(StringEnumConverter))]
        public PlaceholderItem.ResizeMode? ContentResizeMode;

        public BarcodeData BarcodeContent;
        public bool IsCoverMode;
        public bool FixedStubContentSize;
        public string AllowedSubfolder;
        public List<string> AllowedTabs;

        /// <summary>
        /// Content image url. It is filled before response is sent
        /// </summary>
        public string ContentImageUrl;

        public bool IsStubContent;
        public string ContentBarcodeColor;
    }
}
