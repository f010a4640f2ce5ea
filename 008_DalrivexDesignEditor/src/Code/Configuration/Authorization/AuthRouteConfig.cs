/*
 * Defines one route rule read from configuration: a required name (the key) and path, an optional
 * method list that defaults to "*", an auth flag that defaults to true, and an unsafe-HTTP mode.
 * The two converters below turn the raw attribute text into a string array and an enum value.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace Dalrivex.DesignEditor.Code.Configuration.Authorization
{
	public class AuthRouteConfig : ConfigurationElement
	{
		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("path", IsKey = false, IsRequired = true)]
		public string Path
		{
			get { return (string)this["path"]; }
			set { this["path"] = value; }
		}

		[ConfigurationProperty("methods", IsKey = false, IsRequired = false, DefaultValue = "*")]
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] Methods
		{
			get { return (string[])this["methods"]; }
			set
			{
				// Assigning null leaves the stored value unchanged.
				if (value != null)
					this["methods"] = String.Join(",", value);
			}
		}

		[ConfigurationProperty("authRequired", IsKey = false, IsRequired = false, DefaultValue = true)]
		public bool IsAuthRequired
		{
			get { return (bool)this["authRequired"]; }
			set { this["authRequired"] = value; }
		}

		[ConfigurationProperty("unsafeHttpMode", IsKey = false, IsRequired = false, DefaultValue = UnsafeHttpMode.Default)]
		[TypeConverter(typeof(EnumConfigConverter<UnsafeHttpMode>))]
		public UnsafeHttpMode UnsafeHttpMode
		{
			get { return (UnsafeHttpMode)this["unsafeHttpMode"]; }
			set { this["unsafeHttpMode"] = value; }
		}
	}

	class EnumConfigConverter<T> : ConfigurationConverterBase
		where T : struct
	{
		public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo ci, Object data)
		{
			// Parsing ignores case. Text that is not a member name of T yields T's zero value
			// instead of throwing.
			return Enum.TryParse((string)data, true, out T value) ? value : default(T);
		}
	}

	class StringArrayConverter : ConfigurationConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo ci, object data)
		{
			var value = (string)data;
			// A missing value becomes an empty array, not null.
			if (value == null)
				return new string[0];
			// Empty pieces are dropped before trimming. So "GET,,POST" gives GET and POST, while
			// "GET, ,POST" keeps an empty entry from the blank piece.
			return value
			   .Split(new[] { ',' })
			   .Where(segment => !String.IsNullOrEmpty(segment))
			   .Select(m => m.Trim())
			   .ToArray();
		}
	}
}
