namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class SvgReader
    {
        /// <summary>Creates the engine's SVG decoder for the settings; the stand-in cannot decode SVG, so opening it throws NotSupportedException.</summary>
        private unsafe ImagingFramework.ImageDecoder* CreateDecoder(SvgReaderSettings settings)
        {
            return ImagingHelper.NewDecoder("SVG");
        }

        /// <summary>Gets the size of the drawing in pixels at the reader's resolution, as the engine's decoder reads it.</summary>
        public System.Drawing.Size Size
        {
            get { return new System.Drawing.Size(Width, Height); }
        }

        /// <summary>Gets the drawing as a graphics container; the drawing is decoded by the engine.</summary>
        public AdvancedDrawing.GraphicsContainer GetContent()
        {
            throw new System.NotSupportedException("The imaging engine stand-in cannot decode SVG images.");
        }
    }
}
