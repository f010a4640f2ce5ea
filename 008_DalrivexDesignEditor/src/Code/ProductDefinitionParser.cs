/*
 * Turns a product definition from the iframe API model into conversion templates plus a partial
 * rendering configuration. Parse takes one of two paths. If the first surface entry is a multipage
 * definition, the whole product becomes one MultipageTemplate. Otherwise the surface definitions
 * are normalized (a folder entry is expanded into surfaces and blank names get defaults), and each
 * surface becomes a SurfaceTemplate, either through the generic Parse<T> or, for state-backed
 * surfaces with a user id, by loading a saved state through the states service, cached for the
 * call in a ParseContext. FullPathConvert, overridable like GetFolderTemplates, later rewrites the
 * relative design and mockup names in a built template into resolved paths, answering bad names
 * with HTTP 400 and unresolved ones with 404.
 */
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Helpers;
using Dalrivex.DesignEditor.Code.IframeApiModel;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using static Dalrivex.DesignAtoms.Model.Items.ImageItem;
using NLog;
using SurfaceTemplate = Dalrivex.DesignAtoms.Convert.SurfaceTemplate;
using PrintAreaTemplate = Dalrivex.DesignAtoms.Convert.PrintAreaTemplate;
using PageTemplate = Dalrivex.DesignAtoms.Convert.PageTemplate;
using Dalrivex.DesignAtoms.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code
{

    public class ProductDefinitionParser
    {
        /// <summary>
        /// Per-call cache of loaded states, keyed by user and state id, so several surfaces that
        /// reference the same state load it once; Parse creates a new one on each call, so nothing
        /// is shared across calls.
        /// </summary>
        private class ParseContext
        {
            /// <summary>
            /// Dictionary.Add throws ArgumentException on a key that is already present, so callers
            /// look the pair up with GetState before adding.
            /// </summary>
            public void AddState(string userId, string stateId, SpState state)
            {
                var key = GetKey(userId, stateId);
                _parsedStates.Add(key, state);
            }

            /// <summary>
            /// Returns null for an unknown user/state pair instead of throwing.
            /// </summary>
            public SpState GetState(string userId, string stateId)
            {
                var key = GetKey(userId, stateId);
                if (!_parsedStates.ContainsKey(key))
                {
                    return null;
                }
                return _parsedStates[key];
            }

            /// <summary>
            /// Joins both ids with a "$$$" separator; for example user "u1" and state "s7" give the
            /// key "u1$$$s7".
            /// </summary>
            private string GetKey(string userId, string stateId)
            {
                return $"{userId}$$${stateId}";
            }

            private readonly Dictionary<string, SpState> _parsedStates = new Dictionary<string, SpState>();
        }

        /// <summary>
        /// Templates built by Parse, together with the rendering settings gathered alongside them.
        /// The multipage path sets only the default proof and hi-res renderings; the per-surface
        /// path sets only PerSurfacePartialConfigs.
        /// </summary>
        public class Result
        {
            public IEnumerable<BaseTemplate> Templates;
            public RenderingConfig RenderingConfig;
        }

        /// <summary>
        /// Supplies the design and mockup root folders used when a folder definition is expanded
        /// into surfaces.
        /// </summary>
        private readonly ISpConfiguration _spConfiguration;
        /// <summary>
        /// Loads saved states for surfaces defined by a state id.
        /// </summary>
        private readonly IStatesService _statesService;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public ProductDefinitionParser(ISpConfiguration spConfiguration, IStatesService statesService)
        {
            _spConfiguration = spConfiguration;
            _statesService = statesService;
        }

        /// <summary>
        /// Entry point. It returns either a single multipage template or one template per
        /// normalized surface, in input order (after any folder expansion). Rendering entries are
        /// collected by surface name, so a later surface with the same name replaces an earlier
        /// entry.
        /// </summary>
        public async Task<Result> Parse(ProductDefinition productDefinition, string userId)
        {
            //This is the case when surfaces are defined as a list of multipage templates, i.e., the client requested to emulate all pages as surfaces (for multipage preview) - just emulate the whole process for several pages. Otherwise process surfaces separately
            var multipageTemplate = productDefinition.Surfaces.FirstOrDefault() as SurfacesFromMultipageTemplate;
            // Only the first surface entry is checked; when it is a multipage definition, no other
            // entry in Surfaces is read.
            if (multipageTemplate != null)
            {
                return ParseSurfacesFromMultipageTemplate(productDefinition, multipageTemplate);
            }

            // Normalization may expand a folder entry into several surfaces. It also fills blank
            // surface and print-area names, so the names used as keys below are not blank.
            var surfaces = NormalizeSurfaceDefinitions(productDefinition.Surfaces.ToList());

            var surfaceTemplates = new List<SurfaceTemplate>();
            var parseContext = new ParseContext();
            var perSurfaceConfigs = new Dictionary<string, RenderingConfig.SurfaceRendering>();

            foreach (var surface in surfaces)
            {
                var isSurfacesFromState = surface is SurfaceFromState;
                SurfaceTemplate surfaceTemplate;

                // Loading a state needs a user id; without one, a state-backed surface falls
                // through to the generic parse like any other surface.
                if (isSurfacesFromState && !string.IsNullOrEmpty(userId))
                {
                    surfaceTemplate = await ParseStateSurfacesTemplate(parseContext, (SurfaceFromState)surface, productDefinition,
                            userId).ConfigureAwait(false); ;
                }
                else
                {
                    // The generic parse reads mockups from API surface templates and size from
                    // surface definitions; it throws NotImplementedException for any other surface
                    // type.
                    surfaceTemplate = Parse<SurfaceTemplate>(surface, productDefinition);
                }

                surfaceTemplates.Add(surfaceTemplate);

                // State-backed surfaces add no entry to the per-surface rendering map.
                if (!isSurfacesFromState)
                {
                    // GetSurfaceRendering always returns an object, so every surface that is not
                    // state-backed gets an entry, even one with only a null proof image.
                    var surfaceRendering = GetSurfaceRendering(surface);
                    if (surfaceRendering != null)
                    {
                        perSurfaceConfigs[surfaceTemplate.Name] = surfaceRendering;
                    }
                }
            }

            return new Result
            {
                Templates = surfaceTemplates,
                RenderingConfig = new RenderingConfig
                {
                    PerSurfacePartialConfigs = perSurfaceConfigs,
                }
            };
        }

        /// <summary>
        /// Builds one MultipageTemplate that covers every page. The name is kept only when it holds
        /// a "{0}" placeholder: "Page {0}" is kept, while "Pages" becomes null. Safety lines and
        /// crop marks come from the product defaults, not from the multipage definition.
        /// </summary>
        private Result ParseSurfacesFromMultipageTemplate(ProductDefinition productDefinition, SurfacesFromMultipageTemplate multipageTemplate)
        {
            var multipageConvertTemplate = new MultipageTemplate
            {
                Name = ContainsIndexPlaceholder(multipageTemplate.Name) ? multipageTemplate.Name : null,
                Filename = multipageTemplate.File,
                Names = multipageTemplate.Names,
                SafetyLines = productDefinition.DefaultSafetyLines?.ToList(),
                CropMarks = productDefinition.DefaultCropMarks?.ToList(),
                FoldingLines = multipageTemplate.FoldingLines?.ToList(),
                Spines = multipageTemplate.Spines?.ToList(),
                BgFoldingMode = multipageTemplate.BgFoldingMode
            };

            if (multipageTemplate.PageTemplates != null)
            {
                // Each page goes through the generic parse, so it must be an API surface template
                // or a surface definition with at most two print areas. Its index is then copied
                // from the definition.
                foreach (var pageTemplate in multipageTemplate.PageTemplates)
                {
                    var convertPageTemplate = Parse<PageTemplate>(pageTemplate, productDefinition);
                    convertPageTemplate.Index = pageTemplate.Index;

                    // Replaces the print area that the generic parse built from the page's first
                    // print area, so that area's bleed, slug and bounds are dropped and only the
                    // page location remains.
                    convertPageTemplate.PrintArea = new PrintAreaTemplate
                    {
                        Location = pageTemplate.Location,
                    };

                    multipageConvertTemplate.PageTemplates.Add(convertPageTemplate);
                }
            }

            // This path returns multipage-wide default renderings and no per-surface map.
            return new Result
            {
                Templates = new List<BaseTemplate>
                {
                    multipageConvertTemplate
                },
                RenderingConfig = new RenderingConfig
                {
                    DefaultProofRendering = multipageTemplate.ProofImage,
                    DefaultHiResOutputRendering = multipageTemplate.HiResOutput
                }
            };
        }

        /// <summary>
        /// Always returns an object carrying the surface's proof image. Hi-res settings come only
        /// from the first print area and are keyed by its name, for example "printArea_0" after
        /// normalization; a second print area contributes none.
        /// </summary>
        private static RenderingConfig.SurfaceRendering GetSurfaceRendering(SurfaceWithPrintAreas surface)
        {
            var surfaceRendering = new RenderingConfig.SurfaceRendering
            {
                ProofImage = surface.ProofImage
            };

            var firstPrintArea = surface.PrintAreas?.FirstOrDefault();

            if (firstPrintArea?.HiResOutput != null)
            {
                surfaceRendering.HiResOutput = new Dictionary<string, RenderingConfig.HiResOutputRendering>
                {
                    { firstPrintArea.Name, firstPrintArea.HiResOutput }
                };
            }

            return surfaceRendering;
        }

        /// <summary>
        /// When the first entry is a folder definition, only that entry is expanded and the others
        /// are ignored. Otherwise every entry is cast to SurfaceWithPrintAreas, and the cast throws
        /// InvalidCastException for any entry of another type. The input definition objects are
        /// then renamed in place.
        /// </summary>
        private IEnumerable<SurfaceWithPrintAreas> NormalizeSurfaceDefinitions(IList<BaseSurfaceDefinition> surfaceDefinitions)
        {
            var surfacesFromFolder = surfaceDefinitions.FirstOrDefault() as SurfacesFromFolder;
            var surfaceWithPrintAreaDefinitions =
                    surfacesFromFolder == null
                            ? surfaceDefinitions.Cast<SurfaceWithPrintAreas>().ToArray()
                            : ParseSurfacesFromFolder(surfacesFromFolder);

            surfaceWithPrintAreaDefinitions = NormalizeNames(surfaceWithPrintAreaDefinitions).ToArray();

            return surfaceWithPrintAreaDefinitions;
        }

        /// <summary>
        /// Lists the design, mockup and preview-mockup folders and builds one surface per index.
        /// The count is the largest of the design, up-mockup and down-mockup file counts; preview
        /// folders do not affect it. For example, 3 design files, 2 up mockups and no down mockups
        /// give 3 surfaces, and the third has a design but a null Up mockup. When all three counts
        /// are zero, an HTTP 500 exception is thrown.
        /// </summary>
        private Dalrivex.DesignEditor.Code.IframeApiModel.SurfaceTemplate[] ParseSurfacesFromFolder(SurfacesFromFolder surfacesFromFolder)
        {
            string[] emptyTemplates = new string[0];

            string[] designTemplates = surfacesFromFolder.DesignFolder != null ? GetFolderTemplates(surfacesFromFolder.DesignFolder, _spConfiguration.DesignFolderPath) : emptyTemplates;
            string[] upMockupTemplates = surfacesFromFolder.MockupFolder?.Up != null ? GetFolderTemplates(surfacesFromFolder.MockupFolder.Up, _spConfiguration.MockupFolderPath) : emptyTemplates;
            string[] downMockupTemplates = surfacesFromFolder.MockupFolder?.Down != null ? GetFolderTemplates(surfacesFromFolder.MockupFolder.Down, _spConfiguration.MockupFolderPath) : emptyTemplates;
            string[] upPreviewMockupFolders = surfacesFromFolder.PreviewMockupFolder?.Up != null ? GetFolderTemplates(surfacesFromFolder.PreviewMockupFolder.Up, _spConfiguration.MockupFolderPath) : emptyTemplates;
            string[] downPreviewMockupFolders = surfacesFromFolder.PreviewMockupFolder?.Down != null ? GetFolderTemplates(surfacesFromFolder.PreviewMockupFolder.Down, _spConfiguration.MockupFolderPath) : emptyTemplates;

            int mockupCount = Math.Max(upMockupTemplates.Length, downMockupTemplates.Length);
            int count = Math.Max(designTemplates.Length, mockupCount);

            if (count == 0)
            {
                throw Controllers.ControllerHelper.CreateHttpResponseException($"Files in folders {nameof(surfacesFromFolder.DesignFolder)} and {nameof(surfacesFromFolder.MockupFolder)} not found!", System.Net.HttpStatusCode.InternalServerError);
            }

            // Explicit names are used only when their number matches exactly; with 3 surfaces and
            // 2 names, all the names are ignored.
            var names = surfacesFromFolder.Names?.Length == count ? surfacesFromFolder.Names : null;

            var templates = new Dalrivex.DesignEditor.Code.IframeApiModel.SurfaceTemplate[count];

            for (int i = 0; i < templates.Length; ++i)
            {
                var mockupTemplate = new MockupTemplate
                {
                    Up = upMockupTemplates.ElementAtOrDefault(i),
                    Down = downMockupTemplates.ElementAtOrDefault(i)
                };

                List<MockupTemplate> previewMockups = null;
                var previewMockupDown = downPreviewMockupFolders.ElementAtOrDefault(i);
                var previewMockupUp = upPreviewMockupFolders.ElementAtOrDefault(i);
                // A preview list is created only when at least one side has a file at this index;
                // otherwise PreviewMockups stays null for the surface.
                if (previewMockupDown != null || previewMockupUp != null)
                {
                    previewMockups = new List<MockupTemplate>(1);
                    var mockupPreview = new MockupTemplate
                    {
                        Down = previewMockupDown,
                        Up = previewMockupUp
                    };
                    previewMockups.Add(mockupPreview);
                }

                string name;

                // Name precedence is: explicit names, then the placeholder filled with a 1-based
                // index ("Side {0}" gives "Side 1", "Side 2"), then null. NormalizeNames later
                // turns a null name into a 0-based "surface_{i}".
                if (names != null)
                {
                    name = names[i];
                }
                else if (ContainsIndexPlaceholder(surfacesFromFolder.Name))
                {
                    name = string.Format(surfacesFromFolder.Name, i + 1);
                }
                else
                {
                    name = null;
                }

                // Each generated surface has exactly one print area, whose DesignFile is null when
                // there are fewer design files than surfaces. Every surface gets the same
                // FoldingLines and Spines references from the folder definition.
                templates[i] = new Dalrivex.DesignEditor.Code.IframeApiModel.SurfaceTemplate
                {
                    Name = name,
                    FoldingLines = surfacesFromFolder.FoldingLines,
                    Spines = surfacesFromFolder.Spines,
                    Mockup = mockupTemplate,
                    PreviewMockups = previewMockups,
                    PrintAreas = new[]
                    {
                        new Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaTemplate
                        {
                            DesignFile = designTemplates.ElementAtOrDefault(i)
                        }
                    }
                };
            }

            return templates;
        }

        /// <summary>
        /// Runs the generic parse for the shared fields, then sets the state-specific ones: name,
        /// state id, the surface to take from the state, and the state itself.
        /// </summary>
        private async Task<StateSurfaceTemplate> ParseStateSurfacesTemplate(ParseContext parseContext,
            SurfaceFromState surfaceFromState, ProductDefinition productDefinition, string userId)
        {
            var template = Parse<StateSurfaceTemplate>(surfaceFromState, productDefinition);
            template.Name = surfaceFromState.Name;
            template.StateId = surfaceFromState.StateId;
            template.Surface = surfaceFromState.Surface;

            //Allow dropping multiple entities with the same state 
            var cachedState = parseContext.GetState(userId, surfaceFromState.StateId);

            if (cachedState != null)
            {
                template.State = cachedState;
            }
            else
            {
                var result = await _statesService.LoadStateAsync(userId, surfaceFromState.StateId).ConfigureAwait(false);
                template.State = result.State;
                parseContext.AddState(userId, surfaceFromState.StateId, result.State);
            }

            //Just override whatever is there by loaded states for simplicity
            template.PrintArea = new PrintAreaTemplate
            {
                Location = surfaceFromState.Location
            };

            return template;
        }

        /// <summary>
        /// Renames in place and returns the same array. A null or whitespace name becomes
        /// "surface_{i}" using the 0-based position, so the third unnamed surface becomes
        /// "surface_2". Each surface's print areas are replaced by their own normalized array.
        /// </summary>
        private SurfaceWithPrintAreas[] NormalizeNames(SurfaceWithPrintAreas[] surfaceDefinitions)
        {
            for (int i = 0; i < surfaceDefinitions.Length; ++i)
            {
                var surfaceDefinition = surfaceDefinitions[i];

                if (string.IsNullOrWhiteSpace(surfaceDefinition.Name))
                {
                    surfaceDefinition.Name = $"surface_{i}";
                }

                if (surfaceDefinition.PrintAreas != null)
                {
                    surfaceDefinition.PrintAreas = NormalizeNames(surfaceDefinition.PrintAreas.ToArray()).ToArray();
                }
            }

            return surfaceDefinitions;
        }

        /// <summary>
        /// Same rule for print areas, numbered by position within their surface; for example an
        /// unnamed second print area becomes "printArea_1".
        /// </summary>
        private IEnumerable<BasePrintAreaDefinition> NormalizeNames(BasePrintAreaDefinition[] basePrintAreaDefinition)
        {
            for (int i = 0; i < basePrintAreaDefinition.Length; ++i)
            {
                var surfaceDefinition = basePrintAreaDefinition[i];

                if (string.IsNullOrWhiteSpace(surfaceDefinition.Name))
                {
                    surfaceDefinition.Name = $"printArea_{i}";
                }
            }

            return basePrintAreaDefinition;
        }

        /// <summary>
        /// Lists only the top-level files of the folder. It strips their extensions, sorts them
        /// with ExplorerComparer, and returns each one prefixed with the folder name. For example,
        /// folder "cards" holding "front.psd" yields "cards" joined with "front". Two files that
        /// differ only in extension yield two equal entries. Enumerating a missing folder throws
        /// DirectoryNotFoundException.
        /// </summary>
        protected virtual string[] GetFolderTemplates(string folderName, string parentFolderPath)
        {
            var folderPath = Path.Combine(parentFolderPath, folderName);
            // Path.Combine returns folderName unchanged when it is rooted, so the containment
            // check works on the combined result rather than on folderName alone.
            if (!IsInsideFolder(folderPath, parentFolderPath))
            {
                throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid folder: {folderName}", System.Net.HttpStatusCode.BadRequest);
            }

            return Directory.EnumerateFiles(folderPath).Select(Path.GetFileNameWithoutExtension).OrderBy(f => f, ExplorerComparer.Instance).Select(f => Path.Combine(folderName, f)).ToArray();
        }

        /// <summary>
        /// Resolves both paths to absolute form, strips trailing separators and appends exactly
        /// one, so a base "C:\Designs" becomes "C:\Designs\", and "C:\DesignsOld" does not match it
        /// by prefix. The base folder itself counts as inside. The comparison ignores case, and an
        /// empty argument resolves to the current directory.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a conversion template of type T from a surface. The preview-mockup and container
        /// lists always start empty rather than null, so FullPathConvert's list rewrites always
        /// have a list to work on. Containers from the surface come first, then those from the
        /// first print area.
        /// </summary>
        private T Parse<T>(SurfaceWithPrintAreas surface, ProductDefinition productDefinition) where T : SurfaceTemplate, new()
        {
            var template = new T();
            template.Name = surface.Name;
            template.Spines = surface.Spines?.ToList();
            template.FoldingLines = surface.FoldingLines?.ToList();
            template.BgFoldingMode = surface.BgFoldingMode;
            template.PreviewMockupsNames = new List<string>();
            template.PreviewMockupsFileNamesUp = new List<string>();
            template.PreviewMockupsFileNamesDown = new List<string>();
            template.Containers = new List<SurfaceContainer>();

            var firstPrintArea = surface.PrintAreas?.FirstOrDefault();

            // The three preview lists are filled in parallel, so index k in each list belongs to
            // the same preview mockup, including when one of its sides is null.
            if (surface is Dalrivex.DesignEditor.Code.IframeApiModel.SurfaceTemplate surfaceTemplate)
            {
                if (surfaceTemplate.Mockup != null)
                {
                    template.MockupName = surfaceTemplate.Mockup.Name;
                    template.MockupFileNameUp = surfaceTemplate.Mockup.Up;
                    template.MockupFileNameDown = surfaceTemplate.Mockup.Down;
                }

                if (surfaceTemplate.PreviewMockups != null)
                {
                    foreach (var previewMockup in surfaceTemplate.PreviewMockups)
                    {
                        template.PreviewMockupsFileNamesDown.Add(previewMockup.Down);
                        template.PreviewMockupsFileNamesUp.Add(previewMockup.Up);
                        template.PreviewMockupsNames.Add(previewMockup.Name);
                    }
                }
            }

            else if (surface is SurfaceDefinition surfaceDefinition)
            {
                // Only surface definitions carry an explicit size; they have no mockups.
                template.Size = new System.Drawing.SizeF { Width = surfaceDefinition.Width, Height = surfaceDefinition.Height };
            }

            else
            {
                throw new NotImplementedException($"Unexpected {surface.GetType()} type");
            }

            if (surface.Containers?.Any() == true)
            {
                foreach (var containerDefinition in surface.Containers)
                {
                    template.Containers.Add(ContainerDefinitionToContainer(containerDefinition));
                }
            }


            // A surface with more than two print areas is rejected here, after its containers have
            // been collected.
            if (surface.PrintAreas?.Count() > 2)
            {
                throw new NotImplementedException("Surface with three or more print areas is not support yet");
            }

            if (firstPrintArea != null)
            {
                template.PrintAreaName = firstPrintArea.Name;
                
                // A print area's own lists take priority over the product defaults. A print area
                // with null SafetyLines gets the defaults, but an empty non-null list stays empty.
                template.SafetyLines = firstPrintArea.SafetyLines?.ToList() ?? productDefinition.DefaultSafetyLines?.ToList();
                template.CropMarks = firstPrintArea.CropMarks?.ToList() ?? productDefinition.DefaultCropMarks?.ToList();

                if (firstPrintArea.Containers != null && firstPrintArea.Containers.Any())
                {
                    foreach (var container in firstPrintArea.Containers)
                    {
                        if (container != null)
                        {
                            template.Containers.Add(ContainerDefinitionToContainer(container));
                        }
                    }
                }

                // A template print area supplies a design file and a location, which falls back to
                // the product default location. A defined print area supplies bounds and no design
                // file.
                if (firstPrintArea is Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaTemplate)
                {
                    var printAreaTemplate = (Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaTemplate)firstPrintArea;
                    template.DesignFilename = printAreaTemplate.DesignFile;

                    template.PrintArea = new PrintAreaTemplate
                    {
                        Location = printAreaTemplate.DesignLocation ?? productDefinition.DefaultDesignLocation,
                        Bleed = printAreaTemplate.Bleed,
                        Slug = printAreaTemplate.Slug
                    };
                }
                else if (firstPrintArea is Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaDefinition)
                {
                    var printAreaDefinition = (Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaDefinition)firstPrintArea;

                    template.PrintArea = new PrintAreaTemplate
                    {
                        Area = printAreaDefinition.Bounds,
                        Bleed = printAreaDefinition.Bleed,
                        Slug = printAreaDefinition.Slug
                    };
                }
                else
                {
                    throw new NotImplementedException($"Unexpected {firstPrintArea.GetType()} type");
                }
            }

            // Null when the surface has at most one print area.
            var secondPrintArea = surface.PrintAreas?.ElementAtOrDefault(1);

            if (secondPrintArea != null)
            {
                // A second print area is rejected when background folding is enabled; a null
                // folding mode counts as disabled.
                if (template.BgFoldingMode?.Enabled ?? false)
                {
                    throw new NotSupportedException("Background folding mode is not supported for surface with two print areas");
                }

                // The second print area carries only its name plus either file and location or
                // bounds. It gets no default-location fallback, bleed, slug, safety lines or crop
                // marks.
                var printAreaTemplate = new DesignAtoms.Convert.PrintAreaTemplate
                {
                    Name = secondPrintArea.Name
                };

                if (secondPrintArea is Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaTemplate)
                {
                    var pat = (Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaTemplate)secondPrintArea;
                    printAreaTemplate.Filename = pat.DesignFile;
                    printAreaTemplate.Location = pat.DesignLocation;
                }
                else if (secondPrintArea is Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaDefinition)
                {
                    var pad = (Dalrivex.DesignEditor.Code.IframeApiModel.PrintAreaDefinition)secondPrintArea;
                    printAreaTemplate.Area = pad.Bounds;
                }
                else
                {
                    throw new NotImplementedException($"Unexpected {secondPrintArea.GetType()} type");
                }

                template.SecondPrintArea = printAreaTemplate;
            }

            return template;
        }

        /// <summary>
        /// Maps a container definition by its runtime type: spot color, then texture, otherwise a
        /// plain container with only a name. A null input gives null.
        /// </summary>
        private SurfaceContainer ContainerDefinitionToContainer(ContainerDefinition containerDefinition)
        {
            if (containerDefinition == null)
            {
                return null;
            }
            if (containerDefinition is SpotColorContainerDefinition spotColorContainerDefinition)
            {
                // The color's R, G, B and A values are copied into a new RgbColor; a null preview
                // color stays null.
                return new SpotColorContainer
                {
                    Name = spotColorContainerDefinition.Name,
                    PreviewColor = spotColorContainerDefinition.PreviewColor == null ? null : new DesignAtoms.Model.Color.RgbColor(spotColorContainerDefinition.PreviewColor.R, spotColorContainerDefinition.PreviewColor.G, spotColorContainerDefinition.PreviewColor.B, spotColorContainerDefinition.PreviewColor.A),
                    TranslationKey = spotColorContainerDefinition.TranslationKey
                };
            }

            if (containerDefinition is TextureContainerDefinition textureContainerDefinition)
            {
                // The texture string serves both as the preview name and as a FileInfo path;
                // FileInfo resolves a relative path against the process's current directory and
                // throws for a null or empty path.
                return new TextureContainer
                {
                    Name = textureContainerDefinition.Name,
                    PreviewTextureName = textureContainerDefinition.Texture,
                    PreviewTextureSource = new ImageSource(new FileInfo(textureContainerDefinition.Texture), 0),
                    TranslationKey = textureContainerDefinition.TranslationKey
                };
            }

            return new SurfaceContainer
            {
                Name = containerDefinition.Name
            };
        }

        /// <summary>
        /// Rewrites a built template's relative file names into the paths returned by the
        /// controller helpers, mutating the template and returning the same instance. For each
        /// non-null name, a name that fails ValidateDesignFileName gives HTTP 400 and an unresolved
        /// path gives 404. For a multipage template, only its Filename is resolved here.
        /// </summary>
        protected virtual BaseTemplate FullPathConvert(BaseTemplate template)
        {
            if (template is SurfaceTemplate designTemplate)
            {
                if (designTemplate.DesignFilename != null)
                {
                    string path = ProductTemplatesController.GetDesignFilePath(designTemplate.DesignFilename, _spConfiguration);
                    if (!ValidateDesignFileName(designTemplate.DesignFilename))
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to design file: {designTemplate.DesignFilename}", System.Net.HttpStatusCode.BadRequest);
                    }

                    if (path == null)
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Design {designTemplate.DesignFilename} not found", System.Net.HttpStatusCode.NotFound);
                    }

                    designTemplate.DesignFilename = path;
                }

                if (designTemplate.SecondPrintArea?.Filename != null)
                {
                    if (!ValidateDesignFileName(designTemplate.SecondPrintArea.Filename))
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to design file: {designTemplate.SecondPrintArea.Filename}", System.Net.HttpStatusCode.BadRequest);
                    }

                    string path = ProductTemplatesController.GetDesignFilePath(designTemplate.SecondPrintArea.Filename, _spConfiguration);
                    if (path == null)
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Design {designTemplate.SecondPrintArea.Filename} not found", System.Net.HttpStatusCode.NotFound);
                    }

                    designTemplate.SecondPrintArea.Filename = path;
                }

                if (designTemplate.MockupFileNameUp != null)
                {
                    if (!ValidateDesignFileName(designTemplate.MockupFileNameUp))
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to mockup file: {designTemplate.MockupFileNameUp}", System.Net.HttpStatusCode.BadRequest);
                    }

                    string mup = ProductTemplatesController.GetMockupFilePath(designTemplate.MockupFileNameUp, _spConfiguration);
                    if (mup == null)
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Mockup {designTemplate.MockupFileNameUp} not found", System.Net.HttpStatusCode.NotFound);
                    }

                    designTemplate.MockupFileNameUp = mup;

                }

                if (designTemplate.MockupFileNameDown != null)
                {
                    if (!ValidateDesignFileName(designTemplate.MockupFileNameDown))
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to mockup file: {designTemplate.MockupFileNameDown}", System.Net.HttpStatusCode.BadRequest);
                    }

                    string mdown = ProductTemplatesController.GetMockupFilePath(designTemplate.MockupFileNameDown, _spConfiguration);
                    if (mdown == null)
                    {
                        throw Controllers.ControllerHelper.CreateHttpResponseException($"Mockup {designTemplate.MockupFileNameDown} not found", System.Net.HttpStatusCode.NotFound);
                    }

                    designTemplate.MockupFileNameDown = mdown;
                }

                if (designTemplate.PreviewMockupsFileNamesUp != null)
                {
                    // Null entries stay null so the lists remain aligned by index with
                    // PreviewMockupsNames. ToList runs the lambda immediately, so any exception is
                    // raised during this call rather than on later enumeration.
                    designTemplate.PreviewMockupsFileNamesUp = designTemplate.PreviewMockupsFileNamesUp.Select(previewMockupFileName =>
                    {
                        if (previewMockupFileName == null)
                        {
                            return null;
                        }

                        if (!ValidateDesignFileName(previewMockupFileName))
                        {
                            throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to preview mockup file: {previewMockupFileName}", System.Net.HttpStatusCode.BadRequest);
                        }

                        string path = ProductTemplatesController.GetMockupFilePath(previewMockupFileName, _spConfiguration);
                        if (path == null)
                        {
                            throw Controllers.ControllerHelper.CreateHttpResponseException($"Preview mockup {previewMockupFileName} not found", System.Net.HttpStatusCode.NotFound);
                        }

                        return path;
                    }).ToList();
                }

                if (designTemplate.PreviewMockupsFileNamesDown != null)
                {
                    designTemplate.PreviewMockupsFileNamesDown = designTemplate.PreviewMockupsFileNamesDown.Select(previewMockupFileName =>
                    {
                        if (previewMockupFileName == null)
                        {
                            return null;
                        }

                        if (!ValidateDesignFileName(previewMockupFileName))
                        {
                            throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to preview mockup file: {previewMockupFileName}", System.Net.HttpStatusCode.BadRequest);
                        }

                        string path = ProductTemplatesController.GetMockupFilePath(previewMockupFileName, _spConfiguration);
                        if (path == null)
                        {
                            throw Controllers.ControllerHelper.CreateHttpResponseException($"Preview mockup {previewMockupFileName} not found", System.Net.HttpStatusCode.NotFound);
                        }

                        return path;
                    }).ToList();
                }
            }

            if (template is MultipageTemplate multipageTemplate && multipageTemplate.Filename != null)
            {
                if (!ValidateDesignFileName(multipageTemplate.Filename))
                {
                    throw Controllers.ControllerHelper.CreateHttpResponseException($"Invalid path to design file: {multipageTemplate.Filename}", System.Net.HttpStatusCode.BadRequest);
                }

                string path = ProductTemplatesController.GetDesignFilePath(multipageTemplate.Filename, _spConfiguration);
                if (path == null)
                {
                    throw Controllers.ControllerHelper.CreateHttpResponseException($"Multipage design {multipageTemplate.Filename} not found", System.Net.HttpStatusCode.NotFound);
                }

                multipageTemplate.Filename = path;
            }

            return template;
        }

        /// <summary>
        /// Rejects null or empty names and names with a leading or embedded parent-directory
        /// segment, after turning backslashes into slashes. "a\..\b" becomes "a/../b" and is
        /// rejected, while "designs/card" passes.
        /// </summary>
        public bool ValidateDesignFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            var unixFileName = fileName.Replace('\\', '/');
            return !(unixFileName.StartsWith("../") || unixFileName.Contains("/../"));
        }

        /// <summary>
        /// True only for a non-blank name containing the literal "{0}": "Page {0}" matches, while
        /// "Page {1}" does not.
        /// </summary>
        private static bool ContainsIndexPlaceholder(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.Contains("{0}");
        }
    }
}
