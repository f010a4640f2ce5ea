using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace Dalrivex.DesignAtoms.Convert.Unit
{
    /// <summary>
    /// Converts a <see cref="Unit"></see> object to and from other representations.
    /// </summary>
    public class UnitConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter.
        /// </summary>
        /// 
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false. 
        ///                 </returns>
        /// <param name="context">The type descriptor context that provides formatting support.</param><param name="sourceType">The type you want to convert from.</param>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are added to what the base converter accepts.
            if (!(sourceType == typeof(string)))
                return base.CanConvertFrom(context, sourceType);
            else
                return true;
        }

        /// <summary>
        /// Gets a value indicating whether this converter can convert an object to the specified  destination type using the supplied context.
        /// </summary>
        /// 
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides information about the designer.</param><param name="destinationType">The type you want to convert to.</param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor support lets design-time serialization rebuild a Unit as a
            // constructor call or as a reference to the Unit.Empty field.
            if (destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor))
                return true;
            else
                return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// 
        /// <returns>
        /// An <see cref="T:System.Object"></see> that represents the converted value. 
        ///                 </returns>
        /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This may be null, so you should always check. Also, properties on the context object may also return null.</param><param name="culture">A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed.</param><param name="value">The object to convert.</param><exception cref="T:System.InvalidCastException">The conversion cannot be performed. </exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null input stays null rather than becoming Unit.Empty.
            if (value == null)
                return null;
            // Non-string values go to the base converter, which throws when it cannot convert
            // them.
            string str = value as string;
            if (str == null)
                return base.ConvertFrom(context, culture, value);
            // Surrounding whitespace is ignored, so "" and "  " both give Unit.Empty. Anything
            // else is parsed with the given culture, or with the current culture when none is
            // passed.
            string s = str.Trim();
            if (s.Length == 0)
                return Unit.Empty;
            else
                return Unit.Parse(s, culture ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// 
        /// <returns>
        /// An <see cref="T:System.Object"></see> that represents the converted value.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context. </param><param name="culture">A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed. </param><param name="value">The <see cref="T:System.Object"></see> to convert. </param><param name="destinationType">The <see cref="T:System.Type"></see> to convert the <paramref name="value"></paramref> parameter to. </param><exception cref="T:System.ArgumentNullException">The <paramref name="destinationType"></paramref> parameter is null. </exception><exception cref="T:System.ArgumentException">The <paramref name="value"></paramref> parameter is not a valid value for this converter,  or the <paramref name="value"></paramref> parameter is not an instance of this converter type,  or the <paramref name="value"></paramref> parameter is not null and the <see cref="P:System.ComponentModel.TypeConverter.SupportStandardValues"></see> property  is false for this converter. </exception>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Null and empty units both become an empty string, which ConvertFrom reads back
                // as Unit.Empty. Any non-null value that is not a Unit makes the cast throw
                // InvalidCastException.
                if (value == null || ((Unit)value).IsEmpty)
                    return string.Empty;
                else
                    return ((Unit)value).ToString(culture);
            }
            else
            {
                if (!(destinationType == typeof(InstanceDescriptor)) || value == null)
                    return base.ConvertTo(context, culture, value, destinationType);
                Unit unit = (Unit)value;
                MemberInfo member = null;
                object[] arguments = null;
                if (!unit.IsEmpty)
                {
                    // The arguments built below must stay in the same order as this (double,
                    // UnitType) constructor signature.
                    member = typeof(Unit).GetConstructor(new Type[2]
                    {
            typeof (double),
            typeof (UnitType)
                    });
                    arguments = new object[2] { unit.Value, unit.Type };
                }
                else
                    member = typeof(Unit).GetField("Empty");
                // If the reflected member cannot be found, null is returned instead of an
                // exception.
                if (!(member == null))
                    return new InstanceDescriptor(member, arguments);
                else
                    return null;
            }
        }
    }
}
