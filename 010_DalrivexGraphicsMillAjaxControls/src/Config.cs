/*
 * Reads settings from one named configuration section as a name-value collection. Each property
 * looks the section up again on every access, so nothing is cached. When the section or key is
 * missing, the profile file names give null, the cache download flag gives true, and the cache
 * folder gives a default virtual path.
 */
using System.Configuration;
using System.Collections.Specialized;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public class Config
    {
        private static string _sectionName = "Dalrivex.GraphicsMill.AjaxControls.VectorObjects";

        /// <summary>
        /// Returns null when the section is absent or is not a NameValueCollection, because the
        /// as-cast yields null in both cases.
        /// </summary>
        static NameValueCollection GetSectionCollection()
        {
            var nvc = ConfigurationManager.GetSection(_sectionName) as NameValueCollection;

            return nvc;
        }

        public static string GrayscaleColorProfileFileName
        {
            get
            {
                NameValueCollection nvc = GetSectionCollection();
                if (nvc != null && nvc["GrayscaleColorProfileFileName"] != null)
                    return nvc["GrayscaleColorProfileFileName"].ToString();

                return null;
            }
        }

        public static string RgbColorProfileFileName
        {
            get
            {
                NameValueCollection nvc = GetSectionCollection();
                if (nvc != null && nvc["RgbColorProfileFileName"] != null)
                    return nvc["RgbColorProfileFileName"].ToString();

                return null;
            }
        }

        public static string CmykColorProfileFileName
        {
            get
            {
                NameValueCollection nvc = GetSectionCollection();
                if (nvc != null && nvc["CmykColorProfileFileName"] != null)
                    return nvc["CmykColorProfileFileName"].ToString();

                return null;
            }
        }

        public static bool AllowDownloadImageToCache
        {
            get
            {
                NameValueCollection nvc = GetSectionCollection();
                // Starting at true keeps the default when the key is missing. When the key is
                // present, TryParse overwrites result and sets it to false on a failed parse, so
                // "yes" gives false, while "True" or "false" parse regardless of case.
                bool result = true;
                if (nvc != null && nvc["AllowDownloadImageToCache"] != null)
                    bool.TryParse(nvc["AllowDownloadImageToCache"], out result);

                return result;
            }
        }

        /// <summary>
        /// Folder of the file cache: a virtual path of the site (default ~/VObjectsCache) or an
        /// absolute folder. Outside a web host a virtual path falls back to a folder in the
        /// system temporary folder.
        /// </summary>
        public static string FileCacheFolder
        {
            get
            {
                NameValueCollection nvc = GetSectionCollection();
                // Returns the value exactly as configured, without trimming; an empty value is
                // returned as is instead of the default.
                if (nvc != null && nvc["FileCacheFolder"] != null)
                    return nvc["FileCacheFolder"];

                return "~/VObjectsCache";
            }
        }

    }
}
