/*
 * Specialises BaseTypeConverter for LayoutSettings by passing "type" to its constructor;
 * LayoutItemConverter registers it while processing layout items.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    public class LayoutSettingsConverter : BaseTypeConverter<LayoutSettings>
    {
        public LayoutSettingsConverter()
            : base("type")
        {
        }
    }
}
