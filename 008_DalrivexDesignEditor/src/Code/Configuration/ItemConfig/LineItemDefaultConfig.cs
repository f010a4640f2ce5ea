/*
 * Describes line item defaults on top of the shared item defaults: width, color, whether the width
 * is fixed, the two end points, stroke overprint, and permissions to change width and color.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Contains the line permissions class properties
    /// </summary>
    public class LinePermissionConfig
    {
        public bool? AllowChangeLineWidth;
        public bool? AllowChangeLineColor;
    }

    /// <summary>
    /// Describes line default config during parse notebook
    /// </summary>
    public class LineItemDefaultConfig : ItemDefaultConfig
    {
        public float? Width;
        public string Color;
        public bool? FixedWidth;

        /// <summary>
        /// The end points use the design model's PointF type, not System.Drawing's, so the full
        /// name is needed despite the System.Drawing import.
        /// </summary>
        public DesignAtoms.Model.Math.PointF Point0;
        public DesignAtoms.Model.Math.PointF Point1;

        public bool? OverprintStroke;

        public LinePermissionConfig LinePermissions;
    }
}
