using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalrivex.ImageUploaderFlash.Resources
{
    /// <summary>
    /// A default value given as a localization key: Value is the text of that key in Language.
    /// Equality is by reference, so two properties sharing a key keep their own attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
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
