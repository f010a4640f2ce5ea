/*
 * Declares the placeholder and content permission groups and GalleryItemConfig. It extends the
 * image defaults with placeholder permissions, content resize mode, barcode content, subfolder and
 * tab limits, and flags for cover and stub content.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Placeholder permissions
    /// </summary>
    public class PlaceholderPermissonsDefault
    {
        public bool? AllowEditContent;
        public bool? ShowSelectButton;
        public bool? ShowHandleButton;
    }

    public class ContentPermissionsDefault
    {
        public ImagePermissionsConfig ImagePermissions;
        public BarcodePermissionsDefault BarcodePermissons;
    }

    /// <summary>
    /// Describes gallery item default configuration
    /// </summary>
    public class GalleryItemConfig : ImageItemDefaultConfig
    {
        public PlaceholderPermissonsDefault PlaceholderPermissions;
        public ContentPermissionsDefault ContentPermissions;

        /// <summary>
        /// With this converter, JSON carries the resize mode by name rather than by number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PlaceholderItem.ResizeMode? ContentResizeMode;

        public BarcodeData BarcodeContent;
        /// <summary>
        /// IsCoverMode, FixedStubContentSize and IsStubContent are plain bools, so they default to
        /// false instead of null.
        /// </summary>
        public bool IsCoverMode;
        public bool FixedStubContentSize;
        public string AllowedSubfolder;
        public List<string> AllowedTabs;

        /// <summary>
        /// Content image url. It is filled before response is sent
        /// </summary>
        public string ContentImageUrl;

        public bool IsStubContent;
    }
}
