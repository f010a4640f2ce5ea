/*
 * Renders a resized thumbnail of a source image and returns it either as a cached file id or as
 * bytes written to a caller's stream. GetThumbnail checks the file cache first and otherwise
 * renders into memory through WriteThumbnail, then stores the result. WriteThumbnail builds a
 * single Graphics Mill pipeline: a reader chosen by format (IDML, PDF or SVG rendered from
 * graphics containers, otherwise a raster reader), an optional high-resolution upscale, effect
 * elements, the final resize, overlay and colour conversion, and finally a writer. Alpha-mask
 * requests branch off and write a cached one-bit mask instead. Every reader, stream and temporary
 * object is collected along the way and disposed in one finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Services.Statistics;
using NLog;
using Dalrivex.DesignAtoms.Canvas.Effects;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.ImageProcessing.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Idml;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.Transforms;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using ColorConverter = Dalrivex.GraphicsMill.Transforms.ColorConverter;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;

namespace Dalrivex.DesignAtoms.Canvas
{
	public class ImageResizer
	{
		/// <summary>
		/// Target resolution used when upscaling before effects, as the cap for PDF rasterising
		/// DPI, and for the rectangle conversion in GetDestinationSize.
		/// </summary>
		private const float HiresDpi = 300f;

		private readonly IConfiguration _configuration;
		private readonly IFileCache _fileCache;
		private readonly IExternalConverter _externalConverter;
		private readonly IFontService _fontService;
		private readonly ISvgReaderFactory _svgReaderFactory;
		private readonly IGmColorConverter _gmColorConverter;
		private readonly IColorManagement _colorManagement;
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		public ImageResizer(IConfiguration configuration, IFileCache fileCache, IFontService fontService,
			IExternalConverter externalConverter, ISvgReaderFactory svgReaderFactory, IGmColorConverter gmColorConverter,
			IColorManagement colorManagement)
		{
			_configuration = configuration;
			_fileCache = fileCache;
			_externalConverter = externalConverter;
			_fontService = fontService;
			_svgReaderFactory = svgReaderFactory;
			_gmColorConverter = gmColorConverter;
			_colorManagement = colorManagement;
		}

		/// <summary>
		/// Flattens a PSD to its merged composite frame and encodes it as LZW-compressed TIFF in
		/// memory. It throws MediaUnsupportedException when there is no merged frame. The caller
		/// owns the returned stream.
		/// </summary>
		public static Stream ConvertPsdToTiff(Stream sourceReadStream)
		{
			using (var reader = (PsdReader)ImageReader.Create(sourceReadStream))
			{
				if (reader.MergedImageFrame == null)
				{
					throw new MediaUnsupportedException("Cannot read merged image frame from PSD.");
				}

				var memoryStream = new MemoryStream();
				using (var bitmap = new Bitmap())
				{
					Pipeline.Run(reader.MergedImageFrame + bitmap);
					bitmap.Save(memoryStream, new TiffSettings(CompressionType.Lzw));
				}

				// Saving leaves the position at the end of the data, so the stream is rewound for
				// the caller to read from the start.
				memoryStream.Position = 0;
				return memoryStream;
			}
		}

		/// <summary>
		/// Turns vector content into a pipeline source (an ImageGenerator). It throws before any
		/// work if cancellation was already requested.
		/// </summary>
		public static PipelineElement GraphicsContainerToPipelineElement(
			IColorManagement colorManagement,
			GraphicsContainer container,
			Size destinationSize,
			ResizeMode resizeMode,
			CancellationToken cancellationToken = default(CancellationToken),
			bool skipScale = false,
			IRenderingColorSettings colorSettings = null,
			PixelFormat? destinationPixelFormat = null)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var gcProcessor = new GraphicsContainerProcessor(colorManagement, colorSettings, destinationPixelFormat);
			return gcProcessor.Process(container, cancellationToken, destinationSize, resizeMode, skipScale);
		}

		/// <summary>
		/// Returns the uniform fit scale, which is the smaller of the two axis ratios. Example:
		/// source 1000x500 into 200x200 gives w=0.2 and h=0.4, so the result is 0.2. A zero source
		/// dimension produces a float infinity or NaN rather than an exception.
		/// </summary>
		public static float CalculateScale(Size source, Size destination)
		{
			var w = (float)destination.Width / source.Width;
			var h = (float)destination.Height / source.Height;
			return Math.Min(w, h);
		}

		public Task<string> GetThumbnail(IResizeOptions options, CancellationToken cancellationToken = default(CancellationToken))
		{
			return GetThumbnail(options, null, cancellationToken);
		}

		/// <summary>
		/// Uses options.ThumbnailId as the cache key, and a hit returns immediately without
		/// rendering. Otherwise the whole thumbnail is rendered into a MemoryStream before anything
		/// is written to the cache.
		/// </summary>
		internal async Task<string> GetThumbnail(IResizeOptions options, IMethodMeasurer methodMeasurer, CancellationToken cancellationToken)
		{
			using (var stats = methodMeasurer?.MeasureMethodPart("ImageResizer_GetThumbnail"))
			{
				var fileId = options.ThumbnailId;
				if (_fileCache.FileExists(fileId))
				{
					using (stats?.MeasureMethodPart("ImageResizer_CacheHit"))
					{
						return fileId;
					}
				}
				try
				{
					using (stats?.MeasureMethodPart("WriteToStream"))
					using (var innerStats = stats?.MeasureMethodPart("WriteThumbnail"))
					using (var thumbnailStream = new MemoryStream())
					{
						await WriteThumbnail(thumbnailStream, options, innerStats, cancellationToken, fileId).ConfigureAwait(false);
						_fileCache.WriteToStream(
							fileId,
							stream =>
							{
								// Writing advanced the memory stream to its end, so it is rewound
								// before being copied into the cache entry.
								thumbnailStream.Position = 0;
								thumbnailStream.CopyTo(stream);
							},
							false);
					}

				}
				catch (global::System.Exception)
				{
					// Any failure, whether in rendering or in writing to the cache, removes the
					// entry so that a later FileExists check does not return a broken thumbnail.
					_fileCache.RemoveFile(fileId);
					throw;
				}

				return fileId;
			}

		}

		internal Task WriteThumbnail(Stream stream, IResizeOptions options, CancellationToken cancellationToken = default(CancellationToken), string srcId = null)
		{
			return WriteThumbnail(stream, options, null, cancellationToken, srcId);
		}

		/// <summary>
		/// Throws ArgumentNullException for a null stream or null options. The pipeline is
		/// assembled step by step and run once at the end. Its first element decides whether a
		/// final resize is needed. Everything created is released in the finally block whether or
		/// not rendering succeeds.
		/// </summary>
		internal async Task WriteThumbnail(Stream stream, IResizeOptions options, IMethodMeasurer methodMeasurer, CancellationToken cancellationToken, string srcId = null)
		{
			if (stream == null)
			{
				throw new ArgumentNullException(nameof(stream));
			}

			if (options == null)
			{
				throw new ArgumentNullException(nameof(options));
			}

			Pipeline pipeline = null;
			IImageParams source = null;
			Stream sourceStream = null;
			Pipeline pipelineBeforeResize = null;
			var tempDispoables = new List<IDisposable>();
			Size? upscaleSize = null;

			var progressReporter = new ProgressReporter();
			// The handler runs whenever the pipeline reports progress, so a cancelled token aborts
			// a long render mid-run with OperationCanceledException.
			progressReporter.Progress += (s, e) => { cancellationToken.ThrowIfCancellationRequested(); };

			try
			{
				// Set once the image has been resized to an intermediate (upscaled) size or its
				// resize was deferred. It forces the final resize to options.Size even when the
				// first element's dimensions already match.
				bool resizeBeforeApplyEffect = false;

				if (options.GetSourceImageFileFormat() == FileFormat.Idml)
				{
					var fontRegistry = _fontService.GetFontRegistry();

					//We don't know what resolution should we use, so we load idml document twice. The first time using the 
					//resolution of 72 and the second time using a new resolution calculated from the scale. The scale is calculated
					//from the original resolution.
					float resolutionAdjustment;
					using (var idmlReader = CcImageReader.CreateIdmlReader(
						options.GetSourceImageFilePath(),
						fontRegistry,
						72,
						72,
						_externalConverter))
					{
						var scale = CalculateScale(
							new Size(idmlReader.Width, idmlReader.Height),
							options.Size);

						// When the document must shrink below a tenth of its size, the second read
						// uses a proportionally lower DPI; otherwise it keeps the reader's own
						// DpiX. Example: DpiX 72 and scale 0.04 give 2.88.
						resolutionAdjustment = scale < 0.1 ? scale*idmlReader.DpiX : 1*idmlReader.DpiX;
					}

					using (methodMeasurer?.MeasureMethodPart("CcImageReader_CreateIdmlReader"))
					{
						source = CcImageReader.CreateIdmlReader(
							options.GetSourceImageFilePath(),
							fontRegistry,
							resolutionAdjustment,
							resolutionAdjustment,
							_externalConverter);
					}

					// The font registry is disposed only in the finally block, after the pipeline
					// that reads the document has run.
					tempDispoables.Add(fontRegistry);

					pipeline = new Pipeline((PipelineElement)source);
					pipeline.Add(progressReporter);
				}
				else
				{
					using (methodMeasurer?.MeasureMethodPart("GetSourceStream"))
					{
						sourceStream = GetSourceStream(options);
					}
					// The format is recognised from the stream content, not from the file path.
					var format = FileFormatConverter.ToModel(ImageReader.RecognizeFormat(sourceStream));
					if (ImageItemHandler.VectorContentSupported(_configuration, format, _externalConverter))
					{
						var destinationSize = GetDestinationSize(options);

						if (format == FileFormat.Pdf)
						{
							Size srcSize;

							// This first reader is opened at options.Dpi only to check that the
							// page exists and to measure it. No pages throws
							// MediaUnsupportedException, and a PageIndex at or beyond the frame
							// count throws IndexOutOfRangeException.
							using (var reader = new PdfReader(sourceStream, options.Dpi, options.Dpi))
							{
								if (!reader.Frames.Any())
								{
									throw new MediaUnsupportedException("PDF file is empty.");
								}

								if (options.PageIndex >= reader.Frames.Count)
								{
									throw new IndexOutOfRangeException("Pdf page index is out of range.");
								}

								using (var frame = reader.Frames[options.PageIndex])
								{
									srcSize = new Size(frame.Width, frame.Height);
								}
							}

							// The stream is reopened at a DPI derived from how far the page must
							// shrink, so the page is rasterised close to the needed size.
							var pdfDpi = GetPdfDpi(srcSize, options.Size, options.Dpi);

							var pdfReader = new PdfReader(sourceStream, pdfDpi, pdfDpi);

							using (var frame = pdfReader.Frames[options.PageIndex])
							{
								srcSize = new Size(frame.Width, frame.Height);
							}

							var graphicsContainer = pdfReader.Frames[options.PageIndex].GetContent();

							// skipScale is true, so the container is not scaled here; sizing comes
							// from the Resize added below or from the final resize.
							pipeline = new Pipeline(
								GraphicsContainerToPipelineElement(
									_colorManagement, graphicsContainer, options.Size, options.ResizeMode,
									cancellationToken, true, options.ColorSettings, options.PixelFormat));
							tempDispoables.Add(graphicsContainer);

							pipeline.Add(progressReporter);

							// For upscaling effects or alpha masks the resize is deferred to the
							// end, and options.Size becomes part of the alpha-mask cache id.
							// Otherwise a resize is added only when the rendered page size differs
							// from options.Size.
							if (EffectsHandler.IsUpscaleRequired(options.Effect) || options.AlphaMask)
							{
								resizeBeforeApplyEffect = true;
								upscaleSize = options.Size;
							}
							else
							{
								if (srcSize.Width != options.Size.Width || srcSize.Height != options.Size.Height)
								{
									pipeline.Add(GetResize(options));
								}
							}

							source = pdfReader;
						}
						else if (format == FileFormat.Svg)
						{
							var fontRegistry = _fontService.GetFontRegistry();
							Size srcSize;
							// The first SVG reader only measures the image at options.Dpi.
							using (var sizeReader = _svgReaderFactory.Create(sourceStream, fontRegistry, options.Dpi))
							{
								srcSize = sizeReader.Size;
							}

							// Example: a 1000x800 SVG with a 250x250 destination gives scale
							// min(0.25, 0.3125) = 0.25, so the second reader renders at a quarter
							// of options.Dpi. The stream is rewound because the measuring reader
							// already consumed it.
							var scale = CalculateScale(srcSize, destinationSize);
							sourceStream.Seek(0, SeekOrigin.Begin);
							var svgReader = _svgReaderFactory.Create(sourceStream, fontRegistry, options.Dpi*scale);
							var graphicsContainer = svgReader.GetContent();

							// skipScale is false, so the processor itself scales the container to
							// options.Size.
							pipeline = new Pipeline(
								GraphicsContainerToPipelineElement(
									_colorManagement, graphicsContainer, options.Size, options.ResizeMode,
									cancellationToken, false, options.ColorSettings, options.PixelFormat));
							pipeline.Add(progressReporter);

							tempDispoables.Add(graphicsContainer);
							tempDispoables.Add(fontRegistry);

							source = svgReader;
						}
						else
						{
							throw new MediaUnsupportedException("Unsupported vector image format.");
						}
					}
					else
					{
						// Raster sources get their pipeline directly from CcImageReader.
						source = new CcImageReader(sourceStream);
						pipeline = ((CcImageReader)source).GetPipeline();
						pipeline.Add(progressReporter);

						// Upscaling happens only when both RectWidth and RectHeight are set. They
						// are multiplied by 300/72 (about 4.167), so RectWidth 144 becomes 600 px.
						// The image is stretched to exactly that size and tagged as 300 DPI, and
						// this happens before the effects are added.
						if (EffectsHandler.IsUpscaleRequired(options.Effect) || options.AlphaMask)
						{
							if (options.RectWidth != null && options.RectHeight != null)
							{
								const float targetDpi = 300f;
								const float dpi = 72f;
								var multiplier = targetDpi / dpi;

								var tempSize = new Size(
									System.Convert.ToInt32(Math.Round(options.RectWidth.Value * multiplier)),
									System.Convert.ToInt32(Math.Round(options.RectHeight.Value * multiplier)));

								pipeline.Add(new Resize(tempSize, GetResizeInterpolationMode(), ResizeMode.Stretch));
								pipeline.Add(new ResolutionModifier(HiresDpi, HiresDpi));

								resizeBeforeApplyEffect = true;
								upscaleSize = tempSize;
							}
						}
					}
				}

				// Effects are appended in list order. A ColorizeEffect first has the colour
				// profile of its colour loaded asynchronously, while every other effect gets an
				// empty profile set.
				if (options.Effects != null)
				{
					if (options.Effects.Any())
					{
						foreach (var effect in options.Effects)
						{
							IColorProfilesProvider effectsColorProfiles;

							if (effect is ColorizeEffect)
							{
								effectsColorProfiles = await ColorProfilesPreloader.LoadProfileOf(
										_colorManagement.ColorProfileManager,
										(effect as ColorizeEffect).Color)
									.ConfigureAwait(false);
							}
							else
							{
								effectsColorProfiles = ColorProfilesPreloader.Empty;
							}

							foreach (var effectPipelineElement in EffectsHandler.GetPipelineElements(
								effect,
								_configuration,
								source,
								pipeline,
								_colorManagement,
								options.ColorSettings,
								_gmColorConverter,
								effectsColorProfiles,
								tempDispoables))
							{
								pipeline.Add(effectPipelineElement);
							}
						}
					}
				}

				// Only the IDML and SVG branches reach this upscale, because the PDF and raster
				// branches already set the flag whenever its conditions hold. Here the upscale
				// follows the effect elements instead of preceding them.
				if (!resizeBeforeApplyEffect)
				{
					if (EffectsHandler.IsUpscaleRequired(options.Effect) || options.AlphaMask)
					{
						if (options.RectWidth != null && options.RectHeight != null)
						{
							const int hiresDpi = 300;
							const int lowresDpi = 72;
							const float multiplier = (float)hiresDpi/lowresDpi;

							var tempSize = new Size(
								System.Convert.ToInt32(Math.Round(options.RectWidth.Value*multiplier)),
								System.Convert.ToInt32(Math.Round(options.RectHeight.Value*multiplier)));

							pipeline.Add(new Resize(tempSize, GetResizeInterpolationMode(), ResizeMode.Stretch));
							pipeline.Add(new ResolutionModifier(HiresDpi, HiresDpi));

							resizeBeforeApplyEffect = true;
							upscaleSize = tempSize;
						}
					}
				}

				// Adds the elements for the single options.Effect. A null return means there is
				// nothing to add.
				var sharpenPipelineElement = ItemHandlers.ImageItemHandler.GetEffectPipelineElement(
					_configuration,
					options.Effect,
					source,
					pipeline,
					_colorManagement,
					options.ColorSettings,
					_gmColorConverter,
					options.ColorizeColor,
					options.PixelFormat,
					tempDispoables);

				if (sharpenPipelineElement != null)
				{
					// For AutoEnhance the current pipeline is kept aside, only so it can be
					// disposed in the finally block. The enhance elements then start a fresh
					// pipeline, and its first element is what the resize check below inspects.
					if (options.Effect == ImageEffect.AutoEnhance)
					{
						pipelineBeforeResize = pipeline;
						pipeline = new Pipeline();
					}

					foreach (var element in sharpenPipelineElement)
					{
						pipeline.Add(element);
					}
				}

				// Example: a first element of 800x600 with Size 200x150 adds a resize. A 200x150
				// first element without a prior upscale adds none. If the first element is not
				// IImageParams, a resize is added only when the flag is set. Alpha masks skip this
				// step because their resize happens in the mask pipeline.
				var srcImageParams = pipeline.First() as IImageParams;
				if (!options.AlphaMask)
				{
					if (resizeBeforeApplyEffect || (srcImageParams != null && (srcImageParams.Width != options.Size.Width || srcImageParams.Height != options.Size.Height)))
					{
						pipeline.Add(GetResize(options));
					}
				}

				// The overlay colour is converted from Graphics Mill form into the model type the
				// overlay effect expects.
				if (options.OverlayColor != null)
				{
					foreach (var element in ItemHandlers.ImageItemHandler.GetOverlayEffect(new OverlayEffect
					{
						Color = _gmColorConverter.FromGmColor(options.OverlayColor),
						BlendMode = options.OverlayBlendMode,
						Opacity = options.OverlayOpacity,
					}, source, pipeline,
					_colorManagement,
					options.ColorSettings,
					ColorProfilesPreloader.From(options.OverlayColor),
					_configuration,
					_gmColorConverter))
					{
						pipeline.Add(element);
					}
				}

				if (!options.AlphaMask)
				{
					// Converts from the pipeline's final pixel format and profile to the requested
					// format. A null converter means nothing is added.
					var pixelFormat = pipeline.GetLastPixelFormat(source, out var profile);
					var converter = _colorManagement.GetColorConverter(pixelFormat.ToModel(), profile, options.ColorSettings,
						options.PixelFormat, null);

					converter?.AddTo(pipeline);
				}

				if (options.AlphaMask)
				{
					// The mask cache key combines SourceImageId with any upscale size. The mask
					// bitmap is converted to 16-bit grayscale with alpha, resized and written, and
					// the main pipeline is never run on its own.
					var beforeResizeId = GetAlphaMaskId(options.SourceImageId, upscaleSize);

					using (var setAlphaGmPipeline = GetBeforeResizeBitmap(pipeline, beforeResizeId))
					using (var writer = ImageWriter.Create(stream, ImageUtils.GetWriterSettings(options.FileFormat)))
					using (var resize = GetResize(options))
					using (var colorConverter = new ColorConverter(Dalrivex.GraphicsMill.PixelFormat.Format16bppAgrayscale)
					{
						Dithering = DitheringType.None
					})
					{
						Pipeline.Run(setAlphaGmPipeline + colorConverter + resize + writer);
					}
					return;
				}

				// The image is rendered to a bitmap and its colour profile cleared before saving,
				// so the output carries no embedded profile.
				if (options.RemoveColorProfile)
				{
					using (var tmpBitmap = new Bitmap())
					{
						pipeline.Add(tmpBitmap);
						using (methodMeasurer?.MeasureMethodPart("pipeline_Run(1)"))
						{
							pipeline.Run();
						}
						tmpBitmap.ColorProfile = null;
						using (methodMeasurer?.MeasureMethodPart("bitmap_Save"))
						{
							tmpBitmap.Save(stream, ImageUtils.GetWriterSettings(options.FileFormat));
						}
					}
					return;
				}

				pipeline.Add(ImageWriter.Create(stream, ImageUtils.GetWriterSettings(options.FileFormat)));
				using (methodMeasurer?.MeasureMethodPart("pipeline_Run(2)"))
				{
					pipeline.Run();
				}
			}
			catch (global::System.Exception ex)
			{
				_logger.ErrorExt(ex, "Exception in WriteThumbnail: " + ex.Message);
				throw;
			}
			finally
			{
				pipeline?.DisposeAllElements();
				(source as IDisposable)?.Dispose();
				sourceStream?.Dispose();
				pipelineBeforeResize?.DisposeAllElements();
				foreach (var tempDispoable in tempDispoables)
				{
					tempDispoable.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the cached mask when available, otherwise generates and caches it. The caller
		/// disposes the returned bitmap.
		/// </summary>
		private Bitmap GetBeforeResizeBitmap(Pipeline pipeline, string beforeResizeId)
		{
			var cached = TryGetCachedBitmap(beforeResizeId);
			if (cached != null)
			{
				return cached;
			}

			var generated = GenerateBeforeResizeBitmap(pipeline);
			CacheBitmap(beforeResizeId, generated);

			return generated;
		}

		/// <summary>
		/// Masks are stored as PNG under the given id.
		/// </summary>
		private void CacheBitmap(string id, Bitmap bitmap)
		{
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, new PngSettings());
				stream.Seek(0, SeekOrigin.Begin);
				_fileCache.AddFileWithId(id, stream, false);
			}
		}

		/// <summary>
		/// Returns null when there is no id or no cached file, which makes the caller generate the
		/// mask.
		/// </summary>
		private Bitmap TryGetCachedBitmap(string id)
		{
			if (id == null)
			{
				return null;
			}
			if (!_fileCache.FileExists(id))
			{
				return null;
			}

			using (var stream = _fileCache.GetReadStream(id, false))
			{
				return new Bitmap(stream);
			}
		}

		/// <summary>
		/// Builds a black-and-white version of the pipeline output, then uses its inverted
		/// grayscale as alpha, so black areas become opaque and white areas transparent. The result
		/// is reduced to a one-bit black/white palette with white as the key colour. The caller
		/// owns the returned bitmap.
		/// </summary>
		private Bitmap GenerateBeforeResizeBitmap(Pipeline pipeline)
		{
			using (var thumbnailSetAphaSource = BlackAndWhite.GetBitmap(
				pipeline, (DitheringType)6, 0.7f, false, RgbColor.Black))
			using (var resultSetAlphaSourceAlpha = new Bitmap(thumbnailSetAphaSource))
			using (var invert = new Invert())
			using (var anChannelConverter = new ColorConverter(Dalrivex.GraphicsMill.PixelFormat.Format8bppGrayscale)
			{
				Dithering = DitheringType.None
			})
			using (var setAlpha = new SetAlpha
			{
				AlphaSource = thumbnailSetAphaSource + invert + anChannelConverter
			})
			using (var palette = new ColorPalette(new[] { RgbColor.Black, RgbColor.White }))
			using (var colorPaletteConverter = new ColorConverter(Dalrivex.GraphicsMill.PixelFormat.Format1bppIndexed)
			{
				Dithering = DitheringType.None,
				Palette = palette
			})
			{
				palette.SetKeyColor(RgbColor.White);
				var result = new Bitmap();

				Pipeline.Run(resultSetAlphaSourceAlpha + setAlpha + colorPaletteConverter + result);
				return result;
			}
		}

		/// <summary>
		/// Example: id "abc" with upscale 600x400 gives "abc.alphamask.[600x400].png"; with no
		/// upscale it gives "abc.alphamask.[].png". A null id returns null, which disables the
		/// cache lookup.
		/// </summary>
		private string GetAlphaMaskId(string srcId, Size? upscaleSize)
		{
			if (srcId == null)
			{
				return null;
			}
			var upscaleString = upscaleSize != null ? $"{upscaleSize.Value.Width}x{upscaleSize.Value.Height}" : null;
			return $"{srcId}.alphamask.[{upscaleString}].png";
		}

		private ResizeInterpolationMode GetResizeInterpolationMode()
		{
			if (!_configuration.UseAnisotropic9ResizeMode)
			{
				return ResizeInterpolationMode.Default;
			}
			return ResizeInterpolationMode.Anisotropic9;
		}

		/// <summary>
		/// Each call creates a new Resize, which is owned by the pipeline it is added to.
		/// </summary>
		private Resize GetResize(IResizeOptions options)
		{
			return new Resize(
				options.Size,
				GetResizeInterpolationMode(),
				options.ResizeMode);
		}

		/// <summary>
		/// Only for upscaling effects with both rectangle dimensions set: they are converted as
		/// inches at 300 DPI and truncated to int. Otherwise options.Size is returned.
		/// </summary>
		private Size GetDestinationSize(IResizeOptions options)
		{
			if (EffectsHandler.IsUpscaleRequired(options.Effect))
			{
				if (options.RectWidth != null)
				{
					if (options.RectHeight != null)
					{
						var tempWidth = UnitConverter.ConvertUnitsToPixels(HiresDpi, options.RectWidth.Value, Unit.Inch);
						var tempHeight = UnitConverter.ConvertUnitsToPixels(HiresDpi, options.RectHeight.Value, Unit.Inch);
						return new Size((int)tempWidth, (int)tempHeight);
					}
				}
			}

			return options.Size;
		}

		/// <summary>
		/// Without the hi-res setting, the DPI is twice the source DPI divided by the smaller
		/// shrink ratio, capped at 300. Example: a 1200x900 page at 72 DPI for 300x300 gives ratios
		/// 4 and 3, so 72/3*2 = 48. A 600x400 page for 1200x1200 gives 432, which is capped to 300.
		/// </summary>
		private float GetPdfDpi(Size srcSize, Size optionsSize, float srcDpi)
		{
			if (_configuration.UseHiResDpiForPdfResize)
			{
				return HiresDpi;
			}

			var xScale = (float)srcSize.Width / optionsSize.Width;
			var yScale = (float)srcSize.Height / optionsSize.Height;

			return Math.Min(srcDpi / Math.Min(xScale, yScale) * 2, HiresDpi);
		}

		/// <summary>
		/// A PSD with an AutoErase effect is replaced by a TIFF of its merged frame, and the
		/// original stream is closed after the conversion. Every other source stream is returned as
		/// is, and WriteThumbnail disposes it.
		/// </summary>
		private Stream GetSourceStream(IResizeOptions options)
		{
			if (options.Effects != null)
			{
				var isAutoEraseApplyed = options.Effects.OfType<AutoEraseEffect>().Any();
				var isPsdFile = options.GetSourceImageFileFormat() == FileFormat.Psd;
				if (isAutoEraseApplyed && isPsdFile)
				{
					using (var stream = options.GetSourceImageReadStream())
					{
						return ConvertPsdToTiff(stream);
					}
				}
			}
			return options.GetSourceImageReadStream();
		}

		/// <summary>
		/// Per-call helper that prepares a graphics container and wraps it in an ImageGenerator.
		/// </summary>
		private class GraphicsContainerProcessor
		{

			private readonly IColorManagement _colorManagement;
			private readonly IRenderingColorSettings _colorSettings;
			private readonly PixelFormat? _destinationPixelFormat;

			private PixelFormat _pixelFormat;

			public GraphicsContainerProcessor(
				IColorManagement colorManagement,
				IRenderingColorSettings colorSettings = null,
				PixelFormat? destinationPixelFormat = null)
			{
				_colorManagement = colorManagement;
				_colorSettings = colorSettings;
				_destinationPixelFormat = destinationPixelFormat;
			}

			public bool RasterContainsSpot { get; set; }

			public ImageGenerator Process(GraphicsContainer container, CancellationToken cancellationToken,
				Size destinationSize, ResizeMode resizeMode, bool skipScale = false)
			{
				// A default pixel format value is treated as unknown and replaced by 32-bit CMYK.
				_pixelFormat = container.GetPreferredPixelFormat().ToModel();

				if (_pixelFormat == default(PixelFormat))
				{
					_pixelFormat = PixelFormat.Format32bppCmyk;
				}

				// Stretch scales each axis independently; other modes use the larger ratio on both
				// axes. Example: a 100x50 container into 200x200 gives ratios 2 and 4, so Stretch
				// produces 200x200 and the other modes produce 400x200.
				if (!skipScale)
				{
					var xScale = destinationSize.Width / container.Width;
					var yScale = destinationSize.Height / container.Height;

					if (resizeMode == ResizeMode.Stretch)
					{
						container.Scale(xScale, yScale);
					}
					else
					{
						var scale = Math.Max(xScale, yScale);

						container.Scale(scale, scale);
					}
				}

				var graphicsContainerItemsProcessor = new GraphicsContainerItemsProcessor(
					1,
					false,
					true,
					_colorManagement,
					_colorSettings,
					_destinationPixelFormat,
					false,
					null);

				graphicsContainerItemsProcessor.ProcessContainerItems(container, cancellationToken);

				// An explicit destination pixel format overrides the container's preference.
				var pixelFormat = _destinationPixelFormat ?? _pixelFormat;

				var imageGenerator = new ImageGenerator(
					container,
					pixelFormat.ToGm(),
					_colorManagement.GetTransparentColor(pixelFormat));

				// The container's preferred profile for the colour space is used, falling back to
				// the colour-management default for that space.
				imageGenerator.ColorProfile =
					imageGenerator.GraphicsContainer.GetPreferredColorProfile(imageGenerator.PixelFormat.ColorSpace) ??
					_colorManagement.GetDefaultProfile(
						imageGenerator.PixelFormat.ColorSpace.ToModel());

				return imageGenerator;
			}
		}
	}
}
