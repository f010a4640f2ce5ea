/*
 * Supplies font files from one directory to a font cache. Each lookup first refreshes a map from
 * PostScript names to file paths by loading unmapped directory files into a throwaway
 * CustomFontRegistry. It then copies the matching file into the caller's cache directory and
 * returns the copy's path, or an empty string when no file provides the name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = System.IO.Path;

namespace Dalrivex.GraphicsMill.Templates
{
    public sealed class FileSystemSource : IFontSource
    {
        private readonly string sourcePath;
        /// <summary>
        /// Counts files that threw FontException in the last rescan, so that they alone do not
        /// trigger another rescan.
        /// </summary>
        private int invalidFontCount;
        private Dictionary<string, string> fontMap = new Dictionary<string, string>();

        public FileSystemSource(string sourcePath)
        {
            this.sourcePath = sourcePath;
        }

        string IFontSource.GetFont(string fontName, string cachePath)
        {
            UpdateFontMap();

            if (this.fontMap.ContainsKey(fontName))
            {
                string fontPath = this.fontMap[fontName];
                string cachedFontPath = Path.Combine(cachePath, Path.GetFileName(fontPath));
                // An existing copy with the same file name is reused rather than overwritten.
                if (!File.Exists(cachedFontPath))
                {
                    File.Copy(fontPath, cachedFontPath);
                }
                return cachedFontPath;
            }
            return string.Empty;
        }

        private void UpdateFontMap()
        {
            string[] strArray = Directory.GetFiles(this.sourcePath, "*.*");
            // Rescans only when the directory holds more files than are already accounted for: 5
            // files against 3 mapped plus 1 invalid triggers a rescan, while 4 files would not.
            if (strArray.Length > (this.fontMap.Values.Distinct().Count() + this.invalidFontCount))
            {
                using (CustomFontRegistry registry = new CustomFontRegistry())
                {
                    this.invalidFontCount = 0;
                    foreach (string file in strArray)
                    {
                        if (this.fontMap.Where(e => e.Value == file).ToList().Count == 0)
                        {
                            try
                            {
                                foreach (FontAddResult result in registry.Add(file))
                                {
                                    // When two files report the same PostScript name, the first
                                    // one scanned keeps it.
                                    if (!this.fontMap.ContainsKey(result.PostscriptName))
                                    {
                                        this.fontMap.Add(result.PostscriptName, file);
                                    }
                                }
                            }
                            catch (FontException)
                            {
                                this.invalidFontCount++;
                            }
                        }
                    }
                }
            }
        }
    }
}
