/*
 * Adds the border and fill settings shared by shapes to the common item defaults: colors as
 * strings, border width, overprint flags for stroke and fill, and permissions to change each one.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    public class ShapePermissionsConfig
    {
        public bool? AllowChangeBorderWidth;
        public bool? AllowChangeFillColor;
        public bool? AllowChangeBorderColor;
    }

    /// <summary>
    /// Contains the shape item properties.
    /// </summary>
    public class ShapeItemDefaultConfig : ItemDefaultConfig
    {
        public string BorderColor;
        public string FillColor;
        public float? BorderWidth;
        public bool? OverprintStroke;
        public bool? OverprintFill;

        public ShapePermissionsConfig ShapePermissions;
    }
}
