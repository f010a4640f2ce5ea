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
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>Gets the composite image the file stores, or null when it has none.</summary>
        public Frame MergedImageFrame
        {
            get { return null; }
        }

        /// <summary>Gets the features the layers of the file use.</summary>
        public HashSet<PsdFeature> Features
        {
            get { return _features ?? (_features = new HashSet<PsdFeature>()); }
        }

        /// <summary>Reads a layer of the file; layers are read by the engine's PSD decoder.</summary>
        internal PsdFrame LoadFrame(int index)
        {
            ValidateState();
            throw new NotSupportedException("The imaging engine stand-in cannot decode PSD layers.");
        }
    }

    public partial class PsdFrame
    {
        /// <summary>Gets the reader of the layer.</summary>
        internal PsdReader HostReader
        {
            get { return (PsdReader)Reader; }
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
        /// none; the mask is read by the engine's PSD decoder.
        /// </summary>
        public Bitmap GetLayerMask()
        {
            throw new NotSupportedException("The imaging engine stand-in cannot decode PSD layer masks.");
        }

        /// <summary>
        /// Renders the layer (a group or a smart object) into a graphics container, drawing its text
        /// with the fonts of the registry; layers are rendered by the engine's PSD decoder.
        /// </summary>
        public AdvancedDrawing.GraphicsContainer ToGraphicsContainer(AdvancedDrawing.FontRegistry fontRegistry)
        {
            throw new NotSupportedException("The imaging engine stand-in cannot render PSD layers.");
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
