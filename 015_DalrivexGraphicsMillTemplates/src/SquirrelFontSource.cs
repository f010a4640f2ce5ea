using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Collections.Generic;

using System.Globalization;

namespace Dalrivex.GraphicsMill.Templates
{
    /// <summary>
    /// SquirrelFontSource class implements searching and downloading missing font on fontsquirrel.com website
    /// </summary>
    public sealed class SquirrelFontSource : IFontSource
    {
        /// <summary>
        /// List of fonts on Squirrel
        /// </summary>
        JArray fontList;

        private readonly string allFontListUrl = "https://www.fontsquirrel.com/api/fontlist/all";
        private readonly string kitDownloadUrl = "https://www.fontsquirrel.com/fontfacekit/{0}";
        private readonly string faceDownloadUrl = "https://www.fontsquirrel.com/fonts/download/{0}";

        /// <summary>
        /// Return path to font file
        /// </summary>
        string IFontSource.GetFont(string psName, string cachePath)
        {
            // The catalogue is fetched once per instance and reused for every later lookup; a
            // failure here is not caught, so a network or parse error propagates to the caller.
            if (fontList == null)
            {
                fontList = GetFontList(allFontListUrl);
            }
			//Font can be added by family name or subFamily name
			foreach (string family in Tools.ParseFamilyName(psName))
			{
				foreach (string familyUrlName in GetFamilyUrlNames(family))
				{
					//If font in font-kit archive - add it to library
					IEnumerable<string> fontKit = GetArchiveFiles(string.Format(CultureInfo.CurrentCulture, kitDownloadUrl, familyUrlName), cachePath);
					// Count() enumerates the result; an empty result means the kit download failed
					// or held no font files, so the plain download link is tried with the
					// lowercased family name instead.
					if (fontKit.Count() == 0)
					{//Else add font family from original file
						fontKit = GetArchiveFiles(string.Format(CultureInfo.CurrentCulture, faceDownloadUrl, family.ToLower(CultureInfo.CurrentCulture)), cachePath);
					}

					string matchedFont = string.Empty;
					// Each downloaded package is checked against the full psName; the first
					// package that yields a match ends the search, otherwise the next url name or
					// family is tried.
					if (Tools.DeleteUnmatchedFonts(fontKit,psName,ref matchedFont))
					{						
						return matchedFont;	
					}
				}
			}
            // Empty string, not null, signals that no package contained the requested font.
            return string.Empty;
        }

        /// <summary>
        /// Get all family_urlname strings that considered family in parameter
        /// Font names are different for API and download files links
        /// </summary>
        /// <param name="family">Font family name (like AdamCG...)</param>
        private IEnumerable<string> GetFamilyUrlNames(string family)
        {
			List<string> list = new List<string>();

            // Matching is a case-insensitive substring test, so "Adam" also matches every
            // family_urlname containing it; entries without family_urlname are skipped.
            var tmpList = fontList.Children<JObject>()
				.Where(c => c["family_urlname"] != null && c["family_urlname"].ToString().ToLower(CultureInfo.CurrentCulture).Contains(family.ToLower(CultureInfo.CurrentCulture)))
				.Select(kit => kit["family_urlname"].ToString()).ToList();

			list.AddRange(tmpList);

			return list;
        }

        /// <summary>
        /// Download "font-kit" with all variations
        /// </summary>
        /// <param name="url">Font-kit web address</param>
        /// <returns>List of font files in extracted .zip</returns>
        private static IEnumerable<string> GetArchiveFiles(string url, string cachePath)
        {
            try
            {
                using (var wc = new WebClient())
                {
                    using (MemoryStream ms = new MemoryStream(wc.DownloadData(FontSourceSettings.Address(url))))
                    {
						return Tools.ExtractFontFilesFromZip(ms, cachePath);
                    }
                }
            }
            catch (WebException)
            {
                // Only WebException is turned into an empty list; zip or file errors still
                // propagate.
                return new List<string>();
            }
        }

        /// <summary>
        /// Download list of all fonts on Squirrel
        /// </summary>
        /// <param name="url">allFontListUrl - path to all-font list</param>
        /// <returns>List of fonts as a JSON array</returns>
        private static JArray GetFontList(string url)
        {
            using (var wc = new WebClient())
            {
                return JArray.Parse(wc.DownloadString(FontSourceSettings.Address(url)));
            }
        }
    }
}
