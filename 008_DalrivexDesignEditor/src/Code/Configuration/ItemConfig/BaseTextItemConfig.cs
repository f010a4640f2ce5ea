/*
 * Declares the text defaults read while parsing item settings: stroke, shadow, location, text
 * permissions and font. BaseTextItemConfig combines them with text, color, spacing and scaling on
 * top of the content item defaults. Most values are nullable, so an unset entry stays null and can
 * be told apart from an explicit false or zero.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Contains the stroke class properties
    /// </summary>
    public class StrokeDefaultConfig
    {
        public float? Size;
        public string Color;
    }

    /// <summary>
    /// Contains the shadow configuration class properties
    /// </summary>
    public class ShadowDefaultConfig
    {
        public float? Size;
        public float? Angle;
        public float? Distance;
        public string Color;
    }

    /// <summary>
    /// Describes item location settings
    /// </summary>
    public class LocationDefaultConfig
    {
        /// <summary>
        /// Coordinates and origins are kept as text rather than numbers, and nothing in this class
        /// parses them.
        /// </summary>
        public string X;
        public string Y;
        public string OriginX;
        public string OriginY;
    }

    /// <summary>
    /// Contains the text permissions class properties
    /// </summary>
    public class TextPermissionsConfig
    {
        public bool? AllowChangeText;
        public bool? AllowChangeFont;
        public bool? AllowChangeFontSize;
        public bool? AllowChangeFontColor;
        public bool? AllowChangeTextAlignment;
        public bool? AllowChangeTextBIU;
        public bool? AllowChangeShadow;
        public bool? AllowChangeStroke;
        public bool? AllowChangeStrokeColor;
    }

    /// <summary>
    /// Describes font settings
    /// </summary>
    public class FontDefaultSettings
    {
        public string PostScriptName;
        /// <summary>
        /// Size is an untyped object, unlike the typed flags beside it, and no value is checked
        /// here.
        /// </summary>
        public object Size;
        public bool? FauxBold;
        public bool? FauxItalic;
        public bool? AllCaps;
    }

    /// <summary>
    /// Describes base text config
    /// </summary>
    public class BaseTextItemConfig : ContentItemDefaultConfig
    {
        public string Text;
        public FontDefaultSettings Font;
        /// <summary>
        /// A null Alignment means none was given, as distinct from any enum member.
        /// </summary>
        public TextAlignment? Alignment;
        public bool? Underline;
        public string Color;
        public float? Tracking;
        public float? Leading;
        public float? HorizontalScale;
        public float? VerticalScale;
        public StrokeDefaultConfig Stroke;
        public ShadowDefaultConfig Shadow;
        public TextPermissionsConfig TextPermissions;
        public bool? OverprintText;
    }
}
