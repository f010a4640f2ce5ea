/*
 * Turns design templates (PSD, IDML, PDF, SVG or raster files) and saved state surfaces into a
 * Product made of surfaces with containers, print areas and mockups. Every public Convert overload
 * fills in defaults and ends in one of two ConvertImpl methods. A leading MultipageTemplate is
 * filled as a whole by the IDML parser, while any other list converts each surface template in its
 * own task into an index-ordered array. For each surface, mockups and the design are parsed, and
 * the design goes into a temporary surface whose containers are then merged by name.
 * NormalizeProduct and the base-template step then add names, safety lines, crop marks, folding
 * and spine items.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.Collection;
using static Dalrivex.DesignAtoms.Canvas.ImageLoader;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.Idml;
using Dalrivex.DesignAtoms.Convert.Pdf;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Newtonsoft.Json;
using NLog;
using PrintArea = Dalrivex.DesignAtoms.Model.PrintArea;
using Product = Dalrivex.DesignAtoms.Model.Product;
using Surface = Dalrivex.DesignAtoms.Model.Surface;
using SurfaceContainer = Dalrivex.DesignAtoms.Model.SurfaceContainer;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using PointF = System.Drawing.PointF;
using Exception = System.Exception;

namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Besides the injected services, an instance holds two mutable fields, _externalConverter and
    /// _missingLinkImages, which every conversion run on that instance reads or overwrites.
    /// </summary>
    public class TemplateConverter : ITemplateConverter
    {
        /// <summary>
        /// Used whenever the caller passes a null rasterDpi, for PSD and IDML design filling and
        /// for multipage IDML filling.
        /// </summary>
        private const float DefaultRasterDpi = 300;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Receives the converted SVG and TIFF mockup files and the preview texture images, and is
        /// handed to every parser created here.
        /// </summary>
        private readonly IFileCache _fileCache;

        private readonly IConfiguration _configuration;

        private readonly IFontService _fontService;

        private readonly IFontSubstitutionService _fontSubstitution;

        private readonly IItemHandlerFactory _itemHandlerFactory;

        /// <summary>
        /// Passed to JsonConvert when a TemplateConfig is deserialized, so that color values inside
        /// the config JSON become model colors.
        /// </summary>
        private readonly JsonColorConverter _colorConverter;

        /// <summary>
        /// All design, mockup, config and source files are opened through this storage by name and
        /// TemplateImageType.
        /// </summary>
        private readonly ITemplateStorage _templateStorage;

        private readonly ISourceImageParamsReader _imageParamsReader;

        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        private readonly IMergeUtil _mergeUtil;

        private readonly IColorManagement _colorManagement;

        private readonly IImageLoader _imageLoader;

        private readonly IGmColorConverter _gmColorConverter;

        private readonly IFrameConfigHandlerFactory _frameConfigHandlerFactory;
        
        /// <summary>
        /// Handles the PDF specifics: design size per bleed box mode, print area from PDF boxes,
        /// mockup parsing and filling the surface containers.
        /// </summary>
        private readonly IPdfParser _pdfParser;

        /// <summary>
        /// This field is not readonly: the constructor builds it from the configuration and
        /// SetExternalConverter can replace it. Each IDML reader created afterwards receives the
        /// current value.
        /// </summary>
        private IExternalConverter _externalConverter;

        /// <summary>
        /// Assigned through the out parameter of every IDML design fill and returned by the
        /// list-based ConvertImpl. It is null until an IDML design has been parsed on this
        /// instance.
        /// </summary>
        private MissingLinkImagesCollection _missingLinkImages;
         
        /// <summary>
        /// When true, ConvertImpl drops every caught exception and returns whatever product was
        /// assigned before the failure. The flag is also passed to both parsers and to the
        /// wrapping-rectangle calculation.
        /// </summary>
        private readonly bool _ignoreCreateItemExceptions;

        /// <summary>
        /// Only stores the dependencies. The single object built here is the ExternalConverter,
        /// created from the configuration.
        /// </summary>
        public TemplateConverter(IFontSubstitutionService fontSubstitution,
            IFontService fontService,
            IConfiguration configuration,
            IFileCache fileCache,
            IColorManagement colorManagement,
            IMergeUtil mergeUtil,
            IImageLoader imageLoader,
            IFrameConfigHandlerFactory frameConfigHandlerFactory,
            IItemHandlerFactory itemHandlerFactory,
            JsonColorConverter colorConverter,
            ITemplateStorage templateStorage,
            ISourceImageParamsReader imageParamsReader,
            IFileCacheImageParamsReader fileCacheImageParamsReader,
            IGmColorConverter gmColorConverter,
            IPdfParser pdfParser,
            bool ignoreCreateItemExceptions = false)
        {
            _fileCache = fileCache;
            _configuration = configuration;
            _fontSubstitution = fontSubstitution;
            _fontService = fontService;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _mergeUtil = mergeUtil;
            _colorManagement = colorManagement;
            _imageLoader = imageLoader;
            _gmColorConverter = gmColorConverter;
            _frameConfigHandlerFactory = frameConfigHandlerFactory;
            _itemHandlerFactory = itemHandlerFactory;
            _colorConverter = colorConverter;
            _templateStorage = templateStorage;
            _externalConverter = new ExternalConverter(_configuration);
            _imageParamsReader = imageParamsReader;
            _pdfParser = pdfParser;
            _ignoreCreateItemExceptions = ignoreCreateItemExceptions;
        }

        /// <summary>
        /// The single-file overloads pass null for every omitted argument and delegate down to the
        /// overload that takes TemplateConfigShortcuts.
        /// </summary>
        public ConvertResult Convert(string designFileName)
        {
            return Convert(designFileName, null, null, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(string designFileName, float? rasterDpi)
        {
            return Convert(designFileName, rasterDpi, null);
        }

        public ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback)
        {
            return Convert(designFileName, rasterDpi, requestNameCallback, (TemplateConfigShortcuts)null);
        }

        /// <summary>
        /// The shortcuts stream is parsed up front with TemplateConfigShortcuts.FromStream, and the
        /// parsed object travels on from there.
        /// </summary>
        public ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback,
            Stream templateConfigShortcutsStream)
        {
            var templateConfigShortcuts = TemplateConfigShortcuts.FromStream(templateConfigShortcutsStream);
            return Convert(designFileName, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        public ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback,
            TemplateConfigShortcuts templateConfigShortcuts)
        {
            // A single file name is wrapped into a one-element array, so it follows exactly the
            // list path.
            return Convert(new[] { designFileName }, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        public ConvertResult Convert(IEnumerable<string> designFileNames)
        {
            return Convert(designFileNames, null, null, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi)
        {
            return Convert(designFileNames, rasterDpi, null);
        }

        public ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback)
        {
            return Convert(designFileNames, rasterDpi, requestNameCallback, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback,
            Stream templateConfigShortcutsStream)
        {
            var templateConfigShortcuts = TemplateConfigShortcuts.FromStream(templateConfigShortcutsStream);
            return Convert(designFileNames, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        public ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback,
            TemplateConfigShortcuts templateConfigShortcuts)
        {
            // Null file names are dropped and each remaining name becomes a SurfaceTemplate that
            // carries only DesignFilename. A null sequence is passed on as null. The Select is
            // lazy, so the templates are only built when ConvertImpl enumerates them.
            var productTemplates = designFileNames?
                .Where(p => p != null)
                .Select(t => { return new SurfaceTemplate { DesignFilename = t }; });
            return Convert(productTemplates, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        public ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates)
        {
            return Convert(productTemplates, null, null, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi)
        {
            return Convert(productTemplates, rasterDpi, null);
        }

        public ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi, Func<int, string> requestNameCallback)
        {
            return Convert(productTemplates, rasterDpi, requestNameCallback, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi,
            Func<int, string> requestNameCallback, Stream templateConfigShortcutsStream)
        {
            var templateConfigShortcuts = TemplateConfigShortcuts.FromStream(templateConfigShortcutsStream);
            return Convert(productTemplates, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        public ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi,
            Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts)
        {
            return ConvertImpl(productTemplates, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        /// <summary>
        /// The result holds clones of the main container's items, so changing the GroupItem does
        /// not touch the surface. The group takes the surface's name.
        /// </summary>
        public GroupItem ConvertSurfaceToGroupItem(Surface surface)
        {
            return new GroupItem(surface.MainContainer.Items.Select(item => (item.Clone() as Item)!).ToList() ) { Name = surface.Name };
        }

        public ConvertResult Convert(MultipageTemplate multiPageTemplate)
        {
            return Convert(multiPageTemplate, null, null, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi)
        {
            return Convert(multiPageTemplate, rasterDpi, null);
        }

        public ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi, Func<int, string> requestNameCallback)
        {
            return Convert(multiPageTemplate, rasterDpi, requestNameCallback, (TemplateConfigShortcuts)null);
        }

        public ConvertResult Convert(
            MultipageTemplate multiPageTemplate, 
            float? rasterDpi,
            Func<int, string> requestNameCallback,
            Stream? templateConfigShortcutsStream)
        {
            // Same as the stream overloads for file names: the stream is parsed into
            // TemplateConfigShortcuts before delegating.
            return Convert(multiPageTemplate, rasterDpi, requestNameCallback, TemplateConfigShortcuts.FromStream(templateConfigShortcutsStream));
        }

        public ConvertResult Convert(
            MultipageTemplate multiPageTemplate,
            float? rasterDpi,
            Func<int, string> requestNameCallback,
            TemplateConfigShortcuts templateConfigShortcuts)
        {
            return ConvertImpl(multiPageTemplate, rasterDpi, requestNameCallback, templateConfigShortcuts);
        }

        /// <summary>
        /// The IDML parser fills the whole product. Page templates are applied only when the
        /// template defines them and at least one surface came out. The result carries no design
        /// images and no missing link images.
        /// </summary>
        private ConvertResult ConvertImpl(MultipageTemplate multiPageTemplate, float? rasterDpi,
            Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts)
        {
            var (product, missingFonts) = ConvertMultiPageTemplate(multiPageTemplate, rasterDpi, requestNameCallback,
                templateConfigShortcuts);

            var surfaces = product.Surfaces;

            if(multiPageTemplate.PageTemplates != null && surfaces.Count > 0)
            {
                // Each surface is matched to a PageTemplate by index or name. The background
                // container of each surface is normalized even when no page template matches it.
                ApplyPageTemplates(surfaces, multiPageTemplate.PageTemplates);   
            }

            // Because the list holds a single element, ElementAtOrDefault returns null for every
            // index above zero. The fallback to FirstOrDefault therefore applies the multipage
            // template to every surface.
            ApplyBaseTemplateParameters(product, new List<BaseTemplate>{multiPageTemplate});

            return new ConvertResult(product, missingFonts, null, null);
        }

        /// <summary>
        /// The substitution font is validated before any parsing starts. Exceptions from the whole
        /// conversion are gathered and rethrown as one TemplateConvertorException unless
        /// _ignoreCreateItemExceptions is set.
        /// </summary>
        private ConvertResult ConvertImpl(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi,
            Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts)
        {
            _fontSubstitution.ValidateSubstitutionFontPostScriptName();

            Product product = null;
            var designImages = new DesignImagesCollection();
            var missingFonts = new MissingFontsCollection();
            // An incoming IList is used as is. Any other sequence is materialized once, so the
            // lazy filename sequence builds its SurfaceTemplate objects only once for both
            // conversion and normalization.
            var productTemplatesList = productTemplates as IList<BaseTemplate> ?? productTemplates.ToList();
            var exceptions = new List<Exception>();
            try
            {
                // Only the first element decides the path. A leading MultipageTemplate makes the
                // list convert as that template alone; otherwise the non-multipage path keeps only
                // the surface and state templates.
                var multiPageTemplate = productTemplatesList.FirstOrDefault() as MultipageTemplate;
                if(multiPageTemplate != null)
                {
                    var result = Convert(multiPageTemplate, rasterDpi, requestNameCallback, templateConfigShortcuts);
                    product = result.Product;
                    missingFonts = result.MissingFonts;
                }
                else
                {
                    var result = ConvertNonMultiPageTemplate(productTemplatesList, rasterDpi, requestNameCallback,
                        templateConfigShortcuts);
                    product = result.Product;
                    missingFonts = result.MissingFonts;
                }

                // Runs for both paths and pairs surface i with template i. In the multipage case
                // the list usually holds that single template, so the first-template fallback
                // covers every surface.
                product = NormalizeProduct(product, productTemplatesList);
            }
            catch (Exception exp)
            {
                // With _ignoreCreateItemExceptions set, the exception is dropped without logging,
                // and product keeps whatever value it had before the throw.
                if (!_ignoreCreateItemExceptions)
                {
                    if (exp is AggregateException aggregateEx)
                    {
                        // Task.WaitAll wraps task failures in an AggregateException, and one
                        // further nesting level is flattened here. For example, two failing
                        // surface tasks produce two separate entries in exceptions rather than one
                        // aggregate.
                        var innerExceptions = aggregateEx.InnerExceptions.SelectMany(e => e is AggregateException
                           ? (e as AggregateException)!.InnerExceptions.ToList()
                           : new List<Exception> { e }).ToList();

                        exceptions.AddRange(innerExceptions);
                    }
                    else
                    {
                        exceptions.Add(exp);
                    }
                }
            }


            if (!_ignoreCreateItemExceptions && exceptions.Any())
            {
                // The names come from enumerating the original productTemplates argument, not
                // productTemplatesList.
                throw new TemplateConvertorException(exceptions) { TemplateNames = productTemplates.Select(t => t.Name) };
            }

            // _missingLinkImages holds whatever the most recent IDML design fill on this instance
            // assigned, or null if no IDML design was filled.
            return new ConvertResult(product, missingFonts, designImages, _missingLinkImages);
        }


        /// <summary>
        /// Templates of other BaseTemplate kinds are ignored. Each surface template runs in its own
        /// task and writes into the array slot of its position, so surface order follows template
        /// order whatever the order in which tasks finish.
        /// </summary>
        private ConvertResult ConvertNonMultiPageTemplate(IList<BaseTemplate> productTemplatesList,
            float? rasterDpi, Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts)
        {
            var designImages = new DesignImagesCollection();
            var product = new Product(null, "", null);
            var missingFonts = new MissingFontsCollection();
            var surfaceParams = productTemplatesList.Where(s => s is StateSurfaceTemplate || s is SurfaceTemplate).ToList();
            var tasks = new List<Task>();
            var surfaces = new Surface[surfaceParams.Count];
            for (int i = 0; i < surfaceParams.Count; i++)
            {
                // A per-iteration copy of i, so each lambda sees its own index and not the final
                // loop value.
                var index = i;
                var surfaceParam = surfaceParams[i];

                if (surfaceParam is StateSurfaceTemplate stateTemplate)
                {
                    // The whole state-template conversion runs inside lock(surfaces), so state
                    // conversions run one after another and also block the surface assignments of
                    // other tasks. Only the surface (Item1) is kept.
                    tasks.Add(Task.Factory.StartNew(() =>
                    {
                        lock (surfaces)
                        {
                            var convertResult = Convert(stateTemplate, index, requestNameCallback);
                            surfaces[index] = convertResult!.Item1;
                        }
                    }));
                }
                else
                {
                    // The surface-template conversion itself runs outside any lock. Only the
                    // writes to the shared missingFonts, surfaces and designImages objects are
                    // guarded, each by its own lock.
                    tasks.Add(
                        Task.Factory.StartNew(() =>
                        {
                            var result = Convert((SurfaceTemplate)surfaceParam, index, rasterDpi, requestNameCallback,
                                templateConfigShortcuts);
                            var surface = result.Item1;
                            var imageF = result.Item2;
                            lock (missingFonts)
                            {
                                missingFonts.AddUnique(result.Item3);
                            }
                            // Folding lines, spines and background folding are applied per surface
                            // here. State templates get the same step inside their own Convert.
                            ApplyBaseTemplateParameters(surface, surfaceParam);
                            lock (surfaces)
                            {
                                surfaces[index] = surface;
                            }

                            lock (designImages)
                            {
                                if (imageF != null)
                                    designImages.AddRange(imageF);
                            }
                        }));
                }
            }
            // If any task faulted, WaitAll throws an AggregateException, which ConvertImpl
            // flattens.
            Task.WaitAll(tasks.ToArray());

            // Slots left null, such as a state template whose referenced surface is null, are
            // skipped. The product can therefore have fewer surfaces than there were templates.
            product.Surfaces.AddRange(surfaces.Where(s => s != null));

            return new ConvertResult(product, missingFonts, designImages, null);
        }

        /// <summary>
        /// Surfaces built from state templates are left untouched. For the others, this fills in
        /// default names, propagates hidden mockup containers to their items, merges template
        /// safety lines and crop marks into every print area, and adds the bg and main containers
        /// when needed.
        /// </summary>
        private Product NormalizeProduct(Product product, IList<BaseTemplate> templates)
        {
            for (var i = 0; i < product.Surfaces.Count; i++)
            {
                var template = templates.ElementAtOrDefault(i) ?? templates.FirstOrDefault();

                if (template is StateSurfaceTemplate)
                {
                    continue;
                }

                var surface = product.Surfaces[i];
                // Unnamed surfaces get their position as a name; for example, the third surface
                // becomes "surface_2".
                surface.Name = surface.Name ?? $"surface_{i}";
                // Items of a mockup container marked NoShow are themselves marked NoShow, so each
                // item stays hidden on its own.
                foreach (var viGroup in surface.Mockup.UnderContainers.Concat(surface.Mockup.OverContainers)
                    .Where(c => c.VisualizationPermissions.NoShow).SelectMany(c => c.Items).OfType<Item>())
                {
                    viGroup.VisualizationPermissions.NoShow = true;
                }

                var surfaceSafetyLines = template?.SafetyLines;
                var surfaceCropMarks = template?.CropMarks;

                //Merge print area and template safety lines, bleed lines
                foreach (var printArea in surface.PrintAreas)
                {
                    // Unnamed print areas are named by their index within the surface; for
                    // example, the second one becomes "area_1".
                    printArea.Name = printArea.Name ??
                                     $"area_{surface.PrintAreas.IndexOf(printArea)}";

                    if (surfaceSafetyLines != null)
                    {
                        MergeSafetyLines(printArea.SafetyLines, surfaceSafetyLines, printArea);
                    }

                    if (surfaceCropMarks != null)
                    {
                        // The template's crop marks are appended without a duplicate check, and
                        // every print area receives the same CropMarks instances.
                        printArea.CropMarks.AddRange(surfaceCropMarks);
                    }
                }

                // With UseSpecifiedContainersOnly set, the surface keeps exactly the containers
                // the parser and the template produced.
                if (!template.UseSpecifiedContainersOnly)
                {
                    EnsureBackgroundContainerExists(surface);
                    EnsureMainContainerExists(surface);
                }
            }

            return product;
        }

        /// <summary>
        /// Reuses the container named Const.BgContainerName or creates one. If that container is
        /// empty, it gets a transparent placeholder covering the union of all print-area bounds;
        /// for example, areas (0,0,100,50) and (120,0,80,50) give (0,0,200,50). The method needs at
        /// least one print area, because PrintAreas[0] seeds the union.
        /// </summary>
        private void EnsureBackgroundContainerExists(Surface surface)
        {
            var bgContainer = surface.Containers.FirstOrDefault(c => c.Name == Const.BgContainerName) ?? new SurfaceContainer(null, true) { Name = Const.BgContainerName };
            if (!bgContainer.Items.Any())
            {
                var bounds = surface.PrintAreas.Aggregate(surface.PrintAreas[0].Bounds, (result, next) => RectangleF.Union(result, next.Bounds));
                bgContainer.Items.Add(CreateBackgroundPlaceholder(bounds));
            }

            // A newly created background container is inserted at index 0, ahead of every other
            // container.
            if (!surface.Containers.Contains(bgContainer))
            {
                surface.Containers.Insert(0, bgContainer);
            }
        }

        /// <summary>
        /// The placeholder and its transparent image content share the same bounds, and SizeToFit
        /// resizes the content to the placeholder.
        /// </summary>
        private PlaceholderItem CreateBackgroundPlaceholder(RectangleF bounds)
        {
            var transparentImageItem = new ImageItem { SourceRectangle = bounds, FillColor = RgbColors.Transparent };
            var placeholder = new PlaceholderItem(transparentImageItem, bounds) { ContentResizeMode = PlaceholderItem.ResizeMode.SizeToFit };
            return placeholder;
        }

        /// <summary>
        /// Appends an empty container named Const.MainContainerName at the end when no container
        /// has that name, so parsed surfaces always offer a main container.
        /// </summary>
        private void EnsureMainContainerExists(Surface surface)
        {
            if (surface.Containers.All(c => c.Name != Const.MainContainerName))
            {
                surface.Containers.Add(new SurfaceContainer(null, false)
                {
                    Name = Const.MainContainerName
                });
            }
        }

        /// <summary>
        /// A template line whose name matches the bleed line name (current culture,
        /// case-insensitive) is ignored once the print area has a non-empty Bleed, and the trim
        /// line is ignored likewise when Slug is non-empty. Every other line either merges into a
        /// print-area line of the same name or is added.
        /// </summary>
        private static void MergeSafetyLines(ICollection<SafetyLine> printAreaSafetyLines, IEnumerable<SafetyLine> templateSafetyLines, PrintArea printArea)
        {
            foreach (var templateSafetyLine in templateSafetyLines)
            {
                if (Margin.IsEmpty(printArea.Bleed) || !string.Equals(templateSafetyLine.Name, PrintArea.BleedSafetyLineName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (Margin.IsEmpty(printArea.Slug) && Margin.IsEmpty(printArea.Slug) || !string.Equals(templateSafetyLine.Name, PrintArea.TrimSafetyLineName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // This match requires a non-empty name and is case-sensitive, unlike the
                        // checks above. Unnamed template lines are always added, and a template
                        // "safe" next to an existing "Safe" becomes a second line.
                        var existentSafetyLine = printAreaSafetyLines.FirstOrDefault(s =>
                                (!string.IsNullOrEmpty(s.Name) && s.Name == templateSafetyLine.Name));

                        if (existentSafetyLine == null)
                        {
                            // Normalize changes the template's own SafetyLine, and that same
                            // object is added. When one template serves several print areas, every
                            // one of them holds this instance.
                            templateSafetyLine.Normalize();
                            printAreaSafetyLines.Add(templateSafetyLine);
                        }
                        else
                        {
                            existentSafetyLine.Merge(templateSafetyLine, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pairing as NormalizeProduct: template i for surface i, else the first
        /// template. A surface is skipped only when the list is empty.
        /// </summary>
        private void ApplyBaseTemplateParameters(Product product, IList<BaseTemplate> templates)
        {
            for (var i = 0; i < product.Surfaces.Count; i++)
            {
                var template = templates.ElementAtOrDefault(i) ?? templates.FirstOrDefault();

                if (template == null)
                {
                    continue;
                }
                var surface = product.Surfaces[i];

                ApplyBaseTemplateParameters(surface, template);
            }
        }

        /// <summary>
        /// Collects the folding-line and spine items, built against each print area's bounds, into
        /// a single MockupContainer; for example, two folding lines on two print areas give four
        /// items. A container with items is added as an over container to the mockup and to every
        /// preview mockup, all sharing the same instance.
        /// </summary>
        private void ApplyBaseTemplateParameters(Surface surface, BaseTemplate template)
        {
            var remaskContainer = new MockupContainer(null) {Name = Const.SpineAndFoldingContainerName};

            if (template.FoldingLines != null)
            {
                foreach (var foldingLine in template.FoldingLines)
                {
                    foreach (var printArea in surface.PrintAreas)
                    {
                        remaskContainer.Items.Add(foldingLine.CreateItem(printArea.Bounds));
                    }
                }
            }

            if (template.Spines != null)
            {
                foreach (var spine in template.Spines)
                {
                    foreach (var printArea in surface.PrintAreas)
                    {
                        remaskContainer.Items.AddRange(spine.CreateItems(printArea.Bounds));
                    }
                }
            }

            if (remaskContainer.Items.Any())
            {
                surface.Mockup.OverContainers.Add(remaskContainer);
                foreach (var previewMockup in surface.PreviewMockups)
                {
                    previewMockup.OverContainers.Add(remaskContainer);
                }
            }
            
            // ApplyBgFoldingMode reads templateFoldingLines[0], so it runs only when the mode is
            // enabled and at least one folding line exists.
            if ((template.BgFoldingMode?.Enabled ?? false) && (template.FoldingLines?.Any() ?? false))
            {
                ApplyBgFoldingMode(surface, template.FoldingLines, template.BgFoldingMode);
            }
        }

        /// <summary>
        /// Parses only when the image has a name and adds the resulting container to the given
        /// collection. The returned size is null when nothing was parsed. The attribute lets the
        /// catch below see an AccessViolationException on runtimes that honor it, and the exception
        /// is turned into a TemplateParseException without a design name.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual Tuple<SizeF?, MissingFontsCollection> ParseMockup(TemplateImage mockupImage,
            Collection<MockupContainer> container, bool createSmartItem = false)
        {
            try
            {
                MissingFontsCollection missingFonts = null;
                MockupContainer mockupContainer = null;


                if (mockupImage?.Name != null)
                {
                    var tuple = ParseMockup(mockupImage, createSmartItem);
                    missingFonts = tuple.Item2;
                    mockupContainer = tuple.Item1;
                }

                if (mockupContainer == null)
                {
                    // With no image name, both the size and missingFonts come back null.
                    return Tuple.Create((SizeF?)null, missingFonts);
                }

                container.Add(mockupContainer);

                return Tuple.Create((SizeF?)mockupContainer.Size, missingFonts);
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, "Unable to read template!");
                throw new TemplateParseException("Unable to read template", null, exp);
            }
        }

        /// <summary>
        /// Creates as many preview mockups as the longer of the down and up lists, named by
        /// PreviewMockupsNames at the same index. Down files fill UnderContainers and up files fill
        /// OverContainers at that index. For example, two down files and three up files give three
        /// mockups, and the third has only an over container.
        /// </summary>
        protected void ParsePreviewMockups(SurfaceTemplate template, Surface surface)
        {
            var mockupsCount = template.PreviewMockupsFileNamesDown?.Count ?? 0;
            mockupsCount = Math.Max(mockupsCount, template.PreviewMockupsFileNamesUp?.Count ?? 0);
            for (var i = 0; i < mockupsCount; i++)
            {
                surface.PreviewMockups.Add(new SurfaceMockup
                { Name = template.PreviewMockupsNames.ElementAtOrDefault(i) });
            }

            for (var i = 0; i < template.PreviewMockupsFileNamesDown.Count; i++)
            {
                // Null entries keep their index, so up and down files still line up with the same
                // preview mockup.
                if (template.PreviewMockupsFileNamesDown[i] != null)
                {
                    using (var templateImage = new TemplateImage(template.PreviewMockupsFileNamesDown[i],
                        TemplateImageType.Mockup, _templateStorage))
                    {
                        ParseMockup(templateImage, surface.PreviewMockups[i].UnderContainers, true);
                        // Last() is the container ParseMockup just appended. Preview mockup
                        // containers are hidden from regular visualization.
                        surface.PreviewMockups[i].UnderContainers.Last().VisualizationPermissions.NoShow = true;
                    }
                }
            }

            for (var i = 0; i < template.PreviewMockupsFileNamesUp.Count; i++)
            {
                if (template.PreviewMockupsFileNamesUp[i] != null)
                {
                    using (var templateImage = new TemplateImage(template.PreviewMockupsFileNamesUp[i],
                        TemplateImageType.Mockup, _templateStorage))
                    {
                        ParseMockup(templateImage, surface.PreviewMockups[i].OverContainers, true);
                        surface.PreviewMockups[i].OverContainers.Last().VisualizationPermissions.NoShow = true;
                    }
                }
            }
        }

        /// <summary>
        /// Parses one design into a temporary surface, using the default containers and a print
        /// area prepared per format, then shifts it by the template location and merges its
        /// containers into surface by name. Bleed, slug, safety lines and bounds are copied back to
        /// the target print area. printAreaIndex 0 means the primary area; any other value means
        /// the second print area.
        /// </summary>
        protected virtual Tuple<SizeF?, DesignImagesCollection, MissingFontsCollection> ParseDesign(
            TemplateImage designImage, Surface surface, SurfaceTemplate template,
            TemplateConfigShortcuts templateConfigShortcuts, float? rasterDpi = null, int printAreaIndex = 0)
        {
            try
            {
                using (var reader = CreateTemplateReader(designImage))
                {
                    var templateConfig = GetTemplateConfig(template.ConfigFileName);
                    var size = GetTemplateSize(designImage, template.PdfBleedBoxMode);

                    // The offset comes from PrintArea or SecondPrintArea, matching printAreaIndex.
                    // Without a location, PointF.Empty leaves the design at the origin.
                    var location = (printAreaIndex != 0 ? template.SecondPrintArea?.Location : template.PrintArea?.Location) ?? PointF.Empty;

                    var printArea = surface.PrintAreas.ElementAt(printAreaIndex);
                    var rectangle = new RectangleF(0F, 0F, size.Width, size.Height);
                    // The target print area is first reset to the design size at the origin. The
                    // location shift comes later and applies to the temporary print area only.
                    printArea.Bounds = rectangle;

                    // The temporary surface keeps the target dimensions and the default container
                    // set, so parsed items land in containers named like the target's and can be
                    // merged by name.
                    var tmpSurface = new Surface(surface.Width, surface.Height, null, null);
                    tmpSurface.Containers.AddRange(ParserHelper.GetDefaultSurfaceContainers(template));

                    var tmpPrintArea = printArea.DeepClone<PrintArea>(null);
                    // PSD designs use a shallow clone of the target print area. Template bleed and
                    // slug are not applied in this branch.
                    if (reader is PsdReader)
                    {
                        tmpSurface.PrintAreas.Add(surface.PrintAreas[printAreaIndex].Clone() as PrintArea);
                    }
                    else
                    {
                        if (reader is IdmlReader)
                        {
                            // The legacy mode uses a bare print area with just the bounds.
                            // Otherwise the print area is built from the first page of the first
                            // spread, which carries the IDML page's own settings.
                            if (_configuration.LegacyIdmlBleedParsingEnabled)
                            {
                                tmpSurface.PrintAreas.Add(new PrintArea(surface.PrintAreas[printAreaIndex].Bounds, null, null, null, null));
                            }
                            else
                            {
                                tmpPrintArea = IdmlHelper.CreatePrintAreaFromPage((reader as IdmlReader)?.Spreads[0].Pages[0]);
                            }
                        }
                        
                        var printAreaTemplate = printAreaIndex == 0
                            ? template.PrintArea
                            : template.SecondPrintArea;
                        
                        // For a PDF without a template bleed, the print area comes from the PDF's
                        // own boxes. A template bleed together with PdfBleedBoxMode.Apply is
                        // rejected as conflicting.
                        if (reader is PdfReader)
                        {
                            if (printAreaTemplate?.Bleed == null)
                            {
                                tmpPrintArea = _pdfParser.GetPrintArea((PdfReader)reader, template, rectangle);
                            }
                            else if (template.PdfBleedBoxMode == PdfBleedBoxMode.Apply)
                            {
                                throw new InvalidOperationException("Cannot apply bleed from template with PdfBleedBoxMode Apply value");
                            }
                        }
                        
                        // A template bleed or slug replaces whatever the reader produced.
                        if (printAreaTemplate?.Bleed != null)
                        {
                            tmpPrintArea.Bleed = printAreaTemplate.Bleed;
                        }
                        if (printAreaTemplate?.Slug != null)
                        {
                            tmpPrintArea.Slug = printAreaTemplate.Slug;
                        }

                        tmpSurface.PrintAreas.Add(tmpPrintArea);
                    }

                    var filledParseResult = FillSurfaceContainers(
                        designImage,
                        reader,
                        tmpSurface,
                        templateConfigShortcuts,
                        templateConfig,
                        template,
                        rasterDpi);

                    var images = filledParseResult.Item1;
                    var missingFonts = filledParseResult.Item2;


                    // Only the primary print area may carry containers with a Region.
                    if (printAreaIndex > 0 && tmpSurface.Containers.Any(c => c.Region.HasValue))
                    {
                        throw new NotSupportedException("Region in second print area is not supported.");
                    }

                    if (!location.IsEmpty)
                    {
                        // The shift is applied to the temporary surface before merging, so items
                        // already on the target surface do not move.
                        ApplyDesignLocation(tmpSurface, location, tmpPrintArea);
                    }

                    // An empty target takes all temporary containers. Otherwise items are appended
                    // to the containers of the same name and unknown containers are added; for
                    // example, target {bg, main} and temporary {main, extra} give main extra items
                    // and a new extra container.
                    if (surface.Containers.Empty())
                    {
                        surface.Containers.AddRange(tmpSurface.Containers);
                    }
                    else
                    {
                        foreach (var tmpContainer in tmpSurface.Containers)
                        {
                            var container = surface.Containers.FirstOrDefault(c => c.Name == tmpContainer.Name);
                            if (container != null)
                            {
                                container.Items.AddRange(tmpContainer.Items);
                            }
                            else
                            {
                                surface.Containers.Add(tmpContainer);
                            }
                        }
                    }

                    // In legacy mode only the safety lines are copied. Otherwise the temporary
                    // print area's safety lines are appended, and its bleed, slug and bounds
                    // replace the target's.
                    if (_configuration.LegacyIdmlBleedParsingEnabled)
                    {
                        surface.PrintAreas[printAreaIndex].SafetyLines.AddRange(tmpSurface.PrintAreas[0].SafetyLines);
                    }
                    else if (tmpPrintArea != null)
                    {
                        printArea.SafetyLines.AddRange(tmpPrintArea.SafetyLines);
                        printArea.Bleed = tmpPrintArea.Bleed;
                        printArea.Slug = tmpPrintArea.Slug;
                        printArea.Bounds = tmpPrintArea.Bounds;
                    }
                    // The returned size grows only by positive offsets, so the caller's MaxSizeF
                    // yields a surface that covers the shifted design. For example, a 500×300
                    // design at (20,-10) reports 520×300.
                    if (location.X > 0)
                    {
                        size.Width += location.X;
                    }
                    if (location.Y > 0)
                    {
                        size.Height += location.Y;
                    }

                    return Tuple.Create<SizeF?, DesignImagesCollection, MissingFontsCollection>(size, images, missingFonts);
                }
            }
            catch (TemplateParseException tEx)
            {
                // Existing parse errors gain the design name and are rethrown with their original
                // stack.
                tEx.DesignName = designImage.Name;
                throw;
            }
            catch (MediaUnsupportedException mEx)
            {
                // An unsupported media type becomes a TemplateParseException that carries the
                // design name.
                throw new TemplateParseException(mEx.Message, designImage.Name);
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, $"Unable to read template {designImage.Name}!");
                throw new TemplateParseException("Unable to read template", designImage.Name, exp);
            }
        }

        /// <summary>
        /// Recursively moves the item, a placeholder's content and its top and bottom frames, and
        /// every child of a group by the same offset. For example, location (10,5) turns a
        /// translation of (2,3) into (12,8).
        /// </summary>
        private void ApplyDesignLocationToItem(Item item, PointF location)
        {
            item.Transform.TranslateX += location.X;
            item.Transform.TranslateY += location.Y;
            var placeholder = item as PlaceholderItem;
            if (placeholder?.Content != null)
            {
                ApplyDesignLocationToItem(placeholder.Content, location);
            }
            placeholder?.BottomFrames?.ForEach(x => ApplyDesignLocationToItem(x, location));
            placeholder?.TopFrames?.ForEach(x => ApplyDesignLocationToItem(x, location));
            var group = item as GroupItem;
            if (group?.Items != null && group.Items.Any())
            {
                group.Items.ForEach(nestedItem => ApplyDesignLocationToItem(nestedItem, location));
            }
        }

        /// <summary>
        /// Moves the print area, every container Region and every item by the offset. When
        /// printArea is null, the first print area of the surface is the one moved.
        /// </summary>
        private void ApplyDesignLocation(Surface surface, PointF location, PrintArea printArea = null)
        {
            if (printArea == null)
            {
                printArea = surface.PrintAreas.ElementAt(0);
            }
            printArea.Bounds.Location = printArea.Bounds.Location.Add(location);

            foreach (var container in surface.Containers)
            {
                var containerRegion = container.Region;
                if (containerRegion.HasValue)
                {
                    // Region is a nullable struct, so the changed copy has to be written back to
                    // the container.
                    var region = containerRegion.Value;
                    region.X += location.X;
                    region.Y += location.Y;
                    container.Region = region;
                }

                foreach (var item in container.Items.Cast<Item>())
                {
                    ApplyDesignLocationToItem(item, location);
                }
            }
        }

        /// <summary>
        /// In the background container, every item whose type is exactly ShapeItem and every
        /// ContentItem is wrapped in a SizeToFit placeholder. A content item becomes the
        /// placeholder's content inside a rectangle path. A shape becomes a transparent ImageItem
        /// inside its transformed path, and the placeholder takes the shape's fill color. Other
        /// items are kept as they are, and a null container is ignored.
        /// </summary>
        private void NormalizeBgContainer(SurfaceContainer bgContainer)
        {
            if (bgContainer == null) return;

            // The permissions are cloned so that placeholder and content don't share permission
            // objects. FrontendPermissions is copied only when the source has them, and image
            // permissions only when the source is an ImageItem.
            var permissionsApply = new Action<PlaceholderItem, ContentItem>((dst, src) =>
            {
                dst.ItemPermissions = src.ItemPermissions.Clone();

                if (src.FrontendPermissions != null)
                {
                    dst.FrontendPermissions = src.FrontendPermissions.Clone();
                }

                dst.ManipulationPermissions = src.ManipulationPermissions.Clone();
                dst.ShapePermissions = src.ShapePermissions.Clone();
                dst.VisualizationPermissions = src.VisualizationPermissions.Clone();

                dst.ViolationSettings = src.ViolationSettings.Clone() as ImageViolationSettings;
                if (src is ImageItem imgItem)
                {
                    dst.ContentPermissions.ImagePermissions = imgItem.ImagePermissions.Clone();
                }
            });

            var convertedItems = bgContainer.Items.Select(item =>
            {
                if (item.GetType() == typeof(ShapeItem) || item is ContentItem)
                {
                    var placeholder = new PlaceholderItem
                    {
                        Name = item.Name,
                        ContentResizeMode = PlaceholderItem.ResizeMode.SizeToFit
                    };

                    if (item is ContentItem contentItem)
                    {
                        var itemHandler = _itemHandlerFactory.CreateItemHandler(contentItem) as ContentItemHandler;
                        var rectF = itemHandler.Rectangle.ToRectangleF();
                        placeholder.SourcePath = Path.CreateRectanglePath(rectF);
                    }
                    else
                    {
                        var shapeItem = (ShapeItem)item;
                        var shapeItemHandler = _itemHandlerFactory.CreateItemHandler(shapeItem) as ShapeItemHandler;
                        placeholder.SourcePath = shapeItemHandler.GetTransformedPath();

                        // This reuses the contentItem variable from the pattern above, so the
                        // shape's image replacement becomes the placeholder content.
                        contentItem = ConvertShapeToImage(shapeItem);
                        placeholder.FillColor = shapeItemHandler.Item.FillColor;
                    }

                    placeholder.Content = contentItem;
                    placeholder.ThemeBinding = contentItem.ThemeBinding;

                    permissionsApply(placeholder, contentItem);

                    item = placeholder;
                }

                return item;
            }).ToList();

            bgContainer.Items.Clear();
            bgContainer.Items.AddRange(convertedItems);
        }

        /// <summary>
        /// Copies geometry, border and cloned permissions into a transparent ImageItem with no
        /// image source set. Of the violation settings, only the region, safety-line and bleed-area
        /// flags are carried over.
        /// </summary>
        private ImageItem ConvertShapeToImage(ShapeItem item)
        {
            return new ImageItem
            {
                Name = item.Name,
                BorderColor = item.BorderColor,
                AltBorderColor = item.AltBorderColor,
                FillColor = RgbColors.Transparent,
                BorderWidth = item.BorderWidth,
                FixedBorderWidth = item.FixedBorderWidth,
                SourcePath = item.SourcePath,
                Transform = item.Transform.Clone(),
                ManipulationPermissions = item.ManipulationPermissions.Clone(),
                ShapePermissions = item.ShapePermissions.Clone(),
                VisualizationPermissions = item.VisualizationPermissions.Clone(),
                FrontendPermissions = item.FrontendPermissions?.Clone(),
                ViolationSettings = new ImageViolationSettings
                {
                   AllowRegion = item.ViolationSettings.AllowRegion,
                   AllowSafetyLines = item.ViolationSettings.AllowSafetyLines,
                   AllowBleedArea = item.ViolationSettings.AllowBleedArea
                }
            };
        }

        /// <summary>
        /// Takes the larger width and the larger height separately. A missing side counts as 0×0,
        /// and null comes back only when both are null. For example, (100,50) and (80,70) give
        /// (100,70), and null with (80,70) gives (80,70).
        /// </summary>
        private static SizeF? MaxSizeF(SizeF? lhs, SizeF? rhs)
        {
            if (!lhs.HasValue && !rhs.HasValue)
            {
                return null;
            }

            if (!lhs.HasValue)
            {
                lhs = SizeF.Empty;
            }

            if (!rhs.HasValue)
            {
                rhs = SizeF.Empty;
            }

            var width = Math.Max(lhs.Value.Width, rhs.Value.Width);
            var height = Math.Max(lhs.Value.Height, rhs.Value.Height);
            return new SizeF(width, height);
        }

        /// <summary>
        /// The template file is always opened as IDML, and one IdmlParser fills the whole product,
        /// raster DPI included. Missing fonts are read from the parser context after the fill.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private Tuple<Product, MissingFontsCollection> ConvertMultiPageTemplate(MultipageTemplate multiPageTemplate,
            float? rasterDpi,
            Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts)
        {
            _fontSubstitution.ValidateSubstitutionFontPostScriptName();

            var missingFonts = (MissingFontsCollection)null;
            var productTemplate = new Product(null, "", null);
            var templateConfig = GetTemplateConfig(multiPageTemplate.ConfigFileName);
            try
            {

                using (var templateImage = new TemplateImage(multiPageTemplate.Filename, TemplateImageType.Design,
                    _templateStorage))
                {
                    using (var reader = CreateIdmlReader(templateImage))
                    {
                        var parserContext = new IdmlParserContext(reader, _templateStorage, templateImage);
                        CreateIdmlParser(templateConfigShortcuts, templateConfig)
                            .FillProduct(parserContext, productTemplate, multiPageTemplate, rasterDpi ?? DefaultRasterDpi,
                                requestNameCallback);
                        missingFonts = parserContext.MissingFontsCollection;
                    }
                }
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, "Unable to read template " + multiPageTemplate.Filename + "!");
                throw new TemplateParseException("Unable to read template", multiPageTemplate.Filename, exp);
            }

            // A null missing-font result is replaced by an empty collection, so callers always get
            // one.
            return Tuple.Create(productTemplate, missingFonts ?? new MissingFontsCollection());
        }

        /// <summary>
        /// Returns null when storage has no config file of that name. The parsers then get no
        /// TemplateConfig.
        /// </summary>
        private TemplateConfig GetTemplateConfig(string configFileName)
        {
            if (!_templateStorage.IsExists(TemplateImageType.DesignConfig, configFileName))
            {
                return null;
            }

            using (var stream = _templateStorage.GetStream(TemplateImageType.DesignConfig, configFileName))
            {
                return GetTemplateConfigFromStream(stream);
            }
        }

        private TemplateConfig GetTemplateConfigFromStream(Stream templateConfigStream)
        {
            // leaveOpen is true, so the stream is disposed by the using in GetTemplateConfig and
            // not by this reader. The reader decodes UTF-8 and honors a byte-order mark.
            using (var reader = new StreamReader(templateConfigStream, Encoding.UTF8, true, 1024, true))
            {
                return JsonConvert.DeserializeObject<TemplateConfig>(reader.ReadToEnd(), _colorConverter);
            }
        }

        /// <summary>
        /// Each surface gets a template matched by index or name, else the default template, which
        /// has neither index nor name. Example: with templates [{Index=1}, {Name="back"}, {}] and
        /// surfaces "front", "back", "x", the surfaces get {}, {Index=1} and {} in turn. Unmatched
        /// fonts are collected without duplicates.
        /// </summary>
        private List<string> ApplyPageTemplates(Collection<Surface> surfaces, List<PageTemplate> templates)
        {
            var fontsNotFound = new List<string>();

            PageTemplate defaultTemplate = templates.FirstOrDefault(t => !t.Index.HasValue && String.IsNullOrEmpty(t.Name));

            for (int i = 0; i < surfaces.Count; i++)
            {
                var surface = surfaces[i];
                var template = GetTargetTemplate(templates, i, surface.Name) ?? defaultTemplate;
                if (template != null)
                {
                    var notFound = ApplySurfaceTemplate(surface, template);
                    fontsNotFound = fontsNotFound.Union(notFound).ToList();
                }

                // The background container is normalized for every surface, whether or not a
                // template matched it.
                NormalizeBgContainer(surface.BgContainer);
            }

            return fontsNotFound ?? new List<string>();
        }

        /// <summary>
        /// Without a template Size, the mockups are parsed and decide the surface size. With a
        /// Size, the surface and its first print area are sized directly and the template
        /// containers appended. A non-empty print-area location then shifts everything.
        /// </summary>
        private List<string> ApplySurfaceTemplate(Surface surface, SurfaceTemplate template)
        {
            var fontsNotFound = (List<string>)null;

            if (!template.Size.HasValue)
            {
                fontsNotFound = ApplyMockups(surface, template);
            }
            else
            {
                ApplySizes(surface, template.Size.Value, template.PrintArea?.Area,
                    template.PrintAreaName);

                if (template.Containers != null)
                {
                    surface.Containers.AddRange(template.Containers);
                }
            }

            if (template.PrintArea?.Location != null)
            {
                if (!template.PrintArea.Location.Value.IsEmpty)
                {
                    ApplyDesignLocation(surface, template.PrintArea.Location.Value);
                }
            }

            return fontsNotFound ?? new List<string>();
        }

        /// <summary>
        /// The first template in list order wins when its Index equals the surface index, or when
        /// its non-empty Name equals the non-empty surface name.
        /// </summary>
        private PageTemplate GetTargetTemplate(List<PageTemplate> templates, int targetSurfaceIndex, string targetSurfaceName)
        {
            return templates.FirstOrDefault(t => (t.Index.HasValue && t.Index.Value == targetSurfaceIndex)
                || (!String.IsNullOrEmpty(t.Name) && !String.IsNullOrEmpty(targetSurfaceName) && t.Name == targetSurfaceName));
        }

        /// <summary>
        /// The up mockup fills OverContainers and the down mockup fills UnderContainers. The
        /// surface size becomes the larger of the two parsed sizes; for example, 800×600 and
        /// 820×580 give 820×600. The mockup and size are replaced only when a size is known, while
        /// preview mockups are always parsed.
        /// </summary>
        private List<string> ApplyMockups(Surface surface, SurfaceTemplate template)
        {
            var surfaceMockup = new SurfaceMockup
            { Name = template.MockupName };

            List<string> fontsNotFound = new List<string>();
            var mockupSizesVal = template.Size;

            if (template.MockupFileNameUp != null)
            {
                using (var templateImage = new TemplateImage(template.MockupFileNameUp,
                    TemplateImageType.Mockup, _templateStorage))
                {
                    var parseResult = ParseMockup(templateImage, surfaceMockup.OverContainers);
                    var mockupSizes = parseResult.Item1;
                    fontsNotFound = parseResult.Item2;
                    mockupSizesVal = MaxSizeF(mockupSizesVal, mockupSizes);
                }
            }

            if (template.MockupFileNameDown != null)
            {
                using (var templateImage = new TemplateImage(template.MockupFileNameDown,
                    TemplateImageType.Mockup, _templateStorage))
                {
                    var parseResult = ParseMockup(templateImage, surfaceMockup.UnderContainers);
                    var mockupSizes = parseResult.Item1;
                    // The font names of both mockups are combined without duplicates.
                    fontsNotFound = fontsNotFound.Union(parseResult.Item2).ToList();
                    mockupSizesVal = MaxSizeF(mockupSizesVal, mockupSizes);
                }
            }

            if (mockupSizesVal.HasValue)
            {
                surface.Mockup = surfaceMockup;
                surface.Width = mockupSizesVal.Value.Width;
                surface.Height = mockupSizesVal.Value.Height;
            }

            ParsePreviewMockups(template, surface);

            return fontsNotFound;
        }

        /// <summary>
        /// The first print area gets the given bounds, or the full surface when the bounds are
        /// missing or empty. Its name is overwritten with printAreaName, even when that name is
        /// null.
        /// </summary>
        private void ApplySizes(
            Model.Surface targetSurface,
            SizeF surfaceSize,
            RectangleF? printAreaBounds,
            string printAreaName)
        {
            targetSurface.Width = surfaceSize.Width;
            targetSurface.Height = surfaceSize.Height;

            var rectF = new RectangleF(0F, 0F, surfaceSize.Width, surfaceSize.Height);
            if (printAreaBounds.HasValue)
            {
                if (!printAreaBounds.Value.IsEmpty)
                {
                    rectF = printAreaBounds.Value;
                }
            }

            var printArea = targetSurface.PrintAreas.FirstOrDefault();
            if (printArea != null)
            {
                printArea.Bounds = rectF;
                printArea.Name = printAreaName;
            }
        }

        /// <summary>
        /// A template with Size builds the surface directly from the template and parses no design.
        /// Without Size, the mockups and design files are parsed, the surface size becomes the
        /// largest of their sizes, template containers replace or join the parsed ones, and preview
        /// mockups follow. In both cases, texture container preview names are collected into
        /// designImages.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private Tuple<Surface, DesignImagesCollection, MissingFontsCollection> Convert(
            SurfaceTemplate template,
            int targetIndex,
            float? rasterDpi,
            Func<int, string> getImageFromStorageByNameAction, TemplateConfigShortcuts templateConfigShortcuts)
        {
            Surface surface;
            DesignImagesCollection designImages = null;
            var missingFonts = new MissingFontsCollection();


            var mockupSize = template.Size ?? SizeF.Empty;
            // The print area takes the template area, else the whole template size, else empty.
            // For example, Size 600×400 with no area gives (0,0,600,400).
            var printAreaRect = template.PrintArea?.Area ?? (mockupSize.IsEmpty ?
                RectangleF.Empty :
                new RectangleF(0F, 0F, mockupSize.Width, mockupSize.Height));
            var printAreaBleed = template.PrintArea?.Bleed;
            var printAreaSlug = template.PrintArea?.Slug;

            if (!mockupSize.IsEmpty)
            {
                var containers = ParserHelper.GetDefaultSurfaceContainers(template);

                if (template.Containers != null)
                    containers.AddRange(template.Containers);

                surface =
                    new Surface(mockupSize.Width, mockupSize.Height, null, null)
                    {
                        Containers = containers,
                        Name = GetSurfaceNameByTemplate(targetIndex, template, null, getImageFromStorageByNameAction)
                    };

                surface.PrintAreas.Add(new PrintArea(printAreaRect, null,
                    null, printAreaBleed, printAreaSlug)
                {
                    Name = template.PrintAreaName
                });

                // A second print area is added only when it defines an Area. This branch never
                // parses a design for it.
                if (template.SecondPrintArea?.Area != null)
                {
                    surface.PrintAreas.Add(
                        new PrintArea(template.SecondPrintArea.Area, null, null, template.SecondPrintArea.Bleed, template.SecondPrintArea.Slug)
                        {
                            Name = template.SecondPrintArea.Name
                        });
                }
            }
            else
            {
                // This variable holds the design file, and it decides between the design and the
                // mockup-only branch below.
                var mockupFileName = template.DesignFilename;
                SizeF? designSizeF = null;
                SizeF? mockupSizesVal = null;
                
                var surfaceMockup = new SurfaceMockup
                {
                    Name = template.MockupName
                };

                if (template.MockupFileNameUp != null)
                {
                    using (var templateImage = new TemplateImage(template.MockupFileNameUp,
                        TemplateImageType.Mockup, _templateStorage))
                    {
                        var mockupResult = ParseMockup(templateImage, surfaceMockup.OverContainers);
                        var mockupSizes = mockupResult?.Item1;
                        missingFonts = mockupResult?.Item2;
                        mockupSizesVal = MaxSizeF(mockupSizesVal, mockupSizes);
                    }
                }

                if (template.MockupFileNameDown != null)
                {
                    using (var templateImage = new TemplateImage(template.MockupFileNameDown,
                        TemplateImageType.Mockup, _templateStorage))
                    {
                        var mockupResult = ParseMockup(templateImage, surfaceMockup.UnderContainers);
                        var mockupSizes = mockupResult?.Item1;
                        // The mockup font lists are combined into a new collection without
                        // duplicates.
                        missingFonts = missingFonts != null ?
                            new MissingFontsCollection(missingFonts.Union(mockupResult.Item2).ToList()) :
                            mockupResult?.Item2;
                        mockupSizesVal = MaxSizeF(mockupSizesVal, mockupSizes);
                    }
                }

                var printArea = new PrintArea(printAreaRect, null,
                    null, printAreaBleed, printAreaSlug)
                {
                    Name = template.PrintAreaName,
                };
                
                if (mockupFileName != null)
                {
                    // The surface starts at the mockup size, or 0×0 without mockups, and grows
                    // after the design is parsed.
                    surface =
                        new Surface(mockupSizesVal?.Width ?? 0, mockupSizesVal?.Height ?? 0, surfaceMockup,
                            new Collection<PrintArea> { printArea })
                        {
                            Name = GetSurfaceNameByTemplate(
                                targetIndex,
                                template,
                                null,
                                getImageFromStorageByNameAction)
                        };

                    using (var templateImage = new TemplateImage(mockupFileName,
                        TemplateImageType.Design, _templateStorage))
                    {
                        var designResult = ParseDesign(templateImage, surface, template, templateConfigShortcuts, rasterDpi,
                            0);
                        missingFonts = missingFonts != null
                            ?
                            new MissingFontsCollection(
                                missingFonts.Union(designResult.Item3).ToList())
                            : designResult != null
                                ? designResult.Item3
                                : null;

                        // The surface takes the larger of the mockup and design sizes; for
                        // example, a mockup of 800×600 and a design of 700×650 give 800×650.
                        designSizeF = MaxSizeF(mockupSizesVal, designResult?.Item1);
                        mockupSizesVal = designSizeF ?? SizeF.Empty;
                        surface.Width = mockupSizesVal.Value.Width;
                        surface.Height = mockupSizesVal.Value.Height;

                        // An IDML design without a down mockup gets its background extracted from
                        // the IDML itself as the under container.
                        if (surfaceMockup.UnderContainers.Empty() &&
                            templateImage.Format == FileFormat.Idml)
                        {
                            ParseBackgroundMockup(templateImage, surfaceMockup.UnderContainers);
                        }
                    }
                }
                else
                {
                    // Without a design, the size comes from the mockups alone. The name falls back
                    // to the file name of the up or down mockup, or of the first preview mockup.
                    designSizeF = mockupSizesVal;
                    mockupSizesVal = designSizeF ?? SizeF.Empty;
                    var previewMockupFileName = template.MockupFileNameUp ?? template.MockupFileNameDown;
                    var previewMockupFileNameUp = template.PreviewMockupsFileNamesUp ??
                        template.PreviewMockupsFileNamesDown;
                    surface =
                        new Surface(
                            mockupSizesVal.Value.Width,
                            mockupSizesVal.Value.Height,
                            surfaceMockup,
                            new Collection<PrintArea> { printArea })
                        {
                            Name = GetSurfaceNameByTemplate(
                                targetIndex,
                                template,
                                System.IO.Path.GetFileName(previewMockupFileName ??
                                                 previewMockupFileNameUp?.FirstOrDefault()),
                                getImageFromStorageByNameAction)
                        };
                    
                    // An empty print area then covers the whole mockup.
                    if (printArea.Bounds.IsEmpty)
                    {
                        printArea.Bounds = new RectangleF(
                            0,
                            0,
                            mockupSizesVal.Value.Width,
                            mockupSizesVal.Value.Height);
                    }
                }
                
                if (template.SecondPrintArea != null)
                {
                    var mockupFileNameForSecondPrintArea = template.SecondPrintArea.Filename;
                    // The second print area is added when it has a file or an Area. Only a file
                    // triggers a second ParseDesign into index 1, which can enlarge the surface
                    // again.
                    if (mockupFileNameForSecondPrintArea != null || template.SecondPrintArea.Area != null)
                    {
                        surface.PrintAreas.Add(
                           new PrintArea(template.SecondPrintArea.Area, null, null, template.SecondPrintArea.Bleed, template.SecondPrintArea.Slug)
                           {
                               Name = template.SecondPrintArea.Name
                           });
                        if (mockupFileNameForSecondPrintArea != null)
                        {
                            using (var templateImage = new TemplateImage(mockupFileNameForSecondPrintArea, TemplateImageType.Design, _templateStorage))
                            {
                                var designResult = ParseDesign(templateImage, surface, template, templateConfigShortcuts,
                                    rasterDpi, 1);
                                missingFonts = missingFonts != null
                                    ? new MissingFontsCollection(
                                        missingFonts.Union(designResult.Item3).ToList())
                                    : designResult != null
                                        ? designResult.Item3
                                        : null;

                                designSizeF = MaxSizeF(mockupSizesVal, designResult.Item1);
                                mockupSizesVal = designSizeF ?? SizeF.Empty;
                                surface.Width = mockupSizesVal.Value.Width;
                                surface.Height = mockupSizesVal.Value.Height;

                            }
                        }
                    }
                }

                // A template container takes the position and items of the parsed container with
                // the same name, or is appended when none matches. A texture preview image is
                // copied from storage into the file cache, and its source switches to StorageId.
                if (template.Containers.Any())
                {
                    foreach (var channelContainer in template.Containers)
                    {
                        var textureContainer = channelContainer as TextureContainer;
                        var previewTextureName = textureContainer?.PreviewTextureName;
                        var previewTextureSource = textureContainer?.PreviewTextureSource;

                        if (previewTextureSource != null)
                        {
                            if (!_templateStorage.IsExists(TemplateImageType.Source, previewTextureName))
                            {
                                throw new FileNotFoundException($"Image file {previewTextureName} not found.",
                                    previewTextureName);
                            }

                            var stream = _templateStorage.GetStream(TemplateImageType.Source, previewTextureName);
                            // The cache extension has no dot; for example, ".png" becomes "png".
                            var extension = previewTextureSource.FileSource.Extension.Replace(".", "");
                            previewTextureSource.StorageId = _fileCache.AddFile(extension, stream, true);
                            previewTextureSource.Type = ImageItem.ImageSource.SourceType.StorageId;
                        }

                        var container = surface.Containers.FirstOrDefault(c => c.Name == channelContainer.Name);
                        if (container != null)
                        {
                            var index = surface.Containers.IndexOf(container);
                            var items = container.Items;
                            surface.Containers.RemoveAt(index);
                            channelContainer.Items.AddRange(items);
                            surface.Containers.Insert(index, channelContainer);
                        }
                        else
                        {
                            surface.Containers.Add(channelContainer);
                        }

                        if (textureContainer != null)
                        {
                            // Each preview texture name is recorded once.
                            if (designImages == null ||
                                !designImages.Contains(textureContainer.PreviewTextureSource.FileSource.Name))
                            {
                                if (designImages == null)
                                {
                                    designImages = new DesignImagesCollection();
                                }

                                designImages.Add(textureContainer.PreviewTextureSource.FileSource.Name);
                            }
                        }
                    }
                }

                // This runs after the template containers are merged, so a background container
                // that comes from the template is normalized too.
                NormalizeBgContainer(surface.BgContainer);

                ParsePreviewMockups(template, surface);
            }

            // This step runs for both the sized and the parsed path. The Contains check keeps
            // names already recorded above from being added twice.
            if (template.Containers != null)
            {
                foreach (var container in template.Containers)
                {
                    var textureContainer = container as TextureContainer;
                    if (textureContainer != null && (designImages == null || !designImages.Contains(textureContainer.PreviewTextureSource.FileSource.Name)))
                    {
                        if (designImages == null)
                        {
                            designImages = new DesignImagesCollection();
                        }

                        designImages.Add(textureContainer.PreviewTextureSource.FileSource.Name);
                    }
                }
            }

            return Tuple.Create(surface, designImages, missingFonts);
        }

        /// <summary>
        /// Deep-clones the chosen surface of a saved state product, so the state itself is never
        /// changed. The template and base parameters are applied to the clone. Surface defaults to
        /// 0 and must lie within the state's surface list; a null surface at that index yields
        /// (null, null).
        /// </summary>
        private Tuple<Surface, List<string>> Convert(
            StateSurfaceTemplate template,
            int targetIndex,
            Func<int, string> getImageFromStorageByNameAction)
        {
            var stateProduct = template.State.Product;

            var surfaceNumber = template.Surface.HasValue ? template.Surface.Value : 0;

            if (surfaceNumber < 0 || surfaceNumber >= stateProduct.Surfaces.Count)
            {
                throw new IndexOutOfRangeException("Surface index is out of range.");
            }

            var originalSurface = stateProduct.Surfaces[surfaceNumber];
            if (originalSurface != null)
            {
                var newSurface = originalSurface.DeepClone<Surface>(null, false);

                var notFoundFonts = ApplySurfaceTemplate(newSurface, template);
                ApplyBaseTemplateParameters(newSurface, template);

                newSurface.Name = GetSurfaceNameByOriginalSurface(targetIndex, originalSurface, getImageFromStorageByNameAction);

                return Tuple.Create(newSurface, notFoundFonts);
            }
            return Tuple.Create<Surface, List<string>>(null, null);
        }

        /// <summary>
        /// The name is chosen in this order: a non-null callback result (even an empty one), a
        /// non-blank template name, the design file name, the mockup name, and finally the empty
        /// string. For example, a null callback result, Name "  " and DesignFilename "a.psd" give
        /// "a.psd".
        /// </summary>
        private string GetSurfaceNameByTemplate(int index, SurfaceTemplate surfaceTemplate, string mockupName, Func<int, string> getImageFromStorageByNameAction)
        {
            var name = getImageFromStorageByNameAction?.Invoke(index);

            if (name != null)
                return name;

            if (!string.IsNullOrWhiteSpace(surfaceTemplate.Name))
            {
                return surfaceTemplate.Name;
            }

            if (!string.IsNullOrEmpty(surfaceTemplate.DesignFilename))
            {
                return surfaceTemplate.DesignFilename;
            }

            if (!string.IsNullOrEmpty(mockupName))
            {
                return mockupName;
            }

            return string.Empty;
        }

        /// <summary>
        /// A non-null callback result wins; otherwise the state surface keeps its original name.
        /// </summary>
        private string GetSurfaceNameByOriginalSurface(int index, Surface surface, Func<int, string> getImageFromStorageByNameAction)
        {
            var name = getImageFromStorageByNameAction?.Invoke(index);

            if (name != null)
                return name;

            return surface.Name;
        }

        /// <summary>
        /// Splits the background into panels between folds. The first line sets the orientation,
        /// and only lines of that orientation falling inside the first print area count, in
        /// template order. Edges and folds are made relative to the print area, and each panel is
        /// one unit wider than its gap. For example, an area 0..300 with folds at 100 and 200 gives
        /// panels at 0, 100 and 200, each 101 wide.
        /// </summary>
        private void ApplyBgFoldingMode(Surface surface, IReadOnlyList<SurfaceTemplate.FoldingLine> templateFoldingLines, SurfaceTemplate.BgFoldingModeParams modeParams)
        {
            var foldingsVertical = templateFoldingLines[0].IsVertical;

            var printAreaBounds = surface.PrintAreas.First().Bounds;
            var foldingMargins = templateFoldingLines.Where(fl => fl.IsVertical == foldingsVertical)
                .Select(fl => fl.CalcMargin(surface.Size))
                .Where(margin => foldingsVertical
                    ? margin >= printAreaBounds.Left && margin <= printAreaBounds.Right
                    : margin >= printAreaBounds.Top && margin <= printAreaBounds.Bottom); ;

            var margins = new[] { foldingsVertical ? printAreaBounds.Left : printAreaBounds.Top }
                .Concat(foldingMargins)
                .Concat(new[] { foldingsVertical ? printAreaBounds.Right : printAreaBounds.Bottom })
                .Select(pos => pos - (foldingsVertical ? printAreaBounds.X : printAreaBounds.Y))
                .ToArray();

            var newBgItems = new List<PlaceholderItem>();

            var bgContainer = surface.BgContainer;
            // The first ShapeItem in the background container supplies the image source, frontend
            // permissions and theme binding for every panel.
            var bgShapeItem = bgContainer.Items.OfType<ShapeItem>().FirstOrDefault();

            // An ImageItem gives its own Source and a PlaceholderItem gives its content's Source.
            // Any other ShapeItem type throws, and a missing item yields a null source.
            var getImageSource = new Func<ShapeItem, ImageItem.ImageSource>(shapeItem =>
            {
                if (shapeItem == null)
                {
                    return null;
                }

                if (shapeItem is ImageItem imageItem)
                {
                    return imageItem.Source;
                }

                if (shapeItem is PlaceholderItem placeholderItem)
                {
                    return (placeholderItem?.Content as ImageItem).Source;
                }

                throw new Exception($"Unknown type {shapeItem.GetType()}");
            });

            var (imgSource, frontPermissions, themeBinding) =
                (getImageSource(bgShapeItem), bgShapeItem?.FrontendPermissions, bgShapeItem?.ThemeBinding);

            for (var i = 1; i < margins.Length; i++)
            {
                var x = margins[i];
                var prevX = margins[i - 1];
                var phRec = foldingsVertical
                    ? new RectangleF(
                        prevX,
                        0,
                        x - prevX + 1,
                        printAreaBounds.Height)
                    : new RectangleF(
                        0,
                        prevX,
                        printAreaBounds.Width,
                        x - prevX + 1);

                var placeholder = new PlaceholderItem
                {
                    SourcePath = Path.CreateRectanglePath(phRec),
                    ThemeBinding = themeBinding,
                    FrontendPermissions = frontPermissions ?? new FrontendPermissions(),
                    ContentResizeMode = PlaceholderItem.ResizeMode.SizeToFit,
                };

                var imgItem = new ImageItem
                {
                    SourceRectangle = phRec,
                    Source = imgSource,
                };

                // Scales the image to cover the panel while keeping its aspect ratio, centered on
                // the panel. For example, an image of 1000×500 (ratio 2) in a 100×400 panel (ratio
                // 0.25) becomes 800×400. Nothing changes when the source type is None or its size
                // is unknown.
                var updateRect = new Action<ImageItem, RectangleF>((imgItem, phRec) =>
                {
                    var imgSource = imgItem.Source;

                    if (imgSource.Type == ImageItem.ImageSource.SourceType.None)
                    {
                        return;
                    }

                    var ext = new ExtendedImageSource(_configuration, _fileCache, _fileCacheImageParamsReader,
                        _imageParamsReader, imgSource);

                    if (!ext.Width.HasValue || !ext.Height.HasValue)
                    {
                        return;
                    }

                    var imgAR = (float)ext.Width.Value / ext.Height.Value;
                    var phAR = phRec.Width / phRec.Height;

                    float newWidth, newHeight;

                    if (imgAR < phAR)
                    {
                        newWidth = phRec.Width;
                        newHeight = newWidth / imgAR;
                    }
                    else
                    {
                        newHeight = phRec.Height;
                        newWidth = newHeight * imgAR;
                    }

                    var phShape = new RotatedRectangleF(phRec, 0);
                    imgItem.SourceRectangle = new RotatedRectangleF(phShape.CenterX, phShape.CenterY, newWidth, newHeight, 0).ToRectangleF();
                });

                updateRect(imgItem, phRec);

                placeholder.Content = imgItem;

                newBgItems.Add(placeholder);
            }

            // Mirrors every other panel: Odd order flips indexes 1, 3 and so on, any other order
            // flips 0, 2 and so on. Vertical folds use MirrorVertical.
            if (modeParams.Flip?.Enabled ?? false)
            {
                foreach (var ph in newBgItems.Where((ph, index) =>
                    modeParams.Flip.Order == SurfaceTemplate.BgFoldingModeParams.FlipOrder.Odd
                        ? index % 2 != 0
                        : index % 2 == 0).Select(ph => (ImageItem)ph.Content))
                {
                    ph.Effect = foldingsVertical ? ImageEffect.MirrorVertical : ImageEffect.MirrorHorizontal;
                }
            }

            // The original background items are dropped and replaced by the panels.
            bgContainer.Items.Clear();
            bgContainer.Items.AddRange(newBgItems);
        }

        /// <summary>
        /// Builds a mockup container by format. PSD and PDF go through their parsers and IDML
        /// through the IDML parser. SVG is cached as one ImageItem of the template size, and any
        /// other image is re-encoded to a Zip-compressed TIFF before the same treatment. Every
        /// result gets the mockup name and size.
        /// </summary>
        private Tuple<MockupContainer, MissingFontsCollection> ParseMockup(TemplateImage mockupImage, bool createSmartItem)
        {
            // Mockup sizes always ignore the PDF bleed box.
            var mockupSize = GetTemplateSize(mockupImage, PdfBleedBoxMode.Ignore);
            MockupContainer mockupContainer;
            MissingFontsCollection missingFonts = null;
            
            if (mockupImage.Format == FileFormat.Psd)
            {
                using(var reader = new PsdReader(mockupImage.Stream))
                {
                    // Mockups are parsed without template config or shortcuts.
                    var tuple = CreatePsdParser(null, null).CreateMockupContainer(reader, createSmartItem);
                    mockupContainer = tuple.Item1;
                    missingFonts = tuple.Item2;
                }
            }
            else if (mockupImage.Format == FileFormat.Idml)
            {
                using (var templateReader = CreateIdmlReader(mockupImage))
                {
                    var parser = CreateIdmlParser(null, null);
                    var context = new IdmlParserContext(templateReader, _templateStorage, mockupImage);
                    mockupContainer = parser.CreateMockupContainer(context);
                    missingFonts = context.MissingFontsCollection;
                }
            }
            else if (mockupImage.Format == FileFormat.Svg)
            {
                var svgPath = _fileCache.AddFile("svg", mockupImage.Stream, false);
                var items = new Collection<Item>();
                items.Add(
                    new ImageItem(
                        svgPath,
                        new PointF(0, 0),
                        mockupSize.Width,
                        mockupSize.Height));
                mockupContainer = new MockupContainer(items);
            }
            else if (mockupImage.Format == FileFormat.Pdf)
            {
                using (var templateReader = ImageReader.Create(mockupImage.Stream))
                {
                    mockupContainer = _pdfParser.ParseMockup((PdfReader)templateReader, mockupImage);
                }
            }
            else
            {
                using (var ccImageReader = new CcImageReader(mockupImage.Stream))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        var pipeline = ccImageReader.GetPipeline();
                        pipeline.Add(new TiffWriter(memoryStream) { Compression = CompressionType.Zip });

                        try
                        {
                            pipeline.Run();
                        }
                        finally
                        {
                            // The pipeline elements are released even when Run throws.
                            pipeline.DisposeAllElements();
                        }
                        // The stream is rewound so the cache reads the TIFF from its start.
                        memoryStream.Position = 0;
                        var cachePath = _fileCache.AddFile("tiff", memoryStream, true);
                        var items = new Collection<Item>();
                        items.Add(new ImageItem(cachePath, new PointF(0, 0), mockupSize.Width, mockupSize.Height));

                        mockupContainer = new MockupContainer(items);
                    }
                }
            }
            mockupContainer.Name = Const.MockupContainerName;
            mockupContainer.Size = mockupSize;
            return Tuple.Create(mockupContainer, missingFonts ?? new MissingFontsCollection());
        }

        /// <summary>
        /// Opens the IDML with the plain IdmlReader constructor. A container is added only when the
        /// parser returns one.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ParseBackgroundMockup(TemplateImage mockupImage, Collection<MockupContainer> container)
        {
            try
            {
                using (var templateReader = new IdmlReader(mockupImage.Stream))
                {
                    var mockupContainer = CreateIdmlParser(null, null).CreateBackgroundMockupContainer(templateReader);
                    if (mockupContainer != null)
                    {
                        container.Add(mockupContainer);
                    }
                }
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, $"Unable to read template {mockupImage.Name}!");
                throw new TemplateParseException("Unable to read template", mockupImage.Name, exp);
            }
        }

        /// <summary>
        /// Dispatches on the reader type. PSD yields design images and fonts, IDML yields fonts and
        /// sets _missingLinkImages, PDF yields neither, and any other image becomes a background
        /// item. Afterwards the wrapping rectangles are calculated, and an empty background gets a
        /// transparent placeholder unless UseSpecifiedContainersOnly is set.
        /// </summary>
        private Tuple<DesignImagesCollection, MissingFontsCollection> FillSurfaceContainers(TemplateImage designImage,
            ImageReader reader,
            Surface surface,
            TemplateConfigShortcuts templateConfigShortcuts,
            TemplateConfig templateConfig,
            SurfaceTemplate template,
            float? rasterDpi = null)
        {
            DesignImagesCollection designImages = null;
            MissingFontsCollection missingFonts = null;
            var psdReader = reader as PsdReader;
            var idmlReader = reader as IdmlReader;
            var pdfReader = reader as PdfReader;
            
            if (psdReader != null)
            {
                _logger.InfoExt($"Parsing psd design type: {designImage.Type} name: '{designImage.Name}'");

                var parser = CreatePsdParser(templateConfigShortcuts, templateConfig);
                var tuple = parser.FillSurfaceContainers(psdReader, surface, rasterDpi ?? DefaultRasterDpi);
                designImages = tuple.Item1;
                missingFonts = tuple.Item2;
            }
            else if (idmlReader != null)
            {
                _logger.InfoExt($"Parsing idml design type: {designImage.Type} name: '{designImage.Name}'");

                var context = new IdmlParserContext(idmlReader, _templateStorage, designImage);
                var parser = CreateIdmlParser(templateConfigShortcuts, templateConfig);
                parser.FillSurfaceContainers(context, surface, rasterDpi ?? DefaultRasterDpi, out _missingLinkImages);
                missingFonts = context.MissingFontsCollection;
            }
            else if (pdfReader != null)
            {
                _logger.InfoExt($"Parsing pdf design type: {designImage.Type} name: '{designImage.Name}'");
                
                _pdfParser.FillSurfaceContainers(surface, pdfReader, designImage, template);
            }
            else
            {
                _logger.InfoExt($"Parsing image design type: {designImage.Type} name: '{designImage.Name}'");

                ParseImageTemplate(designImage, surface);
            }

            ParserHelper.CalculateWrappingRectangles(_logger, _itemHandlerFactory, surface, _ignoreCreateItemExceptions);

            if (!template.UseSpecifiedContainersOnly && surface.BgContainer.Items.Empty())
            {
                var primPrintArea = surface.PrintAreas.First();
                var r = primPrintArea.Bounds;
                var slug = primPrintArea.Slug;
                var bleed = primPrintArea.Bleed;
                // Each side extends by the larger of slug and bleed. For example, bounds
                // (0,0,500,300) with bleed 9 all round and slug 20 on the left only give (-20,-9)
                // to (509,309).
                var containerRect = RectangleF.FromLTRB(r.Left - Math.Max(slug.Left, bleed.Left), r.Top - Math.Max(slug.Top, bleed.Top),
                    r.Right + Math.Max(slug.Right, bleed.Right), r.Bottom + Math.Max(slug.Bottom, bleed.Bottom));
                var transparentImageItem = new ImageItem { SourceRectangle = containerRect, FillColor = RgbColors.Transparent };
                var placeholder = new PlaceholderItem(transparentImageItem, containerRect) { ContentResizeMode = PlaceholderItem.ResizeMode.SizeToFit };
                surface.BgContainer.Items.Add(placeholder);
            }

            return Tuple.Create(designImages, missingFonts ?? new MissingFontsCollection());
        }


        private void ParseImageTemplate(TemplateImage designImage, Surface surface)
        {
            var designImageItem = ConvertToImageItem(designImage);

            surface.BgContainer.Items.Add(designImageItem);
        }

        /// <summary>
        /// The image keeps its pixel dimensions, converted to points through the horizontal and
        /// vertical DPI of the source. The stream is disposed when the item has been built.
        /// </summary>
        private ImageItem ConvertToImageItem(TemplateImage designImage)
        {
            using (var stream = designImage.Stream)
            {
                var imageSource = _imageLoader.CreateImageSource(stream, 0);
                var extendedImageSource = _imageLoader.GetExtendedImageSource(imageSource);

                return new ImageItem(imageSource, new PointF(0f, 0f), Dalrivex.DesignAtoms.Model.Math.Utils.ConvertPixelsToPoints(extendedImageSource.DpiX, extendedImageSource.Width.Value),
                    Dalrivex.DesignAtoms.Model.Math.Utils.ConvertPixelsToPoints(extendedImageSource.DpiY, extendedImageSource.Height.Value));
            }
        }

        /// <summary>
        /// Non-IDML files are opened by ImageReader.Create, which detects the format. IDML goes
        /// through CreateIdmlReader, which guards itself the same way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private ImageReader CreateTemplateReader(TemplateImage templateImage)
        {
            try
            {
                if (templateImage.Format != FileFormat.Idml)
                {
                    return ImageReader.Create(templateImage.Stream);
                }
            }

            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, $"Unable to read template {templateImage.Name}!");
                throw new TemplateParseException("Unable to read template", templateImage.Name, exp);
            }

            return CreateIdmlReader(templateImage);
        }

        /// <summary>
        /// The reader gets the font registry and the current external converter. The
        /// IdmlLinkedImageFinder instance is not kept, so all it does happens in its constructor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private IdmlReader CreateIdmlReader(TemplateImage templateImage)
        {
            var fontRegistry = _fontService.GetFontRegistry();
            try
            {
                var idmlReader = CcImageReader.CreateIdmlReader(templateImage.Stream, fontRegistry, 72, 72,
                    _externalConverter, _logger);

                new IdmlLinkedImageFinder(idmlReader, _templateStorage, templateImage);
                return idmlReader;
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, $"Unable to read template {templateImage.Name}!");
                throw new TemplateParseException("Unable to read template", templateImage.Name, exp);
            }
        }

        /// <summary>
        /// IDML and PDF sizes come from their helpers, and PDF honors bleedBoxMode. Every other
        /// format is measured through CcImageReader. The error message carries only the file name,
        /// without its directory.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private SizeF GetTemplateSize(TemplateImage templateImage, PdfBleedBoxMode bleedBoxMode)
        {
            try
            {
                if (templateImage.Format == FileFormat.Idml)
                {
                    return IdmlParser.GetTemplateSize(templateImage.Stream, _configuration.LegacyIdmlBleedParsingEnabled);
                }
                if (templateImage.Format == FileFormat.Pdf)
                {
                    return _pdfParser.GetTemplateSize(templateImage.Stream, bleedBoxMode);
                }
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, $"Unable to read template {System.IO.Path.GetFileName(templateImage.Name)}!");
                throw new TemplateParseException("Unable to read template", System.IO.Path.GetFileName(templateImage.Name), exp);
            }

            using (var ccReader = new CcImageReader(templateImage.Stream))
            {
                return GetTemplateSize(ccReader);
            }
        }

        /// <summary>
        /// An IdmlReader is measured by IdmlParser. Any other reader's pixel width and height are
        /// converted to points with its own DPI.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private SizeF GetTemplateSize(IImageParams templateReader)
        {
            try
            {
                var idmlReader = templateReader as IdmlReader;
                if (idmlReader != null)
                {
                    return IdmlParser.GetTemplateSize(idmlReader, _configuration.LegacyIdmlBleedParsingEnabled);
                }
            }
            catch (AccessViolationException exp)
            {
                _logger.ErrorExt(exp, "Unable to read template!");
                throw new TemplateParseException("Unable to read template", null, exp);
            }

            return new SizeF(
                Dalrivex.DesignAtoms.Model.Math.Utils.ConvertPixelsToPoints(templateReader.DpiX, templateReader.Width),
                Dalrivex.DesignAtoms.Model.Math.Utils.ConvertPixelsToPoints(templateReader.DpiY, templateReader.Height));
        }

        /// <summary>
        /// Affects only the IDML readers created after the call.
        /// </summary>
        protected internal void SetExternalConverter(IExternalConverter converter)
        {
            _externalConverter = converter;
        }

        /// <summary>
        /// A fresh parser is built per call. Its frame config handler comes from the given
        /// shortcuts and config, both null for mockups.
        /// </summary>
        private IdmlParser CreateIdmlParser(TemplateConfigShortcuts templateConfigShortcuts,
            TemplateConfig templateConfig)
        {
            var frameConfigHandler = _frameConfigHandlerFactory.Create(templateConfigShortcuts, templateConfig);

            var parser = new IdmlParser(_configuration,
                _fileCache,
                _colorManagement,
                frameConfigHandler,
                _fontService,
                _itemHandlerFactory,
                _imageLoader,
                _fontSubstitution,
                _fileCacheImageParamsReader,
                _gmColorConverter,
                _ignoreCreateItemExceptions);
            return parser;
        }

        /// <summary>
        /// Like CreateIdmlParser, this builds a new parser each time, with the merge utility and
        /// template storage added for PSD handling.
        /// </summary>
        private PsdParser CreatePsdParser(TemplateConfigShortcuts templateConfigShortcuts,
            TemplateConfig templateConfig)
        {
            var frameConfigHandler = _frameConfigHandlerFactory.Create(templateConfigShortcuts, templateConfig);

            var parser = new PsdParser(_configuration,
                _fileCache,
                _mergeUtil,
                _imageLoader,
                frameConfigHandler,
                _fontService,
                _itemHandlerFactory,
                _fontSubstitution,
                _templateStorage,
                _gmColorConverter,
                _colorManagement,
                _ignoreCreateItemExceptions);

            return parser;
        }
    }
}
