using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalrivex.ImageUploader
{
	/// <summary>
	/// The localized default depends on Language, so equality is by reference. Two instances never
	/// compare equal just because they share a resource key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
		Inherited = true, AllowMultiple = false)]
	internal sealed class LocDefaultValueAttribute : DefaultValueAttribute
	{
		private Language _language;

		public LocDefaultValueAttribute(string value)
			: base(value)
		{ }

		public Language Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public override object Value
		{
			// The base value is a resource key, and the localized text for _language is returned
			// instead.
			get { return LocalizationHelper.GetString(_language, (string)base.Value); }
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}
	}
}
