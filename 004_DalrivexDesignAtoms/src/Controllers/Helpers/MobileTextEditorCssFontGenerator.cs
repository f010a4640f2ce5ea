/*
 * Builds a CSS stylesheet of @font-face rules for the requested PostScript font names. GetFonts
 * resolves each name through the font service. Outside advanced mode, it collapses the fonts to
 * one face per family and recognized style. GetFontFace then fills a rule template for each font,
 * and GetLocalFontSrc builds its src list from the font's files. Each file is served through a
 * GetCssFont URL keyed by the file entry's key, and files with an unknown extension are skipped.
 */
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dalrivex.DesignAtoms.Controllers.Helpers
{
    public class MobileTextEditorCssFontGenerator
    {
        private readonly Services.IFontService _fontService;
        private readonly Logger _logger;

        public MobileTextEditorCssFontGenerator(Services.IFontService fontService, Logger logger)
        {
            _fontService = fontService;
            _logger = logger;
        }

        /// <summary>
        /// The Select is lazy, so a missing name raises FontNotFoundException only when the fonts
        /// are enumerated. That happens at ToLookup outside advanced mode, or in the final loop in
        /// advanced mode. In advanced mode, a name requested twice yields two identical rules.
        /// Outside advanced mode, duplicates collapse into one rule.
        /// </summary>
        public string GetFonts(IEnumerable<string> requestedFontsByPsName, bool advancedMode, string baseUrl)
        {
            var fontsDictionary = _fontService.AllFontsByPsName;
            var taggedFonts = requestedFontsByPsName.Select(psName =>
            {
                try
                {
                    return fontsDictionary[psName];
                }
                catch (KeyNotFoundException e)
                {
                    // Rethrows the dictionary miss as the library's own exception type and keeps
                    // the original as the inner exception.
                    throw new FontNotFoundException($"Font with postscript name \"{psName}\" not found!", e);
                }
            });

            var sb = new StringBuilder();

            if (!advancedMode)
            {
                // Grouping by family, then by recognized style, leaves one face per family and
                // style. This lets the browser choose a face through font-weight and font-style.
                var familyStyleGroup = taggedFonts.ToLookup(f => f.Family, f => f);

                var requestedFonts = new List<FontService.FontData>();

                foreach (var familyGroup in familyStyleGroup)
                {
                    var styleGroup = familyGroup.ToLookup(f => _fontService.RecognizeFontStyle(f.Style), f => f);

                    // Within a family, a font whose style is recognized as Other is dropped
                    // whenever another style exists. For example, a family with Bold, Italic and
                    // Other fonts emits only the Bold and Italic faces. A family with only Other
                    // fonts keeps one of them.
                    if (styleGroup.Count > 1 && styleGroup.Contains(FontService.FontStyle.Other))
                    {
                        // Only the first font of each style group is kept, so a second Bold font
                        // in the same family is ignored.
                        requestedFonts.AddRange(styleGroup.Where(g => g.Key != FontService.FontStyle.Other).Select(g => g.First()));
                    }
                    else
                        requestedFonts.AddRange(styleGroup.Select(g => g.First()));
                }

                taggedFonts = requestedFonts;
            }

            foreach (var requestedFont in taggedFonts)
            {
                sb.AppendLine(GetFontFace(requestedFont, advancedMode, baseUrl));
                // The extra empty line separates consecutive rules.
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// In advanced mode, the style and weight stay "normal" and the font-family is the CSS
        /// PostScript name, so each font becomes its own family. Otherwise the family name is used,
        /// and Bold, Italic and BoldItalic set the weight and style; any other recognized style
        /// stays normal and normal.
        /// </summary>
        private string GetFontFace(FontService.FontData requestedFont, bool advancedMode, string baseUrl)
        {
            var styleName = "normal";
            var weight = "normal";

            if (!advancedMode)
            {
                switch (_fontService.RecognizeFontStyle(requestedFont.Style))
                {
                    case FontService.FontStyle.Bold:
                        weight = "bold";
                        break;
                    case FontService.FontStyle.Italic:
                        styleName = "italic";
                        break;
                    case FontService.FontStyle.BoldItalic:
                        weight = "bold";
                        styleName = "italic";
                        break;
                }
            }

            var fontTemplate = @"
                @font-face {
                    font-family: ""<NAME>"";
                    font-style: <STYLE>;
                    font-weight: <WEIGHT>;
                    src: <SRC>;
                }";

            // The placeholders are replaced in order: name, then style, then weight, then src.
            var font = fontTemplate
                    .Replace("<NAME>", advancedMode ? _fontService.GetCssPsName(requestedFont) : _fontService.GetCssFamilyName(requestedFont))
                    .Replace("<STYLE>", styleName)
                    .Replace("<WEIGHT>", weight)
                    .Replace("<SRC>", GetFontSrc(requestedFont, baseUrl));

            return font;
        }

        private string GetFontSrc(FontService.FontData requestedFont, string baseUrl)
        {
            return GetLocalFontSrc(requestedFont, baseUrl);
        }

        /// <summary>
        /// The key is escaped as a query value; for example, baseUrl "/api" with key "My Font"
        /// gives "/api/GetCssFont?fontKey=My%20Font".
        /// </summary>
        private string GetFontUrl(string postScriptName, string baseUrl)
        {
            return $"{baseUrl}/GetCssFont?fontKey={Uri.EscapeDataString(postScriptName)}";
        }

        /// <summary>
        /// Each entry in FileNames gives a URL key (its Key) and a file name (its Value); only the
        /// extension of the file name decides the CSS format. The result is an empty string when no
        /// file has a known extension.
        /// </summary>
        private string GetLocalFontSrc(FontService.FontData requestedFont, string baseUrl)
        {
            var sb = new StringBuilder();

            int filesCounter = 0;
            int filesCount = requestedFont.FileNames.Count;

            foreach (var fontFile in requestedFont.FileNames)
            {
                filesCounter++;
                var fontFileName = fontFile.Value.ToLower();
                var fontUrl = GetFontUrl(fontFile.Key, baseUrl);

                string format;
                // The name is lowercased before the extension is taken, so "A.TTF" matches "ttf".
                // Both ttf and otf are labelled "truetype".
                var extension = System.IO.Path.GetExtension(fontFileName).ToLowerInvariant().TrimStart('.');
                switch (extension)
                {
                    case "ttf":
                    case "otf":
                        format = "truetype";
                        break;
                    case "woff":
                        format = "woff";
                        break;
                    default:
                        _logger.Warn("Unknown font extension: " + extension);
                        // An unknown extension is logged and that file is skipped, so the file
                        // adds no entry to src.
                        continue;
                }

                // Every entry is preceded by a comma except the first one written to src.
                var delimiter = sb.Length > 0 ? "," : "";

                // For files a.ttf and b.woff, this yields ` url("…") format("truetype"), url("…")
                // format("woff")`.
                sb.Append($"{delimiter} url(\"{fontUrl}\") format(\"{format}\")");
            }

            return sb.ToString();
        }
    }
}
