/*
 * Builds a PdfParser from the Autofac context, resolving one IFileCache and passing that same
 * instance to both the parser and its image template parser.
 */
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Autofac;

namespace Dalrivex.DesignAtoms.Convert.Pdf
{
    public class DefaultPdfParserFactory
    {
        public static PdfParser Create(IComponentContext context)
        {
            var fileCache = context.Resolve<IFileCache>();
            return new PdfParser(fileCache, new PdfMockupParser(new DefaultPdfImageTemplateParser(fileCache)));
        }
    }
}
