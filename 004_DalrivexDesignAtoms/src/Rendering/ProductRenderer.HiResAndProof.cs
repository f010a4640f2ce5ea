namespace Dalrivex.DesignAtoms.Rendering
{
    using ResizeInterpolationMode = Dalrivex.DesignAtoms.Configuration.RenderingConfig.ResizeInterpolationMode;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Canvas;
    using Dalrivex.DesignAtoms.Common;
    using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
    using Dalrivex.DesignAtoms.ColorManagement;
    using Dalrivex.DesignAtoms.ExtensionMethods;
    using Dalrivex.DesignAtoms.GmConverters;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Configuration;
    using Dalrivex.DesignAtoms.Services;
    using Dalrivex.DesignAtoms.Validators;
    using Dalrivex.DesignAtoms.Configuration;
    using Dalrivex.GraphicsMill;
    using Dalrivex.GraphicsMill.Codecs;
    using Dalrivex.GraphicsMill.Transforms;
    using NLog;
    using FileFormat = Dalrivex.GraphicsMill.Codecs.FileFormat;
    using PdfTextOutputMode = Dalrivex.DesignAtoms.Model.Configuration.PdfTextOutputMode;

    /// <summary>
    /// Renders images and prints at high resolutions for later printing of the final design on a material.
    /// </summary>
    public partial class ProductRenderer : IProductRenderer
    {
        /// <summary>
        /// Generates high resolution output image with <see cref="RenderingConfig"/> instance settings. 
        /// </summary>
        /// <param name="product">The product to render.</param>
        /// <param name="renderingConfig">The rendering variables.</param>
        /// <param name="surfaceIndex">The surface index, which needs to be rendered. If value is -1, than all surfaces will be rendered (in this instance printAreaIndex parameter should equal -1, because if surfaceIndex is -1 them printAreaIndex should be -1.</param>
        /// <param name="printAreaIndex">The print area index.</param>
        /// <param name="containerIndex">The container index if equals -1 then will be rendered all containers.</param>
        /// <param name="notificationState">The notification state.</param>
        /// <returns>The path to rendered file.</returns>
        public async Task<string> RenderHiResOutput(
            Product product,
            RenderingConfig renderingConfig,
            int surfaceIndex = -1,
            int printAreaIndex = -1,
            int? containerIndex = null,
            object notificationState = null)
        {
            #region Validation

            if (product == null)
            {
                throw new ArgumentNullException("product");
            }

            if (surfaceIndex < -1 || surfaceIndex > product.Surfaces.Count - 1)
            {
                throw new ArgumentOutOfRangeException("surfaceIndex");
            }

            if (surfaceIndex == -1 && printAreaIndex > -1)
            {
                throw new ArgumentException(
                    $"{nameof(printAreaIndex)} cannot be greater than -1 if {nameof(surfaceIndex)} is -1.",
                    nameof(printAreaIndex));
            }

            if (surfaceIndex > -1)
            {
                if (printAreaIndex < -1 || printAreaIndex > product.Surfaces[surfaceIndex].PrintAreas.Count - 1)
                {
                    throw new ArgumentOutOfRangeException("printAreaIndex");
                }
            }

            if (containerIndex < -1)
            {
                throw new ArgumentOutOfRangeException("containerIndex");
            }

            // A specific surfaceIndex yields a one-element array; -1 takes every surface. An empty
            // product therefore returns null before any rendering begins.
            var surfaces = surfaceIndex > -1 ? new[] { product.Surfaces[surfaceIndex] } : product.Surfaces.ToArray();

            // Only the first surface is checked for null; a null surface later in the array would
            // fail inside the loop instead.
            if (!surfaces.Any() || surfaces[0] == null)
            {
                return null;
            }

            #endregion

            OnRenderingBegin(ref notificationState);

            _logger.InfoExt("Start generating hires output");

            // The hi-res settings are resolved from the first surface and its first print area and
            // then applied to every surface and print area rendered below, so per-surface
            // differences in format or DPI are not honoured here.
            var hiResRendering = renderingConfig
                .GetHiResOutputRendering(_mergeUtil, surfaces[0], surfaces[0].PrintAreas.First());

            var colorSettings =
                await
                    _colorSettingsFactory.CreateHiResRenderingColorSettingsAsync(hiResRendering).ConfigureAwait(false);

            var profilesProvider = await this.CreateColorProfilesProvider(product).ConfigureAwait(false);
            // Only PDF can hold several pages, which drives both the single-page fallback below
            // and whether PDF boxes are computed per print area.
            var isPdf = hiResRendering.FileFormat == FileFormat.Pdf;
            // Counted before the non-PDF fallback trims the surfaces, so this value is the full
            // count used later for the trace-level page check.
            var printAreasCount = surfaces.SelectMany(s => s.PrintAreas).Count();

            _logger.InfoExt($"PrintAreas count = {printAreasCount}");

            // With a single-frame format, several print areas cannot be written to one file. The
            // list is cut to the first surface, but every print area of that surface is still
            // rendered into the writer.
            if (printAreasCount > 1 && !isPdf)
            {
                _logger.WarnExt("HiResOutputRendering.FileFormat does not support multipage rendering. The first PrintArea will be actually rendered.");
                surfaces = new[] { surfaces.First() }; //rendering only first PrintArea in case of jpeg etc. (formats without multipage)
            }

            // The final file path is taken before rendering so that the catch block can delete it
            // on failure; the buffered stream below uses a separate temp path.
            var resultPath = FsUtils.GetTempFilePath(_configuration.TempDirectory, hiResRendering.FileFormat.Value);
            var resultFileName = Path.GetFileName(resultPath);

            _logger.DebugExt("FilePath: " + resultPath);

            var renderingConfigValidator = new RenderingConfigValidator(_logger, _mergeUtil);
            renderingConfigValidator.ValidateConfig(renderingConfig, product);

            // Mutates the product in place for hi-res output; callers reusing the same product
            // afterwards see these changes.
            this.PrepareProductForHires(product, hiResRendering);

            using (var renderingContext = this.CreateRenderingContext())
            {
                try
                {
                    _logger.InfoExt($"[{resultFileName}] Start hires rendering");

                    var canvasBuilderSettings = new CanvasBuilderSettings
                    {
                        Dpi = hiResRendering.Dpi.Value,
                        IncludeCropMarks = true,
                        ForceLegacyTextRendering = this.IsForceLegacyTextRenderingRequired(
                                                                                    renderingContext,
                                                                                    hiResRendering),
                    };

                    // Counts every page written, for both regular and channel containers. Zero at
                    // the end means the index combination selected nothing, which is reported as
                    // an error.
                    var renderedPagesCounter = 0;

                    // Output is buffered in a size-limited stream and only copied to the result
                    // file after every page succeeded, so a failed render never leaves a partial
                    // file at resultPath.
                    using (var resultImage = new LimitedMemoryStream(FsUtils.GetTempFilePath(_configuration.TempDirectory, hiResRendering.FileFormat.Value), _configuration.RenderingMemoryStreamMaxSize))
                    {
                        var imageColorProfile = GetHiResOutputImageColorProfile(hiResRendering, colorSettings);

                        using (var resultWriter = CreateImageWriter(hiResRendering.FileFormat.Value, resultImage, hiResRendering, imageColorProfile, false))
                        {
                            foreach (var surface in surfaces)
                            {
                                // Channel (non-regular) containers are taken out of the surface so
                                // the regular pass below renders without them. They are not added
                                // back, so the product is left without them after this call.
                                var channelContainers = surface.Containers.Where(c => c.RenderingType != RenderingType.Normal).ToArray();
                                foreach (var container in channelContainers)
                                {
                                    surface.Containers.Remove(container);
                                }

                                // Checked after removal: true only if at least one regular
                                // container remains.
                                var hasRegularContainers = surface.Containers.Any();

                                var workspaceTransformParams = new WorkspaceTransformParams(DesignAtoms.Configuration.RenderingConfig.FlipType.None, DesignAtoms.Configuration.RenderingConfig.RotationType.None)
                                {
                                    FlipMode = hiResRendering.FlipMode ?? DesignAtoms.Configuration.RenderingConfig.FlipType.None,
                                    RotateMode = NormalizeRotateMode(hiResRendering.RotateMode, surface.RotateAngle)
                                };

                                // The regular pass runs only when no specific container is
                                // requested. A containerIndex of 0 or more renders channel
                                // containers alone.
                                if (hasRegularContainers && (!containerIndex.HasValue || containerIndex == -1))
                                {
                                    // printAreaIndex of -1 means every print area of the surface.
                                    // It is only meaningful when a single surface was selected,
                                    // which the validation enforces.
                                    var printAreas = printAreaIndex <= -1 ? surface.PrintAreas.ToList() : new List<PrintArea> { surface.PrintAreas[printAreaIndex] };
                                    var offset = _surfaceHandler.GetOffset(surface, null);

                                    foreach (var printArea in printAreas)
                                    {
                                        var currentPrintAreaIndex = surface.PrintAreas.IndexOf(printArea);
                                        // Used only for logging; for all-surfaces rendering this
                                        // is the position in the selected array, not in
                                        // product.Surfaces.
                                        var currentSurfaceIndex = Array.IndexOf(surfaces, surface);

                                        _logger.DebugExt($"[{resultFileName}] Start rendering surface index {currentSurfaceIndex} printarea index: {currentPrintAreaIndex}");

                                        await
                                            this.RenderPrintArea(
                                                renderingContext,
                                                printArea,
                                                hiResRendering,
                                                colorSettings,
                                                profilesProvider,
                                                offset,
                                                isPdf,
                                                canvasBuilderSettings,
                                                resultWriter,
                                                workspaceTransformParams,
                                                notificationState).ConfigureAwait(false);

                                        renderedPagesCounter++;

                                        _logger.DebugExt($"[{resultFileName}] Finish rendering surface index {currentSurfaceIndex} printarea index: {currentPrintAreaIndex}");
                                    }
                                }

                                // Separate-files mode applies only when every container is wanted
                                // (null or -1); it suppresses the in-file channel pass below.
                                var renderChannelContainersToDifferentFiles =
                                    renderingConfig.HiResOutputChannelContainersToSeparateFiles.HasValue
                                        && renderingConfig.HiResOutputChannelContainersToSeparateFiles.Value
                                        && (containerIndex == -1 || !containerIndex.HasValue);

                                // An unset option means empty channel pages are rendered.
                                var renderEmptyContainers = renderingConfig.HiResOutputChannelContainersRenderEmptyPage ?? true;

                                // The channel pass is skipped when all containers are requested
                                // for a non-PDF file, when there are no channel containers and
                                // empty pages are off, or when channels go to separate files. A
                                // null containerIndex does not match the first condition, so null
                                // with PDF or non-PDF still renders channels here.
                                if (!((containerIndex == -1 && !isPdf) ||
                                    (!channelContainers.Any()
                                     && !renderEmptyContainers) ||
                                    renderChannelContainersToDifferentFiles))
                                {
                                    // A requested index past the available channel containers is
                                    // served by one empty spot-colour page, unless empty pages are
                                    // disabled, in which case this surface is skipped entirely.
                                    // For example, index 2 with two channel containers yields one
                                    // blank page.
                                    if (containerIndex >= channelContainers.Length)
                                    {
                                        if (!renderEmptyContainers)
                                        {
                                            continue;
                                        }

                                        channelContainers = new SurfaceContainer[] { new SpotColorContainer { ParentComponent = surface } };
                                    }
                                    else if (containerIndex.HasValue && containerIndex != -1 && channelContainers.ElementAtOrDefault(containerIndex.Value) != null)
                                    {
                                        // A valid index narrows rendering to that single channel
                                        // container; otherwise every channel container found on
                                        // the surface is rendered.
                                        channelContainers = new[] { channelContainers[containerIndex.Value] };
                                    }

                                    foreach (var container in channelContainers)
                                    {
                                        var printAreas = printAreaIndex <= -1 ? surface.PrintAreas.ToList() : new List<PrintArea> { surface.PrintAreas[printAreaIndex] };
                                        var offset = _surfaceHandler.GetOffset(surface, null);

                                        foreach (var printArea in printAreas)
                                        {
                                            // The parent is set before every render because a
                                            // synthesized empty container has no other link to the
                                            // surface, and removed containers no longer belong to
                                            // its collection.
                                            container.ParentComponent = surface;
                                            await
                                                this.RenderPrintArea(
                                                    renderingContext,
                                                    printArea,
                                                    container,
                                                    hiResRendering,
                                                    colorSettings,
                                                    profilesProvider,
                                                    offset,
                                                    isPdf,
                                                    resultWriter,
                                                    workspaceTransformParams,
                                                    notificationState).ConfigureAwait(false);

                                            renderedPagesCounter++;
                                        }
                                    }
                                }
                            }
                        }

                        if (renderedPagesCounter == 0)
                        {
                            throw new InvalidOperationException(
                                $"No pages was rendered, check parameters: {nameof(surfaceIndex)} {surfaceIndex} {nameof(printAreaIndex)} {printAreaIndex} {nameof(containerIndex)} {containerIndex}");
                        }

                        // Rewind so the copy starts at the first byte the writer produced.
                        resultImage.Seek(0, SeekOrigin.Begin);
                        using (var outputFile = File.OpenWrite(resultPath))
                        {
                            resultImage.CopyTo(outputFile);
                        }
                        // Reports the size of the buffered output, which equals the bytes copied
                        // to the result file.
                        OnRenderedFile(notificationState, resultImage.Length);
                    }

                    _logger.InfoExt($"[{resultFileName}] Finish hires rendering");

                    // A page-count consistency check that costs a re-read of the PDF, so it runs
                    // only when trace logging is on. Counts can legitimately differ when channel
                    // pages or index filtering are involved, so it only warns.
                    if (isPdf && _logger.IsTraceEnabled)
                    {
                        using (var pdf = new PdfReader(resultPath))
                        {
                            if (pdf.Frames?.Count != printAreasCount)
                            {
                                _logger.WarnExt($"[{resultFileName}] Pdf pages count {pdf.Frames?.Count} != printareas count {printAreasCount}");
                            }
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    // Deletion is attempted even if the file was never created; the original
                    // exception is then rethrown unchanged.
                    FsUtils.TryDeleteFile(resultPath);
                    _logger.Error(ex, "Unable render hi-res");
                    throw;
                }
            }

            // Not reached when rendering throws, so begin/end notifications are unpaired on
            // failure.
            OnRenderingEnd(notificationState);

            return resultPath;
        }

        /// <summary>
        /// Renders <paramref name="surface"/> at the specified <paramref name="stream"/>. If rendering configuration <see cref="RenderingConfig" /> instance 
        /// is missing then default 'static' instance of the <see cref="RenderingConfig" /> is used. If <paramref name="maxSize"/> is specified than output 
        /// image size won't be greater then its width and height.
        /// </summary>
        /// <param name="stream">Output stream.</param>
        /// <param name="surface">The surface to render.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task RenderProof(Stream stream, Surface surface, RenderingConfig renderingConfig, System.Drawing.Size? maxSize, ResizeMode? resizeMode)
        {
            // The task is awaited, so the context is disposed only after rendering has finished.
            using (var renderingContext = this.CreateRenderingContext())
            {
                await this.RenderProof(renderingContext, stream, surface, renderingConfig, maxSize, resizeMode).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Renders <paramref name="surface"/> image. If rendering configuration 
        /// <see cref="RenderingConfig" /> instance  is missing than default 'static' instance of the <see cref="RenderingConfig" />  is used. 
        /// If <paramref name="maxSize"/> is specified then output image size won't be greater then its width and height.
        /// </summary>
        /// <param name="surface">The surface to rendering.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <returns>The value of task that represents name of the image file that was rendered.</returns>
        public async Task<string> RenderProof(Surface surface, RenderingConfig renderingConfig, System.Drawing.Size? maxSize, ResizeMode? resizeMode)
        {
            // The task is awaited, so the context is disposed only after the rendering task
            // completes.
            using (var renderingContext = this.CreateRenderingContext())
            {
                return await this.RenderProof(renderingContext, surface, renderingConfig, maxSize, resizeMode).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Renders <paramref name="product"/> at the specified <paramref name="stream"/>. If rendering configuration <see cref="RenderingConfig" /> instance 
        /// is missing then default 'static' instance of the <see cref="RenderingConfig" /> is used. If <paramref name="maxSize"/> is specified than output 
        /// image size won't be greater then its width and height.
        /// </summary>
        /// <param name="stream">Output stream.</param>
        /// <param name="product">The product to render.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <param name="interpolationMode">The way the image will be resized.</param>
        /// <param name="surfaceIndexes">The indexes of the surfaces to render.</param>
        /// <returns>The <see cref="Task"/> that represents this operation.</returns>
        public async Task RenderProof(Stream stream, Product product, RenderingConfig renderingConfig, System.Drawing.Size? maxSize = null, ResizeMode? resizeMode = null, ResizeInterpolationMode? interpolationMode = null, IEnumerable<int> surfaceIndexes = null)
        {
            if (stream == null)
            {
                throw new ArgumentException("stream");
            }

            if (product == null)
            {
                throw new ArgumentException("product");
            }

            // A null configuration falls back to the defaults; unlike the internal overloads, a
            // given configuration is not merged with them.
            renderingConfig = renderingConfig ?? RenderingConfig.GetDefault();
            var watermarkConfig = product.WatermarkConfig;
            using (var renderingContext = this.CreateRenderingContext())
            {
                await CreateImageWriterAndRender(FileFormat.Pdf, stream, null, null, true, null,
                async imageWriter =>
                {
                    // Surfaces keep their position in product.Surfaces, so surfaceIndexes refer to
                    // the original indexes; unknown indexes are silently ignored.
                    for (int i = 0; i < product.Surfaces.Count; i++)
                    {
                        // Skip surface if it does not belongs to specified surface indexes
                        if (surfaceIndexes != null && !surfaceIndexes.Contains(i))
                            continue;

                        // Each surface is written to the document as a page of its own.
                        var surface = product.Surfaces[i];
                        await this.RenderSurface(renderingContext, surface, renderingConfig, watermarkConfig, imageWriter, maxSize, resizeMode).ConfigureAwait(false);
                    }
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Renders <paramref name="state"/> product and saves the image at filePath. If rendering configuration <see cref="RenderingConfig" /> instance 
        /// is missing then default 'static' instance of the <see cref="RenderingConfig" /> is used. If <paramref name="maxSize"/> is specified than output 
        /// image size won't be greater then its width and height.
        /// </summary>
        /// <param name="state">The state, which contains product and rendering config to render.</param>
        /// <param name="surfaceIndex">The index of surface to render.</param>
        /// <param name="previewIndex">The index of the preview that need to be rendered.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public Task<string> RenderProofImage(State state, int surfaceIndex = 0, int previewIndex = 0, System.Drawing.Size? maxSize = null)
        {
            return this.RenderProofImage(state.Product, state.RenderingConfig, surfaceIndex, previewIndex, maxSize);
        }

        /// <summary>
        /// Renders <paramref name="product"/> and saves the image at filePath. If rendering configuration <see cref="RenderingConfig" /> instance 
        /// is missing then default 'static' instance of the <see cref="RenderingConfig" /> is used. If <paramref name="maxSize"/> is specified than output 
        /// image size won't be greater then its width and height.
        /// </summary>
        /// <param name="product">The product to render.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="surfaceIndex">The index of surface to render.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<string> RenderProofImage(Product product, RenderingConfig renderingConfig, int surfaceIndex = 0, int mockupIndex = 0, System.Drawing.Size? maxSize = null, ResizeMode? resizeMode = null, bool isThumbnail = false, ResizeInterpolationMode? interpolationMode = null)
        {
            // Stays empty when the product has no surfaces, so callers receive an empty path
            // rather than an exception.
            var imagePath = string.Empty;

            if (product == null)
            {
                throw new ArgumentException("product");
            }

            if (product.Surfaces.Count > 0)
            {
                // surfaceIndex is not range-checked here; an out-of-range value throws from the
                // list indexer.
                var surface = product.Surfaces[surfaceIndex];
                // Defaults are merged under the given configuration, as the other proof paths do,
                // so a partial configuration still has hi-res and proof settings.
                renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);
                // The surface's proof config gives the output format; a thumbnail passes its own
                // proof config in the rendering config.
                var thumbnailConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage;

                imagePath = FsUtils.GetTempFilePath(_configuration.TempDirectory, thumbnailConfig.FileFormat.Value);
                using (var renderingContext = this.CreateRenderingContext())
                using (var imageWriter = this.CreateImageWriter(imagePath))
                    await this.RenderSurface(renderingContext, surface, renderingConfig, product.WatermarkConfig, imageWriter, maxSize, resizeMode).ConfigureAwait(false);
            }

            return imagePath;
        }

        /// <summary>
        /// Renders <paramref name="surface"/> at the specified <paramref name="stream"/>. If rendering configuration <see cref="RenderingConfig" /> instance 
        /// is missing then default 'static' instance of the <see cref="RenderingConfig" /> is used. If <paramref name="maxSize"/> is specified than output 
        /// image size won't be greater then its width and height.
        /// </summary>
        /// <param name="renderingContext">The rendering context.</param>
        /// <param name="stream">Output stream.</param>
        /// <param name="surface">The surface to render.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        internal Task RenderProof(RenderingContext renderingContext, Stream stream, Surface surface, RenderingConfig renderingConfig, System.Drawing.Size? maxSize, ResizeMode? resizeMode)
        {
            // Defaults are merged under the given configuration, so missing values in a partial or
            // null configuration come from the default instance.
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);

            var surfaceConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage;
            // A null surface produces no watermark here; the surface config lookup above still
            // receives the null surface.
            var watermarkConfig = surface == null ? null : surface.ParentProduct.WatermarkConfig;
            var fileFormat = surfaceConfig.FileFormat.Value;

            return this.CreateImageWriterAndRender(fileFormat, stream, null, null, true, null, async imageWriter =>
            {
                await this.RenderSurface(renderingContext, surface, renderingConfig, watermarkConfig, imageWriter, maxSize, resizeMode).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Renders <paramref name="surface"/> image. If rendering configuration 
        /// <see cref="RenderingConfig" /> instance  is missing than default 'static' instance of the <see cref="RenderingConfig" />  is used. 
        /// If <paramref name="maxSize"/> is specified then output image size won't be greater then its width and height.
        /// </summary>
        /// <param name="renderingContext">The rendering context.</param>
        /// <param name="surface">The surface to rendering.</param>
        /// <param name="renderingConfig">The rendering configuration.</param>
        /// <param name="maxSize">Maximum allowed size of the output image.</param>
        /// <param name="resizeMode">The way the image will be resized.</param>
        /// <returns>The value of task that represents name of the image file that was rendered.</returns>
        internal Task<string> RenderProof(RenderingContext renderingContext, Surface surface, RenderingConfig renderingConfig, System.Drawing.Size? maxSize, ResizeMode? resizeMode)
        {
            renderingConfig = _mergeUtil.Merge(RenderingConfig.GetDefault(), renderingConfig);

            var watermarkConfig = surface == null ? null : surface.ParentProduct.WatermarkConfig;
            var surfaceConfig = renderingConfig.GetSurfaceConfig(_mergeUtil, surface).ProofImage;
            var fileFormat = surfaceConfig.FileFormat.Value;

            return this.CreateImageWriterAndRender(fileFormat, null, null, true, null, imageWriter => this.RenderSurface(renderingContext, surface, renderingConfig, watermarkConfig, imageWriter, maxSize, resizeMode));
        }

        /// <summary>
        /// Fills in a missing dimension from the template's aspect ratio. Example: maxSize 0×300
        /// with a template of 200×100 gives ratio 2 and a result of 600×300. A null or 0×0 maxSize
        /// falls back to defaultSize, or null when that is absent as well.
        /// </summary>
        internal System.Drawing.Size? GetMaxSize(System.Drawing.Size? maxSize, System.Drawing.SizeF templateSize, System.Drawing.Size? defaultSize)
        {
            if (!maxSize.HasValue || (maxSize.Value.Width == 0 && maxSize.Value.Height == 0))
            {
                if (!defaultSize.HasValue)
                {
                    return null;
                }

                return new System.Drawing.Size(defaultSize.Value.Width, defaultSize.Value.Height);
            }

            var width = maxSize.Value.Width;
            var height = maxSize.Value.Height;
            // When both dimensions are positive they are used as given, with no aspect correction.
            if (width > 0 && height > 0)
            {
                return new System.Drawing.Size(width, height);
            }

            // A zero template height makes the ratio infinite or NaN; a negative dimension reaches
            // here and is returned unchanged.
            var aspectRatio = templateSize.Width / templateSize.Height;

            if (width == 0 && height > 0)
            {
                // The cast truncates, so 333×0.5 gives 166, not 167.
                width = (int)(height * aspectRatio);
            }

            if (height == 0 && width > 0)
            {
                height = (int)(width / aspectRatio);
            }

            return new System.Drawing.Size(width, height);
        }

        internal RenderingContext CreateRenderingContext()
        {
            return new RenderingContext
            {
                ForceLegacyTextRendering = _configuration.ForceLegacyTextRendering,
            };
        }

        /// <summary>
        /// Legacy text rendering is forced when the context requests it, or when PDF text is to be
        /// output as paths, either in this config or globally.
        /// </summary>
        private bool IsForceLegacyTextRenderingRequired(
            RenderingContext renderingContext,
            RenderingConfig.HiResOutputRendering hiResRendering)
        {
            if (renderingContext.ForceLegacyTextRendering
                || hiResRendering.PdfTextOutputMode == PdfTextOutputMode.VectorPath)
            {
                return true;
            }

            return _configuration.PdfTextOutputMode == PdfTextOutputMode.VectorPath;
        }

        private bool IsPdfRenderDeviceProfileEnabled(
            RenderingConfig.HiResOutputRendering renderingConfig)
        {
            // PDF/X-4 output always uses the device profile; otherwise it depends on the global
            // setting.
            return ((renderingConfig?.PdfFormat == PdfFormat.PDFx4))
                || _configuration.PdfRenderDeviceProfileEnabled;
        }

        private async Task RenderPrintArea(
            RenderingContext renderingContext,
            PrintArea printArea,
            SurfaceContainer container,
            RenderingConfig.HiResOutputRendering hiResRendering,
            IRenderingColorSettings colorSettings,
            IColorProfilesProvider profilesProvider,
            System.Drawing.PointF? offset,
            bool isPdf,
            ImageWriter writer,
            WorkspaceTransformParams workspaceTransformParams,
            object state)
        {
            // An empty list stays when the output is not PDF, and null is passed to the workspace
            // in that case anyway.
            List<Tuple<string, System.Drawing.RectangleF>> pdfBoxes = new List<Tuple<string, System.Drawing.RectangleF>>();
            if (isPdf)
            {
                pdfBoxes = GetPdfBoxes(printArea, offset);
            }

            var isPdfRenderDeviceProfileEnabled =
                IsPdfRenderDeviceProfileEnabled(hiResRendering);
            var containerCanvas = await this.CreateCanvas(renderingContext, container, hiResRendering.Dpi.Value, hiResRendering.ColorSpace.Value).ConfigureAwait(false);
            // Rendering uses the bleed bounds so that content extends past the trim edge.
            var bounds = printArea.GetBounds(PrintAreaBoundsType.Bleed);
            containerCanvas.RenderWorkspace(renderingContext, writer, hiResRendering.Dpi.Value, hiResRendering.ColorSpace.Value.ToModel(), colorSettings, profilesProvider, bounds, hiResRendering.BackgroundColor, false, workspaceTransformParams, isPdf ? pdfBoxes.ToArray() : null, isPdfRenderDeviceProfileEnabled);
            // Progress is reported from the print area's own bounds, not the bleed bounds that
            // were rendered.
            OnRenderedPrintArea(state, printArea.Bounds.Width, printArea.Bounds.Height, hiResRendering.Dpi.Value);
        }
    }
}
