using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// Converts <see cref="Dalrivex.ImageUploader.GradientColor"/> values from strings and to instance descriptors.
    /// </summary>
    public class GradientColorConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether the converter can convert from the given type.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are handled here, other source types by the base converter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns whether the converter can convert to the given type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor lets the designer serialize a value as a constructor call in
            // code.
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value to a <see cref="Dalrivex.ImageUploader.GradientColor"/>.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value as string;

            if (stringValue == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            // Parse errors from the GradientColor constructor propagate to the caller.
            return new GradientColor(stringValue);
        }

        /// <summary>
        /// Converts the given value to the specified type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (value is GradientColor && destinationType == typeof(InstanceDescriptor))
            {
                // Uses the two-color constructor so both colors round-trip; the boolean marks the
                // description as complete.
                ConstructorInfo constructor = typeof(GradientColor).GetConstructor(new Type[] { typeof(Color), typeof(Color) });
                GradientColor gradientColor = (GradientColor)value;
                object[] arguments = new object[] { gradientColor.Color1, gradientColor.Color2 };
                return new InstanceDescriptor(constructor, arguments, true);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
