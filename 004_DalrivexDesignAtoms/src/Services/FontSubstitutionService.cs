/*
 * Finds the fonts of a surface, product, group or text item that the font service reports missing.
 * It rewrites those text items in place and returns the names that are still missing. Each public
 * entry point gathers missing names through the product handler and font service, then passes
 * every text item to the private per-item method. That method fixes the item's own font and
 * applies the same rules to the span styles in its Text and OriginalText. A name is first looked
 * up in FontRemaps. Otherwise a PostScript name is built from family and style through a font
 * registry, and when substitution is enabled a configured or default substitute font is set.
 * ValidateSubstitutionFontPostScriptName checks the configured substitute once, at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;

namespace Dalrivex.DesignAtoms.Services
{
    public class FontSubstitutionService : IFontSubstitutionService
    {
        private readonly IFontService _fontService;
        private readonly IConfiguration _configuration;
        private readonly IProductHandler _productHandler;

        public FontSubstitutionService(IFontService fontService, IConfiguration configuration, IProductHandler productHandler)
        {
            _fontService = fontService;
            _configuration = configuration;
            _productHandler = productHandler;
        }

        /// <summary>
        /// Returns at once when no surface font is missing, so no item is touched. Otherwise the
        /// same missing array is shared by every text item on the surface. The result joins the
        /// non-empty missing PostScript names with the unresolved "Family Style" strings and
        /// removes duplicates. For example, missed {"A", ""} and full names {"Fam Bold", "Fam
        /// Bold"} give {"A", "Fam Bold"}.
        /// </summary>
        public ICollection<string> SubstituteFonts(Surface surface)
        {
            // ToArray runs the filter once, so the Contains checks made for each item don't
            // enumerate it again.
            var missedFonts = _fontService.FilterMissedFonts(_productHandler.GetSurfaceFonts(surface))
                .ToArray();

            if (missedFonts.Empty())
            {
                return Array.Empty<string>();
            }

            var missedFullNames = new List<string>();
            foreach (BaseTextItem textItem in surface.GetAllItems().OfType<BaseTextItem>())
            {
                SubstituteFonts(textItem, missedFonts, missedFullNames);
            }

            // Create resulting missed fonts list containing: 
            // (a) original font postscript names
            // (b) extracted from rich text part
            // (c) extracted from family and style
            var finalMissedPostscriptNames = missedFonts
                .Where(f => !string.IsNullOrEmpty(f))
                .Concat(missedFullNames)
                .Distinct()
                .ToList();

            return finalMissedPostscriptNames;
        }

        /// <summary>
        /// Works like the surface overload, but over the product's fonts and all of the product's
        /// items.
        /// </summary>
        public ICollection<string> SubstituteFonts(Product product)
        {
            var missedFonts = _fontService.FilterMissedFonts(_productHandler.GetProductFonts(product))
                .ToArray();

            if (missedFonts.Empty())
            {
                return Array.Empty<string>();
            }

            var missedFullNames = new List<string>();
            foreach (BaseTextItem textItem in product.GetAllItems().OfType<BaseTextItem>())
            {
                SubstituteFonts(textItem, missedFonts, missedFullNames);
            }

            // Create resulting missed fonts list containing: 
            // (a) original font postscript names
            // (b) extracted from rich text part
            // (c) extracted from family and style
            var finalMissedPostscriptNames = missedFonts
                .Where(f => !string.IsNullOrEmpty(f))
                .Concat(missedFullNames)
                .Distinct()
                .ToList();

            return finalMissedPostscriptNames;
        }

        /// <summary>
        /// The item's own font is changed only when its PostScript name is in the missed
        /// collection. Its rich text spans are processed either way. Family and style pairs that
        /// can't be resolved are appended to missedFullNames, which the caller owns.
        /// </summary>
        private void SubstituteFonts(BaseTextItem textItem, ICollection<string> missedPostscriptNames, ICollection<string> missedFullNames)
        {
            // A null or empty PostScript name passes this check only when the missed collection
            // itself contains that value.
            if (missedPostscriptNames.Contains(textItem.Font.PostScriptName))
            {
                var font = textItem.Font;

                // Some older samples shapshots contain old postscript names (e.g. Vinque-Light)
                // But the font access might require some additional permissions, so try to remap it first.
                if (!string.IsNullOrEmpty(font.PostScriptName) && _fontService.FontRemaps.ContainsKey(font.PostScriptName))
                {
                    // Font was remapped
                    var newFontName = _fontService.FontRemaps[font.PostScriptName];
                    // Only PostScriptName changes here; Family and Style keep their values.
                    textItem.Font.PostScriptName = newFontName;
                    // missedPostscriptNames were already filtered, so it is guaranteed here that we do not need to 
                    // update missedPostscriptNames array again and just keep going. 
                }
                else
                {
                    // Stays null unless it is resolved from family and style. Null makes the
                    // branches below fall back to the configured substitute.
                    string substitutionFontName = null;
                    // Taken only when the PostScript name is empty and both Family and Style are
                    // set.
                    if (string.IsNullOrEmpty(font.PostScriptName) && !string.IsNullOrEmpty(font.Family) && !string.IsNullOrEmpty(font.Style))
                    {
                        // As a workaround some producers store only Style and Family in product.
                        // And only build postscript name on load 

                        // Style and Family must be cleaned once postscript name will be resolved,
                        // because otherwise it will be used to resolve the font on customer's side.

                        substitutionFontName = GetPostscriptNameFromFamilyAndStyle(font.Family, font.Style);
                        if (substitutionFontName != null)
                        {
                            font.Family = null;
                            font.Style = null;
                        }
                        else
                        {
                            // Records the pair as, for example, "Fam Bold". The item keeps its
                            // family and style unless substitution is enabled below.
                            missedFullNames.Add(textItem.Font.Family + " " + textItem.Font.Style);
                        }
                    }

                    // Apply substitution
                    if (_configuration.FontSubstitutionEnabled)
                    {
                        // Fallback order: the name resolved from family and style, then the
                        // configured substitute, then the font service default.
                        textItem.Font.PostScriptName = substitutionFontName ??
                                                       _configuration.SubstitutionFontPostScriptName ?? 
                                                       _fontService.DefaultPostscriptName;
                        // Cleared in every enabled-substitution case, so only the PostScript name
                        // identifies the font afterwards.
                        textItem.Font.Family = null;
                        textItem.Font.Style = null;
                    }
                    else if (substitutionFontName != null)
                    {
                        // FontSubstitutionEnabled == false, but postscript name was built from style/family
                        // So apply it
                        textItem.Font.PostScriptName = substitutionFontName;
                    }
                }
            }

            // Spans in both texts are rewritten even when the item's own font was not missing.
            // Unresolved family and style spans add to missedFullNames.
            textItem.Text = SubstituteRichTextFonts(textItem.Text, missedPostscriptNames, missedFullNames);
            textItem.OriginalText = SubstituteRichTextFonts(textItem.OriginalText, missedPostscriptNames, missedFullNames);
        }

        /// <summary>
        /// Walks the group breadth-first with a queue. Only child groups and text items are
        /// enqueued, and child groups with null Items are skipped. The result of each text item is
        /// appended without removing duplicates, so a font missing in two items appears twice.
        /// </summary>
        public ICollection<string> SubstituteFonts(GroupItem groupItem)
        {
            // Do not subtitute group item fonts if it is null
            var result = new List<string>();
            if (groupItem.Items == null)
            {
                return result;
            }

            var queue = new Queue<Item>();
            queue.Enqueue(groupItem);
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                if (item is GroupItem groupChildItem)
                {
                    if (groupChildItem.Items == null)
                    {
                        continue;
                    }

                    foreach (var child in groupChildItem.Items)
                    {
                        if (child is GroupItem || child is BaseTextItem)
                        {
                            queue.Enqueue(child);
                        }
                    }
                }
                else if (item is BaseTextItem baseTextItem)
                {
                    result.AddRange(SubstituteFonts(baseTextItem));
                }
            }

            return result;
        }

        /// <summary>
        /// Collects this item's fonts and keeps the missing ones. Substitution runs only if any are
        /// missing. The returned list holds those names plus the unresolved "Family Style" strings,
        /// without null or empty entries and without removing duplicates.
        /// </summary>
        public ICollection<string> SubstituteFonts(BaseTextItem textItem)
        {
            var itemFonts = _productHandler.GetItemFonts(textItem);
            var missedFunctionList = _fontService.FilterMissedFonts(itemFonts).ToList();

            var missedFullFontName = new List<string>();
            if (missedFunctionList.Any())
            {
                SubstituteFonts(textItem, missedFunctionList, missedFullFontName);
            }

            // The full names are added only after substitution, so during the rich text pass a
            // span's font-name that equals a "Family Style" string is not treated as a missing
            // PostScript name.
            missedFunctionList.AddRange(missedFullFontName);
            missedFunctionList.RemoveAll(string.IsNullOrEmpty);

            return missedFunctionList;
        }

        /// <summary>
        /// True when the font service reports none of the item's fonts as missing. Unlike
        /// SubstituteFonts, this changes nothing.
        /// </summary>
        public bool AllFontsAvailable(BaseTextItem textItem)
        {
            return _fontService.FilterMissedFonts(_productHandler.GetItemFonts(textItem)).Empty();
        }

        /// <summary>
        /// Checks if font specified in tenant configuration is present in system
        /// Should be invoked on service startup in order to avoid runtime errors
        /// </summary>
        /// <exception cref="FontMissingException">Thrown when font specified in configuration is not present</exception>
        public void ValidateSubstitutionFontPostScriptName()
        {
            // With no configured substitute there is nothing to check; substitution then falls
            // back to DefaultPostscriptName.
            if (_configuration.SubstitutionFontPostScriptName == null)
            {
                return;
            }

            // Checked only when substitution is enabled, so a configured but absent font passes
            // while substitution is off.
            if (_configuration.FontSubstitutionEnabled &&
                !_fontService.AllFontsByPsName.ContainsKey(_configuration.SubstitutionFontPostScriptName))
            {
                throw new FontMissingException(
                    $"Substitution font '{_configuration.SubstitutionFontPostScriptName}' is missing");
            }
        }

        /// <summary>
        /// The callback receives each span's style dictionary, whose values are string arrays of
        /// which only the first element is read. It returns false for a span that has neither a
        /// missing font-name nor a family and style pair without a font-name, and true otherwise.
        /// </summary>
        private string SubstituteRichTextFonts(string text, ICollection<string> missedPostscriptNames, ICollection<string> missedFullNames)
        {
            return TextUtils.ProcessSpanStyles(text,
                spanStyleDict =>
                {                    
                    var missedPsName = spanStyleDict.ContainsKey("font-name") && missedPostscriptNames.Contains(spanStyleDict["font-name"][0]);
                    // A family and style span without a font-name is handled whether or not that
                    // font is actually missing.
                    var missedFamilyOrStyle = !spanStyleDict.ContainsKey("font-name") && spanStyleDict.ContainsKey("font-family") && spanStyleDict.ContainsKey("font-style");

                    if (!missedPsName && !missedFamilyOrStyle)
                        return false;

                    string newFontName = null;
                    // The family and style pair takes priority. It is removed from the span even
                    // when it can't be resolved, so the span then relies on the font-name set
                    // below, and has no font name if substitution is off.
                    if (missedFamilyOrStyle)
                    {
                        // Trying to get font by family-style
                        string family = spanStyleDict["font-family"][0];
                        string style = spanStyleDict["font-style"][0];

                        newFontName = GetPostscriptNameFromFamilyAndStyle(family, style);

                        if (newFontName == null)
                            missedFullNames.Add(family + " " + style);

                        spanStyleDict.Remove("font-family");
                        spanStyleDict.Remove("font-style");
                    } else if (missedPsName)
                    {
                        var missedFontName = spanStyleDict["font-name"][0];

                        // A missing PostScript name is only remapped; it is never looked up by
                        // family and style.
                        if (_fontService.FontRemaps.ContainsKey(missedFontName))
                        {
                            newFontName = _fontService.FontRemaps[missedFontName];
                        }
                    }

                    // For example, font-family "Fam" and font-style "Bold" resolved to "Fam-Bold"
                    // become font-name ["Fam-Bold"]. If the pair is unresolved and substitution is
                    // enabled, the span gets the configured substitute or the default.
                    if (!string.IsNullOrEmpty(newFontName)) 
                    {
                        spanStyleDict["font-name"] = new string[] { newFontName };
                    }
                    else if (_configuration.FontSubstitutionEnabled)
                    {
                        spanStyleDict["font-name"] = new string[] { 
                            _configuration.SubstitutionFontPostScriptName ??
                            _fontService.DefaultPostscriptName
                        };
                    }
                    
                    // Returns true even when no new name was assigned, which happens when there is
                    // no remap and substitution is disabled.
                    return true;
                });
        }

        /// <summary>
        /// Creates the font through a new registry at size 10 and 72 by 72 DPI, and reads its
        /// PostScript name. The registry is disposed after each call. A FontMissingException gives
        /// null; any other exception propagates.
        /// </summary>
        private string GetPostscriptNameFromFamilyAndStyle(string family, string style)
        {
            try
            {
                using (var fontRegistry = _fontService.GetFontRegistry())
                {
                    return fontRegistry.CreateFont(family, style, 10, 72, 72).PostscriptName;
                }
            }
            catch (FontMissingException)
            {
                return null;
            }
        }
    }
}
