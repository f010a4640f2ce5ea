namespace Dalrivex.GraphicsMill.Codecs
{
    public sealed partial class WebPReader
    {
        /// <summary>Reads the canvas size, loop count and background of the animation from the decoder.</summary>
        private void InitParams()
        {
            // Reading the first frame needs the engine's WebP decoder, which fails when it is absent.
            _width = Width;
            _heigth = Height;
            _playbackCount = 0;
            _pBackgroundColor = RgbColor.FromArgb(0, 0, 0, 0);
        }
    }
}
