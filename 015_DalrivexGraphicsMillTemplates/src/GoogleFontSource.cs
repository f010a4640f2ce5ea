/*
 * Resolves a font name to a locally cached font file using a remote web-font catalogue. The
 * catalogue JSON is fetched on the first GetFont call and kept in _fontList for later calls. For
 * each family parsed from the name, GetPossibleFonts saves the files of every matching catalogue
 * family into cachePath. Tools.DeleteUnmatchedFonts then picks the result from those paths, and an
 * empty string means no family produced one.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;

namespace Dalrivex.GraphicsMill.Templates
{
    /// <summary>
    ///     Google Web fonts plugin
    /// </summary>
    public sealed class GoogleFontSource : IFontSource
    {
        private readonly string _apiKey = "";
        private readonly string _webFontsUrl = "https://www.googleapis.com/webfonts/v1/webfonts?key={0}";
        private JObject _fontList;

        /// <param name="apiKey">No checks will be performed on apiKey - user need to make sure he supplied proper key with enough usage quota</param>
        public GoogleFontSource(string apiKey)
        {
            _apiKey = apiKey;
        }

        string IFontSource.GetFont(string fontName, string cachePath)
        {
            // The key fills the {0} placeholder of the URL template.
            if (_fontList == null) _fontList = GetFontList(string.Format(CultureInfo.CurrentCulture, _webFontsUrl, _apiKey));

            string[] families = Tools.ParseFamilyName(fontName);
            foreach (string family in families) {
                IEnumerable<string> possibleFonts = GetPossibleFonts(family, cachePath);
                string approvedFont = string.Empty;
                // The first family for which DeleteUnmatchedFonts returns true wins, and its ref
                // output is returned, so later families are not tried.
                if (Tools.DeleteUnmatchedFonts(possibleFonts, fontName, ref approvedFont)) return approvedFont;
            }

            return string.Empty;
        }

        private IEnumerable<string> GetPossibleFonts(string family, string cachePath)
        {
            List<string> fonts = new List<string>();
            // Matching is a lowercase substring test against the catalogue family with spaces
            // removed, so a parsed family "opensans" matches "Open Sans".
            foreach (JToken item in ((JToken) _fontList).SelectToken("items")
                .Where(item => item["family"].ToString().Replace(" ", "").ToLower(CultureInfo.CurrentCulture)
                    .Contains(family.ToLower(CultureInfo.CurrentCulture))).ToList()) {
                foreach (JToken token in (IEnumerable<JToken>) item["files"]) {
                    // Each files entry is a property whose name is the variant key and whose value
                    // is the download address.
                    JProperty fileName = (JProperty) token;
                    using (WebClient webClient = new WebClient()) {
                        byte[] fileContent = webClient.DownloadData(FontSourceSettings.Address(fileName.Value.ToString()));
                        // The cache name is the space-free family, a dash, the variant key and the
                        // address's extension, for example OpenSans-regular.ttf.
                        string fileNameExt = Path.Combine(cachePath,
                            string.Format(CultureInfo.CurrentCulture, "{0}-{1}{2}",
                                item["family"].ToString().Replace(" ", ""), fileName.Name,
                                Path.GetExtension(fileName.Value.ToString())));
                        if (File.Exists(fileNameExt)) continue;
                        using (MemoryStream sourceStream = new MemoryStream(fileContent)) {
                            using (FileStream destinationStream = new FileStream(fileNameExt, FileMode.Create))
                                sourceStream.CopyTo(destinationStream);
                        }

                        fonts.Add(fileNameExt);
                    }
                }
            }

            return fonts;
        }

        private static JObject GetFontList(string url)
        {
            using (WebClient webClient = new WebClient()) return JObject.Parse(webClient.DownloadString(FontSourceSettings.Address(url)));
        }
    }
}
