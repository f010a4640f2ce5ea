namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class SvgReader
    {
        /// <summary>Creates the engine's SVG decoder, reading the drawing at the resolution of the settings.</summary>
        private unsafe ImagingFramework.ImageDecoder* CreateDecoder(SvgReaderSettings settings)
        {
            if (settings == null)
                throw new System.ArgumentNullException("settings");
            _fontRegistry = settings.FontRegistry;
            ImagingFramework.ImageDecoder* decoder = ImagingHelper.NewDecoder("SVG");
            ImagingHelper.Decoder(decoder).SetSvgResolution(settings.DpiX, settings.DpiY);
            return decoder;
        }

        /// <summary>Gets the size of the drawing in pixels at the reader's resolution, as the engine's decoder reads it.</summary>
        public System.Drawing.Size Size
        {
            get { return new System.Drawing.Size(Width, Height); }
        }

        /// <summary>
        /// Gets the drawing as a graphics container of the reader's size and resolution: it draws the
        /// SVG, and its items are the SVG's filled or stroked shapes with their solid colours.
        /// </summary>
        public unsafe AdvancedDrawing.GraphicsContainer GetContent()
        {
            ValidateState();
            ImagingFramework.EngineDecoder decoder = ImagingHelper.Decoder(_pIfwDecoder);
            AdvancedDrawing.GraphicsContainer container = new AdvancedDrawing.GraphicsContainer(Width, Height, DpiX, DpiY);
            foreach (ImagingFramework.EngineSvgShape shape in decoder.GetSvgShapes())
            {
                AdvancedDrawing.Path path = new AdvancedDrawing.Path();
                path.AddGraphicsPath(shape.Outline);
                container.Items.Add(new AdvancedDrawing.ShapeItem
                {
                    Path = path,
                    Brush = shape.Fill.HasValue ? new AdvancedDrawing.SolidBrush(RgbColor.FromArgb32(shape.Fill.Value.ToArgb())) : null,
                    Pen = shape.Stroke.HasValue ? new AdvancedDrawing.Pen(RgbColor.FromArgb32(shape.Stroke.Value.ToArgb()), shape.StrokeWidth) : null
                });
            }
            container.Record(decoder.GetSvgDrawing());
            return container;
        }
    }
}
