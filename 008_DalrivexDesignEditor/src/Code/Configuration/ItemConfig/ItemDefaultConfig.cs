/*
 * Defines the settings shared by every design item's defaults: permission groups for manipulation,
 * visibility, item actions and toolbar buttons, violation checks, and geometry such as angle,
 * opacity, location and size. The shape and line defaults derive from ItemDefaultConfig directly,
 * and every other item config derives from it through the shape defaults.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    public class ManipulationPermissionsConfig
    {
        public bool? AllowDelete;
        public bool? AllowMoveHorizontal;
        public bool? AllowMoveVertical;
        public bool? AllowRotate;
        public bool? AllowDragAndDrop;
        /// <summary>
        /// Resize grips have their own settings object, so a null here means no grip settings were
        /// given.
        /// </summary>
        public ResizeGripsPermissionsConfig ResizeGrips;
    }

    public class VisualizationPermissionsConfig
    {
        public bool? NoPrint;
        public bool? NoShow;
    }

    public class ItemPermissionsConfig
    {
        public bool? AllowZOrderChange;
        public bool? AllowOpacityChange;
        public bool? AllowRemoveOnLayoutChange;
        public ItemToolbarPermissions ItemToolbarPermissions;
    }

    public class ItemToolbarPermissions
    {
        public bool? ShowDeleteButton;
        public bool? ShowEditButton;
        public bool? ShowSelectButton;
        public bool? ShowHandleButton;
    }

    public class ViolationSettings
    {
        public bool? AllowSafetyLines;
        public bool? AllowRegion;
        public bool? AllowShape;
        public bool? AllowTextCrop;
        public bool? AllowImageQuality;
        public bool? AllowBleedArea;
        public bool? AllowInPlaceText;
    }

    /// <summary>
    /// Describes design item default configuration
    /// </summary>
    public class ItemDefaultConfig
    {
        public ManipulationPermissionsConfig ManipulationPermissions;
        public VisualizationPermissionsConfig VisualizationPermissions;
        public ItemPermissionsConfig ItemPermissions;
        public ViolationSettings ViolationSettings;
        public string TextWrappingMode;

        public float? Angle;
        public float? Opacity;
        public LocationDefaultConfig Location;
        public string Name;
        public ThemeBinding ThemeBinding;
        public bool? isVariable;
        /// <summary>
        /// Width and Height are strings, unlike the float Angle and Opacity, and they are not
        /// parsed here.
        /// </summary>
        public string Width;
        public string Height;
        public bool? adjustSize;

        /// <summary>
        /// BlendMode is a non-nullable enum read and written by name. If the source omits it, the
        /// field keeps the enum's zero value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BlendMode BlendMode;
    }

    /// <summary>
    /// Describes resize grigs permission settings
    /// </summary>
    public class ResizeGripsPermissionsConfig
    {
        /// <summary>
        /// Edge is a plain bool that defaults to false. Corner lists corners as strings whose
        /// allowed values are not checked here.
        /// </summary>
        public bool Edge;
        public string[] Corner;
    }
}
