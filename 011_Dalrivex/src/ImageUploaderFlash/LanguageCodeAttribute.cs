/*
 * Attaches a code string to Language enum fields and reads it back by reflection; the renderer
 * uses that code to pick the client-side language object.
 */
using System;

namespace Dalrivex.ImageUploaderFlash
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    sealed class LanguageCodeAttribute : Attribute
    {
        readonly string _languageCode;

        public LanguageCodeAttribute(string languageCode)
        {
            _languageCode = languageCode;
        }

        public string LanguageCode
        {
            get { return _languageCode; }
        }

        /// <summary>
        /// Finds the Language field whose name matches the value and returns the code from its
        /// attribute. Returns null when that field carries no LanguageCodeAttribute.
        /// </summary>
        public static string GetLanguageCode(Language language)
        {
            object[] attributes = typeof(Language).GetField(language.ToString()).GetCustomAttributes(typeof(LanguageCodeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                LanguageCodeAttribute languageCodeAttribute = attributes[0] as LanguageCodeAttribute;
                if (languageCodeAttribute != null)
                {
                    return languageCodeAttribute.LanguageCode;
                }
            }
            return null;
        }
    }
}
