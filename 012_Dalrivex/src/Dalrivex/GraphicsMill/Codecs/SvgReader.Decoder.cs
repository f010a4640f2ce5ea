namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class SvgReader
    {
        /// <summary>Creates the engine's SVG decoder for the settings; the stand-in cannot decode SVG, so opening it throws NotSupportedException.</summary>
        private unsafe ImagingFramework.ImageDecoder* CreateDecoder(SvgReaderSettings settings)
        {
            return ImagingHelper.NewDecoder("SVG");
        }
    }
}
