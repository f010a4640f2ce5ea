/*
 * Produces CSS @font-face rules for fonts requested by PostScript name, looking each one up among
 * the font service's installed fonts. In simple mode the fonts are grouped by family and reduced
 * to one per recognized style. Each is then emitted under its family name with a matching
 * font-style and font-weight, so a browser can choose faces within a family. In advanced mode
 * every requested font gets its own rule, named by its CSS PostScript name, with normal style and
 * weight. Each rule's src lists URLs to a GetCssFont endpoint under the given base URL, one per
 * font file with a known extension.
 */
using Dalrivex.DesignAtoms.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dalrivex.DesignAtoms.Controllers
{
    public class MobileTextEditorCssFontGenerator
    {
        private readonly IFontService _fontService;
        private readonly Logger _logger;

        public MobileTextEditorCssFontGenerator(IFontService fontService, Logger logger)
        {
            _fontService = fontService;
            _logger = logger;
        }

        public string GetFonts(IEnumerable<string> requestedFontsByPsName, bool advancedMode, string baseUrl)
        {
            var installedFonts = _fontService.AllFontsByPsName;

            // The lookup is deferred, so an unknown name throws FontNotFoundException only when
            // the sequence is enumerated below, not here; each mode enumerates it once.
            IEnumerable<FontService.FontData> requestedFonts = requestedFontsByPsName
                .Select(psName =>
                {
                    try
                    {
                        return installedFonts[psName];
                    }
                    catch (KeyNotFoundException ex)
                    {
                        throw new Exceptions.FontNotFoundException("Font with postscript name \"" + psName + "\" not found!", ex);
                    }
                });


            var result = new StringBuilder();

            if (!advancedMode)
            {
                var filteredFonts = new List<FontService.FontData>();
                // Within each family, fonts are bucketed by recognized style and only the first
                // font of each bucket is kept. When a family has an Other bucket next to any other
                // bucket, the Other bucket is dropped. For example, a family with Bold, Italic and
                // Other faces gives two rules, while a family of only Other faces keeps one.
                foreach (var fontsGroupedByFamily in requestedFonts.ToLookup(f => f.Family, f => f))
                {
                    var fontsGroupedByStyle = fontsGroupedByFamily.ToLookup(f => _fontService.RecognizeFontStyle(f.Style), f => f);
                    if (fontsGroupedByStyle.Count > 1 && fontsGroupedByStyle.Contains(FontService.FontStyle.Other))
                    {
                        filteredFonts.AddRange(fontsGroupedByStyle
                            .Where(g => g.Key != FontService.FontStyle.Other)
                            .Select(g => g.First()));
                    }
                    else
                    {
                        filteredFonts.AddRange(fontsGroupedByStyle.Select(g => g.First()));
                    }
                }

                requestedFonts = filteredFonts;
            }

            foreach (var font in requestedFonts)
            {
                result.AppendLine(GetFontFace(font, advancedMode, baseUrl));
                result.AppendLine();
            }

            return result.ToString();
        }

        private string GetFontFace(FontService.FontData requestedFont, bool advancedMode, string baseUrl)
        {
            // Advanced mode keeps both values at normal, as does any style other than the three
            // matched below.
            string style = "normal", weight = "normal";
            if (!advancedMode)
            {
                switch (_fontService.RecognizeFontStyle(requestedFont.Style))
                {
                    case FontService.FontStyle.Bold:
                        weight = "bold";
                        break;
                    case FontService.FontStyle.Italic:
                        style = "italic";
                        break;
                    case FontService.FontStyle.BoldItalic:
                        weight = "bold";
                        style = "italic";
                        break;
                }
            }

            // The placeholders are swapped in order. In simple mode the name is the CSS family
            // name, so rules for one family share a font-family.
            return @"
                @font-face {
                    font-family: ""<NAME>"";
                    font-style: <STYLE>;
                    font-weight: <WEIGHT>;
                    src: <SRC>;
                }"
                    .Replace("<NAME>", advancedMode ? _fontService.GetCssPsName(requestedFont) : _fontService.GetCssFamilyName(requestedFont))
                    .Replace("<STYLE>", style)
                    .Replace("<WEIGHT>", weight)
                    .Replace("<SRC>", GetFontSrc(requestedFont, baseUrl));
        }

        private string GetFontSrc(FontService.FontData requestedFont, string baseUrl)
        {
            return GetLocalFontSrc(requestedFont, baseUrl);
        }

        private string GetFontUrl(string postScriptName, string baseUrl)
        {
            // The key is escaped as URI data, so key "My Font" with base "/api" gives
            // "/api/GetCssFont?fontKey=My%20Font".
            return baseUrl + "/GetCssFont?fontKey=" + Uri.EscapeDataString(postScriptName);
        }

        private string GetLocalFontSrc(FontService.FontData requestedFont, string baseUrl)
        {
            StringBuilder result = new StringBuilder();

            var count = 0;
            var total = requestedFont.FileNames.Count;

            // Every entry but the first one written is preceded by a comma, so a skipped unknown
            // extension leaves no stray separator.
            foreach (var fontFile in requestedFont.FileNames)
            {
                count++;
                string path = fontFile.Value.ToLower();
                // Each entry's key, not its file path, goes into the URL; the path is used only
                // for its extension.
                string url = GetFontUrl(fontFile.Key, baseUrl);
                string format;
                // TrueType and OpenType files are both declared as "truetype". Any other extension
                // is logged and left out, so a font whose files all have unknown extensions gets
                // an empty src.
                var fExt = System.IO.Path.GetExtension(path).ToLowerInvariant().TrimStart('.');
                switch (fExt)
                {
                    case "ttf":
                    case "otf":
                        format = "truetype";
                        break;

                    case "woff":
                        format = "woff";
                        break;

                    default:
                        _logger.Warn("Unknown font extension: " + fExt);
                        continue;
                }

                var prefix = result.Length > 0 ? "," : "";
                result.Append(prefix + " url(\"" + url + "\") format(\"" + format + "\")");
            }
            return result.ToString();
        }
    }
}
