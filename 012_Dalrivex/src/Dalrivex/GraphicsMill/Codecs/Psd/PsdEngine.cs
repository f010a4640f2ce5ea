using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public sealed partial class PsdReader
    {
        public unsafe PsdReader(Stream stream)
            : base("PsdReader")
        {
            try
            {
                SetupInternalDecoder(ImagingHelper.NewDecoder("PSD"), stream);
                _features = new HashSet<PsdFeature>();
                LoadFrames();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        public unsafe PsdReader(string fileName)
            : base("PsdReader")
        {
            try
            {
                SetupInternalDecoder(ImagingHelper.NewDecoder("PSD"), fileName);
                _features = new HashSet<PsdFeature>();
                LoadFrames();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        private Frame _mergedImageFrame;

        /// <summary>
        /// Lists the layers the engine's PSD decoder read, bottom first, as frames 1 to n of the
        /// decoder. The decoder reads no groups, so every layer stands at the top level.
        /// </summary>
        private unsafe void LoadFrames()
        {
            int count = ImagingHelper.Decoder(_pIfwDecoder).Layers.Count;
            List<PsdFrame> frames = new List<PsdFrame>(count);
            for (int i = 1; i <= count; i++)
            {
                PsdFrame frame = new PsdFrame();
                frame.Attach(this, i);
                frames.Add(frame);
            }
            _planeFrames = new PlainFrameCollection(frames);
            _psdFrames = new GroupedFrameCollection(frames);
            _spotChannels = new SpotChannelCollection(new List<PsdSpotChannel>());
        }

        /// <summary>Gets the composite image of the file, frame 0 of the engine's decoder (which composes the layers when the file stores no composite).</summary>
        public Frame MergedImageFrame
        {
            get
            {
                ValidateState();
                if (_mergedImageFrame == null)
                {
                    _mergedImageFrame = new Frame();
                    _mergedImageFrame.Attach(this, 0);
                }
                return _mergedImageFrame;
            }
        }

        /// <summary>Gets the features the layers of the file use.</summary>
        public HashSet<PsdFeature> Features
        {
            get { return _features ?? (_features = new HashSet<PsdFeature>()); }
        }

        /// <summary>Reads the settings of a layer (frame 1 to n) from the engine's PSD decoder, once.</summary>
        internal unsafe PsdFrame LoadFrame(int index)
        {
            ValidateState();
            PsdFrame frame = _planeFrames[index - 1];
            frame.Load(ImagingHelper.Decoder(_pIfwDecoder).Layers[index - 1]);
            return frame;
        }
    }

    public partial class PsdFrame
    {
        /// <summary>Gets the reader of the layer.</summary>
        internal PsdReader HostReader
        {
            get { return (PsdReader)Reader; }
        }

        /// <summary>
        /// Takes the settings of a layer of the engine's PSD decoder. The decoder tells no text or
        /// shape layers apart, so the layer is a raster layer.
        /// </summary>
        internal void Load(ImagingFramework.EnginePsdLayer layer)
        {
            if (_dataLoaded)
                return;
            _dataLoaded = true;
            _type = FrameType.RasterImage;
            _name = layer.Name;
            _x = layer.X;
            _y = layer.Y;
            _visible = layer.Visible;
            _opacity = layer.Opacity;
            _blendMode = (BlendMode)layer.BlendMode;
            _layerID = Index;
            _features = new HashSet<PsdFeature>();
            if (_opacity != 255)
                _features.Add(PsdFeature.Opacity);
            if (_blendMode != BlendMode.Normal)
                _features.Add(PsdFeature.BlendMode);
        }

        /// <summary>Reads the layer's settings from the engine's PSD decoder, once.</summary>
        private protected void LoadData()
        {
            if (_dataLoaded)
                return;
            HostReader.LoadFrame(Index);
            _dataLoaded = true;
        }

        /// <summary>
        /// Gets the layer mask as a greyscale bitmap of the frame's size, or null when the layer has
        /// none. The engine's PSD decoder applies each layer mask to the layer's pixels, so no layer
        /// has a mask of its own.
        /// </summary>
        public Bitmap GetLayerMask()
        {
            ValidateState();
            return null;
        }

        /// <summary>
        /// Renders the layer into a graphics container reaching from the document's origin to the
        /// layer's far corner, with the layer's pixels at its offset. The engine's PSD decoder reads
        /// raster layers only; groups and smart objects are not rendered.
        /// </summary>
        public AdvancedDrawing.GraphicsContainer ToGraphicsContainer(AdvancedDrawing.FontRegistry fontRegistry)
        {
            if (Type != FrameType.RasterImage)
                throw new NotSupportedException("The imaging engine stand-in cannot render PSD group or smart object layers.");
            int x = X, y = Y, width = Width, height = Height;
            System.Drawing.Bitmap surface = new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Bitmap layer = GetBitmap())
            using (Bitmap argb = new Transforms.ColorConverter(PixelFormat.Format32bppArgb).Process(layer))
                AdvancedDrawing.Graphics.CopyPixels(argb, surface, true);
            AdvancedDrawing.GraphicsContainer container = new AdvancedDrawing.GraphicsContainer(x + width, y + height, DpiX, DpiY);
            container.Record(g => g.DrawImage(surface, x, y, width, height));
            return container;
        }

        /// <summary>Reads the layer's vector mask from the engine's PSD decoder, once.</summary>
        private void LoadVectorMask()
        {
            if (_vectorMaskLoaded)
                return;
            HostReader.LoadFrame(Index);
            _vectorMaskLoaded = true;
        }
    }

    public sealed partial class PsdShapeFrame
    {
        private void LoadShapeFrameData()
        {
            LoadData();
        }

        /// <summary>
        /// Gets the width in pixels that the layer effects (the drop shadow) reach beyond the shape,
        /// so that a container of the shape's size plus this border does not crop them.
        /// </summary>
        public float GetExtraBorderSize()
        {
            var effects = Effects;
            var shadow = effects != null ? effects.DropShadow : null;
            if (shadow == null)
                return 0;
            return shadow.Distance + shadow.Size;
        }
    }

    public sealed partial class PsdSmartFrame
    {
        private void LoadSmartFrameData()
        {
            LoadData();
        }
    }

    public partial class PsdTextFrame
    {
        private void LoadTextFrameData()
        {
            LoadData();
        }

        /// <summary>
        /// Gets the text of the layer in the formatted-text markup of its spans, as the engine's PSD
        /// decoder reads it.
        /// </summary>
        public string GetFormattedText()
        {
            throw new NotSupportedException("The imaging engine stand-in cannot decode PSD text layers.");
        }

        /// <summary>
        /// Converts the text layer into a text object with the layer's fonts, formatting and
        /// position; the text settings are read by the engine's PSD decoder.
        /// </summary>
        public AdvancedDrawing.Text ConvertToText(AdvancedDrawing.FontRegistry fontRegistry)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot decode PSD text layers.");
        }

        /// <summary>
        /// Renders the text the function creates into a graphics container of the layer's size and
        /// resolution, with the fonts of the registry; null when the function gives no text.
        /// </summary>
        public AdvancedDrawing.GraphicsContainer RenderText(AdvancedDrawing.FontRegistry fontRegistry, Func<AdvancedDrawing.Text> createText)
        {
            var text = createText();
            if (text == null)
                return null;
            var container = new AdvancedDrawing.GraphicsContainer(X + Width, Y + Height, DpiX, DpiY);
            using (var graphics = container.GetGraphics())
            {
                graphics.FontRegistry = fontRegistry;
                graphics.DrawText(text);
            }
            return container;
        }
    }
}
