/*
 * Resolves font names to font files by asking the added sources in order, keeping found files in a
 * cache directory and adding them to a shared CustomFontRegistry. Find returns true at once for
 * names already registered. Otherwise each source copies into a fresh temporary subfolder, the
 * first hit is moved to the cache root, and the subfolder is deleted. Name clashes in the cache
 * root are settled by reading the cached file's PostScript name and renaming the new file when it
 * belongs to another font.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = System.IO.Path;

namespace Dalrivex.GraphicsMill.Templates
{
    public sealed class FontResolver
    {
        private readonly string cachePath;
        public CustomFontRegistry FontRegistry { get; private set; }

        private List<IFontSource> fontSources = new List<IFontSource>();

        public FontResolver(string cachePath)
        {
            this.cachePath = cachePath;
            if (!Directory.Exists(this.cachePath))
            {
                Directory.CreateDirectory(this.cachePath);
            }
            FontRegistry = new CustomFontRegistry();
        }

        public void AddSource(IFontSource fontSource)
        {
            if (fontSource == null) throw new ArgumentNullException("fontSource");
            fontSources.Add(fontSource);
        }

        public bool Find(string fontName)
        {
            if (FontRegistry.Contains(fontName))
            {
                return true;
            }

            // A GUID subfolder keeps each lookup's copies apart from the cache root and from other
            // lookups.
            string chache = Path.Combine(cachePath, Guid.NewGuid().ToString());
            Directory.CreateDirectory(chache);
            foreach (var fontSource in fontSources)
            {
                string file = fontSource.GetFont(fontName, chache);
                if (!string.IsNullOrEmpty(file))
                {
                    string filename = Path.GetFileName(file);
                    string fontPath = Path.Combine(cachePath, filename);
                    if (!File.Exists(fontPath))
                    {
                        File.Move(file, fontPath);
                    }
                    else
                    {
                        // If a file with the same name is already cached, it is kept when it holds
                        // this font or cannot be read; otherwise the new file is stored under a
                        // numbered name.
                        string cachedFontName = GetFontName(fontPath);
                        if (!String.IsNullOrEmpty(cachedFontName) && String.Compare(cachedFontName, fontName, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            fontPath = GetUniqueFontPath(fontPath);
                            File.Move(file, fontPath);
                        }
                    }

                    Directory.Delete(chache, true);
                    FontRegistry.Add(fontPath);
                    return true;
                }
            }
            Directory.Delete(chache, true);

            return false;
        }

        private static string GetFontName(string path)
        {
            try
            {
                using (CustomFontRegistry registry = new CustomFontRegistry())
                {
                    // Only the first PostScript name in the file is compared; a file that yields
                    // none gives null.
                    return registry.Add(path).FirstOrDefault()?.PostscriptName;
                }
            }
            catch (FontException)
            {
                return string.Empty;
            }
        }

        private static string GetUniqueFontPath(string path)
        {
            int count = 0;
            string newPath = path;
            // Appends _1, _2 and so on until the name is free: with Font.ttf and Font_1.ttf
            // present, the result is Font_2.ttf.
            while (File.Exists(newPath))
            {
                count++;
                newPath = Path.Combine(
                    Path.GetDirectoryName(path),
                    Path.GetFileNameWithoutExtension(path) + "_" + count.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(path));
            }
            return newPath;
        }
    }
}
