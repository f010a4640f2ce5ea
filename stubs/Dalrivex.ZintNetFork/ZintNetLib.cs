// Stand-in for the Dalrivex.ZintNetFork package (a fork of the ZintNet barcode library), which is not served: the symbol settings and the encode/measure/draw calls.
using System;
using System.Drawing;
using Dalrivex.ZintNetFork;

namespace ZintNet
{
    /// <summary>
    /// Holds the settings of one symbol; CreateBarcode encodes the content, then SymbolSize and
    /// DrawBarcode measure and draw it. This build has no symbology encoder: CreateBarcode refuses
    /// every symbology with a <see cref="ZintNetDLLException"/> whose inner exception tells why.
    /// </summary>
    public class ZintNetLib : IDisposable
    {
        private bool _encoded;

        public EncodingMode EncodingMode { get; set; }

        public float Multiplier { get; set; } = 1;

        public Color BarcodeColor { get; set; } = Color.Black;

        public Color BarcodeTextColor { get; set; } = Color.Black;

        public bool TextVisible { get; set; } = true;

        public TextAlignment TextAlignment { get; set; }

        public TextPosition TextPosition { get; set; }

        public float ElementXDimension { get; set; }

        public int DatabarExpandedSegments { get; set; }

        public void CreateBarcode(Symbology symbology, string content)
        {
            if (content == null)
                throw new ZintNetDLLException("No data to encode.", new ArgumentNullException(nameof(content)));

            _encoded = false;
            throw new ZintNetDLLException("Unable to encode the symbol.", new SymbologyNotSupportedException(symbology));
        }

        public Size SymbolSize(Graphics graphics)
        {
            EnsureEncoded();
            return Size.Empty;
        }

        public void DrawBarcode(Graphics graphics, Point location)
        {
            EnsureEncoded();
        }

        public void Dispose()
        {
            _encoded = false;
        }

        private void EnsureEncoded()
        {
            if (!_encoded)
                throw new ZintNetDLLException("No symbol has been created.");
        }
    }
}
