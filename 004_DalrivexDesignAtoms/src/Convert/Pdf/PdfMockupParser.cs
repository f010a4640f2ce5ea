/*
 * Turns a PDF mockup into a MockupContainer that holds one item: whatever the image template
 * parser passed to the constructor builds from the mockup image and the reader. That same template
 * parser is kept for every Parse call, and each call starts a new item collection.
 */
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Canvas.Collection;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class PdfMockupParser : IPdfMockupParser
    {

        private readonly IPdfImageTemplateParser _imageTemplateParser;

        public PdfMockupParser(IPdfImageTemplateParser imageTemplateParser)
        {
            _imageTemplateParser = imageTemplateParser;
        }

        public MockupContainer Parse(PdfReader reader, TemplateImage mockupImage)
        {
            var items = new Collection<Item>();

            items.Add(_imageTemplateParser.Parse(mockupImage, reader));

            return new MockupContainer(items);
        }

    }
}
