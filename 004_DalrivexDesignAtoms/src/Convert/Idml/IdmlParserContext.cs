/*
 * Carries the state shared by one IDML parse: the reader, the template image and a growing set of
 * missing font names. Linked-image lookups are handed to an IdmlLinkedImageFinder built from the
 * same reader, template storage and image. Each AddMissingFonts call merges new names into a fresh
 * collection, so names found in earlier calls are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.DesignAtoms.ExtensionMethods;
using NLog;

namespace Dalrivex.DesignAtoms.Convert.Idml
{
    public class IdmlParserContext
    {
        private readonly IdmlLinkedImageFinder _linkedIdmlItemFinder;

        public IdmlParserContext(IdmlReader idmlReader, Dalrivex.DesignAtoms.Convert.TemplateStorage.ITemplateStorage templateStorage, TemplateImage templateImage)
        {
            Reader = idmlReader;
            TemplateImage = templateImage;
            _linkedIdmlItemFinder = new IdmlLinkedImageFinder(idmlReader, templateStorage, templateImage);
            MissingFontsCollection = new MissingFontsCollection();
        }
        
        public void AddMissingFonts(IEnumerable<string> missingFonts)
        {
            // Union drops duplicates, so {A,B} plus {B,C} gives {A,B,C}. A new collection is
            // assigned to the property; nothing is added to the old object.
            MissingFontsCollection = new MissingFontsCollection(MissingFontsCollection.Union(missingFonts));
        }

        public IdmlReader Reader { get; }
        public TemplateImage TemplateImage { get; }
        public MissingFontsCollection MissingFontsCollection { get; private set; }

        public Stream FindLinkedImage(string linkedImagePath)
        {
            // The stream comes straight from the finder built in the constructor, and the result
            // is not checked here.
            return _linkedIdmlItemFinder.FindLinkedImage(linkedImagePath);
        }
    }
}
