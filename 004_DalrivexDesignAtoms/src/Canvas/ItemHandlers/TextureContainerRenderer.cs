/*
 * Renders a canvas's layers as a hard black-and-white mask and, when a texture source is given,
 * uses that mask to cut the texture out. With a texture delegate the layers are rendered at four
 * times the DPI; ProcessBitmap thresholds them to 1 bpp. Without a texture it converts the mask
 * back to its original pixel format at the same size. With a texture it inverts the mask into
 * 8-bit grayscale, shrinks it by four and applies it as alpha to the texture, which is resized to
 * the mask size. The public bitmap Render returns the processed bitmap. The writer Render sends
 * PDF writers either a processed preview image or a render done directly under CCITT4 compression,
 * and pipes the processed bitmap into other writers.
 */
using System;
using System.Drawing;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using Color = Dalrivex.GraphicsMill.Color;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using Size = System.Drawing.Size;
using RenderingConfig = Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    public class TextureContainerRenderer : ICanvasRenderer
    {
        /// <summary>
        /// Does the actual layer rendering; this class only post-processes what it returns.
        /// </summary>
        private readonly CanvasRenderer _renderer;
        private readonly Func<Bitmap> _getTextureBitmap;
        /// <summary>
        /// Supersampling factor: at 300 DPI layers are rendered at 1200 and the mask is later
        /// shrunk by 4 back to 300.
        /// </summary>
        private const float _resizeMultiplier = 4;

        private readonly IConfiguration _configuration;
		private readonly IColorManagement _colorManagement;

        public TextureContainerRenderer(IConfiguration configuration, IColorManagement colorManagement, Func<Bitmap> getTextureBitmap = null)
        {
            _configuration = configuration;
            _renderer = new CanvasRenderer(configuration, colorManagement);
            _getTextureBitmap = getTextureBitmap;
            _colorManagement = colorManagement;
        }

        public Bitmap Render(RenderingContext renderingContext, ICanvas canvas, float dpi, Color backgroundColor, ColorSpace? destinationColorSpace,
                             IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, RectangleF? bounds = null, bool isPreview = false,
                             bool isSingleColorTargetContainer = false, WorkspaceTransformParams workspaceTransformParams = null)
        {
            // With no bounds the whole workspace is rendered.
            var sourceBounds = bounds ?? new RectangleF(0, 0, canvas.WorkspaceWidth, canvas.WorkspaceHeight);
            var textureDpi = _getTextureBitmap != null ? _resizeMultiplier * dpi : dpi;
        
            using (var bitmap = _renderer.RenderLayers(renderingContext, canvas.Layers, sourceBounds, destinationColorSpace, colorSettings, profilesProvider, textureDpi, backgroundColor, isPreview,
                                                       isSingleColorTargetContainer, canvas.TargetDpi, workspaceTransformParams))
            {
                // The rendered layers are disposed here; ProcessBitmap always returns a new bitmap
                // that the caller owns.
                return ProcessBitmap(bitmap);
            }
        }

        public void Render(RenderingContext renderingContext, PipelineElement writer, ICanvas canvas, float dpi, Color backgroundColor, ColorSpace? destinationColorSpace,
                          IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, RectangleF? bounds = null, bool isPreview = false, bool isSingleColorTargetContainer = false, WorkspaceTransformParams workspaceTransformParams = null,
                           Tuple<string, RectangleF>[] pdfBoxes = null, bool isPdfRenderDeviceProfileEnabled = false)
        {
            var sourceBounds= bounds ?? new RectangleF(0, 0, canvas.WorkspaceWidth, canvas.WorkspaceHeight);
            Render(renderingContext, writer, canvas, dpi, backgroundColor, destinationColorSpace, colorSettings, profilesProvider, sourceBounds, isPreview, workspaceTransformParams, pdfBoxes, isPdfRenderDeviceProfileEnabled);
        }

        private void Render(RenderingContext renderingContext, PipelineElement writer, ICanvas canvas, float dpi, Color backgroundColor, ColorSpace? destinationColorSpace,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, RectangleF bounds, bool isPreview = false, WorkspaceTransformParams workspaceTransformParams = null,
            Tuple<string, RectangleF>[] pdfBoxes = null, bool isPdfRenderDeviceProfileEnabled = false)
        {
            // Zero or negative sizes are rejected before any DPI conversion.
            if (bounds.Width <= 0 || bounds.Height <= 0) throw new ArgumentException(null, nameof(bounds));

            var textureDpi = _getTextureBitmap != null ? _resizeMultiplier * dpi : dpi;
            var actualPixelFormat = _colorManagement.GetPixelFormat(destinationColorSpace.GetValueOrDefault(), true);
            // Example: a left of 72 at dpi 150 gives 150 pixels.
            var pixelsBounds = new RectangleF(bounds.Left* dpi / 72, bounds.Top * dpi / 72, bounds.Width* dpi / 72, bounds.Height* dpi / 72);            
            var pdfWriter = writer as PdfWriter;
            //Because PDF document page size measured in points, we need to scale bounds from cm to points (here we converted bounds to pixelsBounds)
            if (pdfWriter != null)
            {
                var destinationProfile = colorSettings.DestinationProfile;
                // A 90 or 270 degree rotation swaps page width and height; with no transform
                // parameters there is no rotation.
                var isRotate = workspaceTransformParams?.RotateMode == RenderingConfig.RotationType.Rotate90 || workspaceTransformParams?.RotateMode == RenderingConfig.RotationType.Rotate270;
                var pdfWriterSize = pixelsBounds.Size;
                if(isRotate)
                {
                    pdfWriterSize = new SizeF(pdfWriterSize.Height, pdfWriterSize.Width);
                }

                // In device-profile mode the page gets no destination profile, so the background
                // is converted to the output format first.
                if (isPdfRenderDeviceProfileEnabled)
                {
                    destinationProfile = null;
                    backgroundColor = _colorManagement.ConvertColor(backgroundColor, colorSettings, actualPixelFormat, true);
                }

                var defaultBox = CanvasRenderer.GetDefaultBox(bounds, isRotate);
                var cropBox = CanvasRenderer.GetCropBox(defaultBox, pdfBoxes);
                var trimBox = CanvasRenderer.GetTrimBox(defaultBox, pdfBoxes);
                var bleedBox = CanvasRenderer.GetBleedBox(defaultBox, pdfBoxes);

                // Preview pages get a raster processed by ProcessBitmap drawn at the page origin;
                // textureDpi is also passed as the target DPI here.
                if (isPreview)
                {
                    pdfWriter.AddPage(pdfWriterSize.Width, pdfWriterSize.Height, dpi, dpi, backgroundColor, destinationProfile, cropBox, trimBox, bleedBox);
                    using (var previewReady = _renderer.RenderLayers(renderingContext, canvas.Layers, bounds, destinationColorSpace, colorSettings, profilesProvider, textureDpi, backgroundColor, isPreview, true, textureDpi, workspaceTransformParams))
                    using (var renderedBitmap = ProcessBitmap(previewReady))
                    {
                        using (var g = pdfWriter.GetGraphics())
                        {
                            g.DrawImage(renderedBitmap, 0, 0);
                        }
                    }
                    return;
                }								
                // CCITT Group 4 compression is set for the delegated render and restored in
                // finally, even if rendering throws.
                var oldEncoderType = pdfWriter.Compression;
                try
                {
                    pdfWriter.Compression = CompressionType.Ccitt4;
                    _renderer.Render(renderingContext, pdfWriter, canvas, textureDpi, backgroundColor, destinationColorSpace, colorSettings, profilesProvider, bounds, isPreview, true, workspaceTransformParams, pdfBoxes, isPdfRenderDeviceProfileEnabled);
                }
                finally
                {
                    pdfWriter.Compression = oldEncoderType;
                }
                return;
            }
			
            // Any other writer gets the processed bitmap through a pipeline.
            using (var containerBitmap = new Bitmap())
            {
                _renderer.RenderLayers(renderingContext, containerBitmap, canvas.Layers, bounds, destinationColorSpace, colorSettings, profilesProvider, textureDpi, backgroundColor, isPreview, true, canvas.TargetDpi, workspaceTransformParams);
                using (var resultBitmap = ProcessBitmap(containerBitmap))
                {
                    // Alpha is removed by compositing over backgroundColor only when the writer
                    // rejects the format with alpha but accepts it without; otherwise the bitmap
                    // is written as is.
                    if (!writer.IsPixelFormatSupported(actualPixelFormat.ToGm()) && writer.IsPixelFormatSupported(actualPixelFormat.DiscardAlpha().ToGm()))
                    {
                        using (var removeAlpha = new RemoveAlpha(backgroundColor))
                        {
                            Pipeline.Run(resultBitmap + removeAlpha + writer);
                        }      
                    }
                    else
                    {
                        Pipeline.Run(resultBitmap + writer);
                    }                
                }
            }
        }

        public Bitmap ProcessBitmap(Bitmap bitmap)
        {
            // Without a texture the mask itself is the result.
            if(_getTextureBitmap == null) return GetResultAlphaChannelBitmap(bitmap);

            // The mask and the resized texture are disposed here; the returned bitmap is a
            // separate one.
            using (var resultAlphaChannelBitmap = GetResultAlphaChannelBitmap(bitmap))
            using (var resizedTextureBitmap = GetResizedTextureBitmap(resultAlphaChannelBitmap.Width, resultAlphaChannelBitmap.Height, resultAlphaChannelBitmap.DpiX, resultAlphaChannelBitmap.DpiY))
            {
                   return GetResultTextureBitmap(resultAlphaChannelBitmap, resizedTextureBitmap);
            }
        }

        private Bitmap GetResultAlphaChannelBitmap(Bitmap alphaChannelBitmap)
        {
            // resultBitmap is added as the last pipeline element, so Run writes into it.
            var pipeline = new Pipeline(alphaChannelBitmap);
            var resultBitmap = new Bitmap();
            var pixelFormat = alphaChannelBitmap.PixelFormat.ToModel();
            
            try
            {
                if (alphaChannelBitmap.HasAlpha)
                {
                    // Transparent areas are flattened over white first, so they count as white at
                    // the threshold.
                    pipeline.Add(new Dalrivex.GraphicsMill.Transforms.ColorConverter(Dalrivex.GraphicsMill.PixelFormat.DiscardAlpha(alphaChannelBitmap.PixelFormat)){BackgroundColor = RgbColor.White});
                }
                // A 1 bpp conversion with no dithering is a hard threshold, so the mask has only
                // two values.
                pipeline.Add(new Dalrivex.GraphicsMill.Transforms.ColorConverter(Dalrivex.GraphicsMill.PixelFormat.Format1bppIndexed){DitheringIntensity = 0, Dithering = DitheringType.None});
                if (_getTextureBitmap == null)
                {
                    pipeline.Add(new Dalrivex.GraphicsMill.Transforms.ColorConverter(pixelFormat.ToGm()));
                }
                else
                {
                    // Inverting makes the dark content white, which means opaque once the mask is
                    // used as alpha. Grayscale lets the later shrink produce intermediate,
                    // anti-aliased values.
                    pipeline.Add(new Invert());
                    pipeline.Add(
                        new Dalrivex.GraphicsMill.Transforms.ColorConverter(
                            Dalrivex.GraphicsMill.PixelFormat.Format8bppGrayscale) { DitheringIntensity = 0 });
                }
                
                // The resize comes before the result bitmap in the pipeline. With a divider of 1 it
                // keeps the same size, and with a texture it brings the mask, and its declared
                // resolution, back to the requested DPI.
                var divider = _getTextureBitmap == null ? 1 : _resizeMultiplier;

                // Integer truncation: a width of 1001 with divider 4 becomes 250.
                pipeline.Add(new Dalrivex.GraphicsMill.Transforms.Resize((int)(alphaChannelBitmap.Width / divider), (int)(alphaChannelBitmap.Height / divider)));
                pipeline.Add(new ResolutionModifier(alphaChannelBitmap.DpiX / divider, alphaChannelBitmap.DpiY / divider));

                pipeline.Add(resultBitmap);

                pipeline.Run();                

                return resultBitmap;
            }
            finally
            {
                // resultBitmap is taken out before DisposeAllElements, so the bitmap being
                // returned is not disposed with the rest.
                pipeline.Remove(resultBitmap);
                pipeline.DisposeAllElements();
            }
        }

        private Bitmap GetResizedTextureBitmap(int width, int height, float dpiX, float dpiY)
        {
            // The bitmap from the delegate is disposed here, and its DPI is overwritten to match
            // the mask.
            using (var offeredTextureBitmap = _getTextureBitmap())
            {
                offeredTextureBitmap.DpiX = dpiX;
                offeredTextureBitmap.DpiY = dpiY;

                // Anisotropic9 when the setting is on, else the default (Medium) mode of a resize.
                var resizeInterpolationMode = _configuration.UseAnisotropic9ResizeMode ? ResizeInterpolationMode.Anisotropic9 : ResizeInterpolationMode.Medium;
            
                // The texture is resized to exactly the mask's pixel size, using Cover mode.
                using (var resizeTransform = new Resize(new Size (width, height), resizeInterpolationMode, ResizeMode.Cover))
                {
                    return resizeTransform.Apply(offeredTextureBitmap);
                }
            }
        }

        private Bitmap GetResultTextureBitmap(Bitmap sourceAlphaChannelBitmap, Bitmap resizedTextureBitmap)
        {            
            var result = new Bitmap();
            var pipeline = new Pipeline(resizedTextureBitmap);
            try
            {
                // A texture with its own alpha is combined with the mask: a copy of the mask
                // carrying the mask as alpha is passed through ScaleAlpha with the texture's alpha
                // channel.
                if (resizedTextureBitmap.HasAlpha)
                {
                    using (var tmpAlphaBitmap = new Bitmap(sourceAlphaChannelBitmap))
                    {
                        tmpAlphaBitmap.Channels.SetAlpha(sourceAlphaChannelBitmap);

                        var scaledTextureAlpha =
                            new ScaleAlpha(resizedTextureBitmap.Channels[resizedTextureBitmap.Channels.AlphaIndex])
                                .Apply(tmpAlphaBitmap);

                        // The texture's own alpha is dropped and replaced with the combined
                        // channel.
                        pipeline.Add(new RemoveAlpha());
                        pipeline.Add(new SetAlpha(scaledTextureAlpha.Channels[scaledTextureAlpha.Channels.AlphaIndex], true));
                    }
                }
                else
                {
                    // An opaque texture takes the mask directly as its alpha.
                    pipeline.Add(new SetAlpha(sourceAlphaChannelBitmap));
                }
                pipeline.Add(result);

                pipeline.Run();
            }
            finally
            {
                // result is removed before the pipeline elements are disposed, so it survives to
                // be returned.
                pipeline.Remove(result);
                pipeline.DisposeAllElements();
            }
            return result;
        }
    }
}
