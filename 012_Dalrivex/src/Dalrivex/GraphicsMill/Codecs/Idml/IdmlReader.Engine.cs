using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs.Ai;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public sealed partial class IdmlReader
    {
        public unsafe IdmlReader(string fileName, FontRegistry fontRegistry, float dpiX, float dpiY, bool resolveLinksFromFileLocation, ColorBitDepth colorBitDepth)
            : base("IdmlReader")
        {
            Init(fontRegistry, resolveLinksFromFileLocation, colorBitDepth);
            SetupInternalDecoder(ImagingHelper.NewDecoder("IDML"), fileName);
        }

        public unsafe IdmlReader(Stream stream, FontRegistry fontRegistry, float dpiX, float dpiY, ColorBitDepth colorBitDepth)
            : base("IdmlReader")
        {
            Init(fontRegistry, false, colorBitDepth);
            SetupInternalDecoder(ImagingHelper.NewDecoder("IDML"), stream);
        }

        private void Init(FontRegistry fontRegistry, bool resolveLinksFromFileLocation, ColorBitDepth colorBitDepth)
        {
            if (fontRegistry == null)
                throw new ArgumentNullException("fontRegistry");
            _fontRegistry = fontRegistry;
            _resolveLinksFromFileLocation = resolveLinksFromFileLocation;
            _colorBitDepth = colorBitDepth;
            _handles = new Dictionary<IntPtr, object>();
        }

        /// <summary>Reads the spreads, layers and stories from the engine's IDML decoder, once.</summary>
        private void LoadSpreads()
        {
            if (_spreads != null)
                return;
            ValidateState();
            throw new NotSupportedException("The imaging engine stand-in cannot decode IDML documents.");
        }

        /// <summary>Hands the resolve callbacks to the engine's decoder, once.</summary>
        private unsafe void InitCallbacks()
        {
            if (_nativeUnknownImageReadDelegate == null)
                _nativeUnknownImageReadDelegate = new NativeUnknownImageReadDelegate(NativeUnknownImageReadCallback);
            if (_nativeResolveStreamDelegate == null)
                _nativeResolveStreamDelegate = new NativeResolveStreamDelegate(NativeResolveStreamCallback);
        }
    }
}

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>A read-only .NET stream over a COM stream of the engine.</summary>
    internal sealed class ComToNetStreamAdapter : Stream
    {
        private readonly Stream _stream;

        public ComToNetStreamAdapter(IntPtr comStream)
        {
            _stream = ATL.ComStreams.FromPointer(comStream);
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return _stream.CanSeek; } }

        public override bool CanWrite { get { return false; } }

        public override long Length { get { return _stream.Length; } }

        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
