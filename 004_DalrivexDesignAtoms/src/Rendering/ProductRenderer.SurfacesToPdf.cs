/*
 * Renders the chosen surfaces of a product into one PDF file, with one page for each print area.
 * For each surface it reads the surface's proof settings and prepares the surface. Then, for each
 * print area, it builds colour settings and a colour-profile provider, works out the proof image
 * dpi and renders the area to a bitmap. It draws that bitmap onto a new page, scaled by imageDpi
 * over ProofImageDpi. One writer, opened with ".pdf" appended to fileName, receives every page.
 */
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;


namespace Dalrivex.DesignAtoms.Rendering
{
    public partial class ProductRenderer : IProductRenderer
    {
        public async Task RenderProductSurfacesToPDFAsync(Product product, RenderingConfig renderingConfig, IRenderingContext renderingContext, string fileName, Size? maxSize, IEnumerable<int> surfaceIndexes,
            ResizeMode? resizeMode, WatermarkConfiguration watermarkConfig)
        {
            using (var imageWriter = this._fileFormatManager.OpenWriter(fileName + ".pdf"))
            {
                // The cast throws InvalidCastException if the writer returned for a ".pdf" name is
                // not a PdfWriter.
                PdfWriter pdfWriter = (PdfWriter) imageWriter;
                var surfaces = this.GetRequestedSurfaces(product, surfaceIndexes);;

                foreach (var surface in surfaces)
                {
                    var surfaceRendering = renderingConfig.GetSurfaceConfig(this._mergeUtil, surface);
                    PrepareSurfaceForProof(surface, surfaceRendering.ProofImage);
                    foreach (var printArea in surface.PrintAreas)
                    {
                        var hiResOutputRendering = renderingConfig.GetHiResOutputRendering(this._mergeUtil, printArea);

                        IRenderingColorSettings colorSettings = await this._colorSettingsFactory.CreateProofRenderingColorSettingsAsync(surfaceRendering.ProofImage, hiResOutputRendering).ConfigureAwait(false);
                        IColorProfilesProvider colorProfilesProvider = await CreateColorProfilesProvider(surface).ConfigureAwait(false);

                        // If the print area sets no dpi, the default hi-res dpi is used; .Value
                        // throws if that is also null.
                        float dpi = hiResOutputRendering.Dpi ?? renderingConfig.DefaultHiResOutputRendering.Dpi.Value;
                        RectangleF cropRect = printArea.GetBounds(PrintAreaBoundsType.Crop);
                        Size? size;
                        // CalculateProofImageDpi takes size by ref and may change it, so a fresh
                        // copy of maxSize is made for each print area.
                        if (maxSize != null)
                        {
                            size = new Size(maxSize.Value.Width, maxSize.Value.Height);
                        }
                        else
                        {
                            size = null;
                        }

                        var imageDpi = this.CalculateProofImageDpi(ref size, ref resizeMode, cropRect, false);
                        
                        using (var bitmap = await RenderPrintAreaProof(renderingContext, printArea, surfaceRendering.ProofImage, colorSettings, colorProfilesProvider,
                            imageDpi, dpi, null, watermarkConfig).ConfigureAwait(false))
                        {
                            // For example, an imageDpi of 150 against a ProofImageDpi of 300 gives
                            // 0.5, so a 2000x1000 bitmap becomes a 1000x500 page.
                            float scale = imageDpi / ProofImageDpi;;
                            
                            pdfWriter.AddPage(bitmap.Width * scale, bitmap.Height * scale, imageDpi, imageDpi, GetProofImageBackgroundColor(FileFormat.Pdf));
                        
                            // The graphics object is disposed when the enclosing block ends,
                            // before the next AddPage.
                            using var graphics = pdfWriter.GetGraphics();
                            // Scaling the graphics by the same factor as the page size lets the
                            // bitmap drawn at the origin fill the whole page.
                            graphics.Transform.Scale(scale,scale);
                            graphics.DrawImage(bitmap, 0, 0);
                        }
                    }   
                }
            }
        }
    }
}
