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
    }
}
