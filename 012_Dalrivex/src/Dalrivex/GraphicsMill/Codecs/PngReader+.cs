/*
 * Adds PNG-reader members for cloning, for a CRC-skip flag whose accessors run between Lock and
 * Unlock, and for loading frames by index.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed partial class PngReader : FormatReader
	{
        /// <include file='Codecs/PngReader.xml' path='Class/Member[@name="Clone"]/*' />
        public override sealed object Clone()
        {
            return new PngReader();
        }

		/// <include file='Codecs/PngReader.xml' path='Class/Member[@name="SkipCrcCheck"]/*' />
		public bool SkipCrcCheck
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { Lock(); bool lRes; try { ; lRes = _SkipCrcCheck; } finally { Unlock(); } return lRes; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { Lock(); try { ; _SkipCrcCheck = value; } finally { Unlock(); } }
		}

		protected internal override sealed IFrame OnFrameLoad(int index)
		{
			// Builds a new PngFrame on every call and hands it this reader and the requested
			// index.
			return new PngFrame(this, index);
		}
	}
}
