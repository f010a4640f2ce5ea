/*
 * Data holders for canvas styling. StyleConfig groups separate selection, hover, spotlight and
 * rubberband styles, and RangeConfig gives an optional minimum, maximum and step. Colors are kept
 * as strings and dash patterns as integer arrays, and nothing here parses or checks them. Nullable
 * members let an absent value stay null.
 */
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    /// <summary>
    /// CanvasConfig.GetDefault uses this type for Zoom, with Min 0.01, Max 16 and Step 0.25.
    /// </summary>
    public class RangeConfig
    {
        public float? Min;
        public float? Max;
        public float? Step;
    }
    public class StyleConfig
    {
        public SelectionStyleConfig Selection { get; set; }
        public HoverStyle Hover { get; set; }
        public SpotlightStyle Spotlight { get; set; }
        public RubberbandStyle Rubberband { get; set; }
    }

    /// <summary>
    /// Besides outline and fill, carries a separate rotation-grip size for touch devices and its
    /// own styling for resize grips.
    /// </summary>
    public class SelectionStyleConfig
    {
        public string Color { get; set; }

        public int? Width { get; set; }

        public string FillColor { get; set; }
        
        public int[] DashPattern { get; set; }
        
        public int? RotationGripSize { get; set; }
        
        public int? RotationGripSizeOnTouchDevice { get; set; }

        public string ResizeGripColor { get; set; }
            
        public string ResizeGripLineColor { get; set; }
            
        public int? ResizeGripLineWidth { get; set; }
            
        public int? ResizeGripSize { get; set; }
    }
    
    
    /// <summary>
    /// HoverStyle and SpotlightStyle have the same members, but each is its own type, so changing
    /// one class leaves the other alone.
    /// </summary>
    public class HoverStyle
    {
        public string Color { get; set; }
        public int? Width { get; set; }
        public string FillColor { get; set; }
        public bool? ShowLabel { get; set; }
        public string TextStyle { get; set; }
        public string TextColor { get; set; }
        
        public int[] DashPattern { get; set; }
    }

    public class SpotlightStyle
    {
        public string Color { get; set; }
        public int? Width { get; set; }
        public string FillColor { get; set; }
        public bool? ShowLabel { get; set; }
        public string TextStyle { get; set; }
        public string TextColor { get; set; }
        
        public int[] DashPattern { get; set; }
    }
    
    public class RubberbandStyle
    {
        public string Color { get; set; }
        public int? Width { get; set; }
        public string FillColor { get; set; }
        
        public int[] DashPattern { get; set; }
    }
}
