/*
 * Holds the state shared while one PSD document is parsed: the reader, an optional target surface,
 * the template config and the raster DPI. Missing font names gathered across calls build up in one
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using Dalrivex.DesignAtoms.Convert.Psd;

using Dalrivex.DesignAtoms.ExtensionMethods;

using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Psd;

namespace Dalrivex.DesignAtoms.Convert.Psd
{
    public class PsdParserContext
    {
        public PsdParserContext(PsdReader psdReader, float rasterDpi, Surface surface = null)
        {
            this.PsdReader = psdReader;
            this.Surface = surface;
            this.RasterDpi = rasterDpi;
            this.MissingFontsCollection = new MissingFontsCollection();
        }

        public PsdReader PsdReader { get; set; }
        public Surface Surface { get; set; }
        public TemplateConfig TemplateConfig { get; set; }
        public float RasterDpi { get; set; }

        public void AddMissingFonts(IEnumerable<string> missingFonts)
        {
            // Union drops duplicates, so a font name already recorded is not added twice. The
            // property is replaced with a new collection rather than changed in place. A null
            // argument makes Union throw.
            MissingFontsCollection = new MissingFontsCollection(MissingFontsCollection.Union(missingFonts));
        }

        public MissingFontsCollection MissingFontsCollection { get; private set; }

    }

}
