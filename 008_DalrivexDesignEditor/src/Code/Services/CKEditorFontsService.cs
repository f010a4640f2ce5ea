using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// The fonts of the rich text editor: a style sheet with an @font-face rule for each requested
    /// font (by PostScript name), whose files are downloaded from api/CKEditor/GetFont by font key.
    /// In advanced mode each font is its own family under its CSS PostScript name; otherwise fonts
    /// are grouped by family, one face for each style.
    /// </summary>
    public class CKEditorFontsService
    {
        private readonly IFontService _fontService;
        private readonly ISpConfiguration _spConfiguration;

        public CKEditorFontsService(IFontService fontService, ISpConfiguration spConfiguration)
        {
            _fontService = fontService;
            _spConfiguration = spConfiguration;
        }

        public string GetFonts(IEnumerable<string> requestedFontsByPsName, bool advancedMode)
        {
            var allFonts = _fontService.AllFontsByPsName;
            var fonts = (requestedFontsByPsName ?? Enumerable.Empty<string>()).Select(psName =>
            {
                if (!allFonts.TryGetValue(psName, out var font))
                {
                    throw new FontNotFoundException($"Font with postscript name \"{psName}\" not found!", null);
                }
                return font;
            }).ToList();

            if (!advancedMode)
            {
                // One face for each family and style: the first requested one.
                fonts = fonts
                    .GroupBy(f => new { f.Family, Style = _fontService.RecognizeFontStyle(f.Style) })
                    .Select(g => g.First())
                    .ToList();
            }

            var baseUrl = $"{UrlUtil.GetApplicationUrl(_spConfiguration.AppUrl, HttpContext.Current)}/api/CKEditor/GetFont";
            var css = new StringBuilder();
            foreach (var font in fonts)
            {
                var style = "normal";
                var weight = "normal";
                if (!advancedMode)
                {
                    var fontStyle = _fontService.RecognizeFontStyle(font.Style);
                    if (fontStyle == FontService.FontStyle.Bold || fontStyle == FontService.FontStyle.BoldItalic) weight = "bold";
                    if (fontStyle == FontService.FontStyle.Italic || fontStyle == FontService.FontStyle.BoldItalic) style = "italic";
                }

                var sources = font.FileNames
                    .Select(file => new { file.Key, Format = GetFormat(file.Value) })
                    .Where(file => file.Format != null)
                    .Select(file => $"url(\"{baseUrl}?fontKey={Uri.EscapeDataString(file.Key)}\") format(\"{file.Format}\")");

                css.AppendLine("@font-face {");
                css.AppendLine($"    font-family: \"{(advancedMode ? _fontService.GetCssPsName(font) : _fontService.GetCssFamilyName(font))}\";");
                css.AppendLine($"    font-style: {style};");
                css.AppendLine($"    font-weight: {weight};");
                css.AppendLine($"    src: {string.Join(", ", sources)};");
                css.AppendLine("}");
            }
            return css.ToString();
        }

        /// <summary>
        /// The path of the font file registered under the key, or null.
        /// </summary>
        public string GetFontPath(string fontKey)
        {
            return _fontService.GetFontPath(fontKey);
        }

        public Task<Stream> GetFont(string fontPath)
        {
            return _fontService.GetFontStreamByPathAsync(fontPath);
        }

        private static string GetFormat(string fileName)
        {
            switch (Path.GetExtension(fileName ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case CKEditorFontConstants.Extentions.Woff2:
                    return "woff2";
                case CKEditorFontConstants.Extentions.Woff:
                    return "woff";
                case CKEditorFontConstants.Extentions.Otf:
                    return "opentype";
                case CKEditorFontConstants.Extentions.Ttf:
                    return "truetype";
                default:
                    return null;
            }
        }
    }
}
