using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignEditor.Code.Configuration.ItemConfig
{
    /// <summary>
    /// Describes content item default config during parse notebook
    /// </summary>
    public class ContentItemDefaultConfig : RectangleItemDefaultConfig
    {
        /// <summary>
        /// Null means no mask opacity was configured.
        /// </summary>
        public float? MaskOpacity;
    }
}
