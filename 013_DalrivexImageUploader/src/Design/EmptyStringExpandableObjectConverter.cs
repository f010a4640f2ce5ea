using System;
using System.ComponentModel;
using System.Globalization;

namespace Dalrivex.ImageUploader.Design
{
	/// <summary>
	/// Shows nested settings objects in the property grid with no summary text. Every other
	/// conversion is left to the base converter.
	/// </summary>
	class EmptyStringExpandableObjectConverter : ExpandableObjectConverter
	{
		public EmptyStringExpandableObjectConverter(): base(){}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Any string conversion yields empty, whatever the value.
			if (destinationType == typeof(string))
				return string.Empty;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
