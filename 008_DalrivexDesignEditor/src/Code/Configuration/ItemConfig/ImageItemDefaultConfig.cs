using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes image permissions config during parse notebook
    /// </summary>
    public class ImagePermissionsConfig
    {
        public bool? AllowChangeImage;
        public bool? AllowEditImage;
    }

    /// <summary>
    /// Describes image default config during parse notebook
    /// </summary>
    public class ImageItemDefaultConfig : ContentItemDefaultConfig
    {
        public ImagePermissionsConfig ImagePermissions;
        public bool? AddImageAsPlaceholder;
        public string OverlayColor;
        public string ImageUrl;
        public string Effect;
    }
}
