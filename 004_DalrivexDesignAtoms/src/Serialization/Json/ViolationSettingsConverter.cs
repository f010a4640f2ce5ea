/*
 * Reads violation settings through its base class's type-field handling, naming "type" as the
 * discriminator, and accepts ViolationSettings and any subclass of it.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using System;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class ViolationSettingsConverter : BaseTypeConverter<ViolationSettings>
    {
        private const string _typeFieldName = "type";
        public ViolationSettingsConverter() : base(_typeFieldName) { }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ViolationSettings) || objectType.IsSubclassOf(typeof(ViolationSettings));
        }
    }
}
