/*
 * Adds PDF-writer members for cloning, for creating empty PdfFrame objects and for a
 * printing-enabled flag. The flag is stored in m_bIsPrintingEnabled and reached through the
 * internal _IsPrintingEnabled accessor. The public property wraps that accessor between Lock and
 * Unlock. Encoder-option import and export read and write the accessor directly, after the base
 * class has handled its own options.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.Codecs
{
	public sealed partial class PdfWriter : FormatWriter
	{
        /// <include file='Codecs/PdfWriter.xml' path='Class/Member[@name="Clone"]/*' />
        public override sealed object Clone()
        {
            // Builds a new writer with the parameterless constructor, so this writer's flag value
            // is not carried over.
            return new PdfWriter();
        }

		/// <include file='Codecs/PdfWriter.xml' path='Class/Member[@name="GetEmptyFrame"]/*' />
		public override sealed IFrame GetEmptyFrame()
		{
            return new PdfFrame();
		}

		/// <include file='Codecs/PdfWriter.xml' path='Class/Member[@name="IsPrintingEnabled"]/*' />
		public bool IsPrintingEnabled
		{
			// The U1 attributes give the bool a one-byte representation wherever it is marshalled.
			[param: MarshalAs(UnmanagedType.U1)]
			set { Lock(); try { ; _IsPrintingEnabled = value; } finally { Unlock(); } }
			[return: MarshalAs(UnmanagedType.U1)]
			get { Lock(); bool lRes; try { ; lRes = _IsPrintingEnabled; } finally { Unlock(); } return lRes; }
		}

		protected internal override sealed void OnImportEncoderOptions(IEncoderOptions options)
		{
			base.OnImportEncoderOptions(options);
				
			// A direct cast, so options of any other type throw InvalidCastException.
			PdfEncoderOptions pdfOptions = (PdfEncoderOptions)options;

			_IsPrintingEnabled = pdfOptions.IsPrintingEnabled;
		}

		protected internal override sealed void OnExportEncoderOptions(IEncoderOptions options)
		{
			base.OnExportEncoderOptions(options);
				
			PdfEncoderOptions pdfOptions = (PdfEncoderOptions)options;

			pdfOptions.IsPrintingEnabled = _IsPrintingEnabled;
		}

		internal bool _IsPrintingEnabled
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_bIsPrintingEnabled = value; }
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_bIsPrintingEnabled; }
		}
	}
}
