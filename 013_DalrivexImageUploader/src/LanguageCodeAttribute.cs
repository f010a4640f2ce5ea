/*
 * Attaches a language code string to members of the Language enumeration and reads it back through
 * reflection.
 */
using System;

namespace Dalrivex.ImageUploader
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    internal sealed class LanguageCodeAttribute : Attribute
    {
        private readonly string _languageCode;

        public LanguageCodeAttribute(string languageCode)
        {
            _languageCode = languageCode;
        }

        public string LanguageCode
        {
            get { return _languageCode; }
        }

        public static string GetLanguageCode(Language language)
        {
            // Finds the enum field whose name matches the value's ToString and reads only
            // attributes declared directly on that field.
            object[] attributes = typeof(Language).GetField(language.ToString()).GetCustomAttributes(typeof(LanguageCodeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                LanguageCodeAttribute attribute = attributes[0] as LanguageCodeAttribute;

                if (attribute != null)
                {
                    return attribute.LanguageCode;
                }
                
            }
                
            // Reached when the member carries no LanguageCodeAttribute.
            return null;
        }
    }
}
