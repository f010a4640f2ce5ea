// Stand-in for the native imaging engine, which is not served: PDF documents are written through
// PDFsharp, a page for each frame, sized from the frame's size and resolution and holding its pixels.
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ImagingFramework
{
	/// <summary>A PDF document being written, a page for each bitmap.</summary>
	public sealed class EnginePdfDocument
	{
		private readonly PdfDocument _document = new PdfDocument();

		/// <summary>Sets the document information.</summary>
		public void SetInfo(string title, string author, string subject, string creator, string keywords)
		{
			_document.Info.Title = title ?? string.Empty;
			_document.Info.Author = author ?? string.Empty;
			_document.Info.Subject = subject ?? string.Empty;
			_document.Info.Creator = creator ?? string.Empty;
			_document.Info.Keywords = keywords ?? string.Empty;
		}

		/// <summary>Adds a page of the bitmap's size at its resolution, covered by its pixels.</summary>
		public void AddPage(EngineBitmap bitmap)
		{
			PdfPage page = _document.AddPage();
			page.Width = XUnit.FromPoint(bitmap.Width * 72.0 / bitmap.DpiX);
			page.Height = XUnit.FromPoint(bitmap.Height * 72.0 / bitmap.DpiY);
			using (MemoryStream png = new MemoryStream())
			{
				EngineDecoder.Encode(bitmap, "PNG", png, 0);
				png.Position = 0;
				using (XGraphics graphics = XGraphics.FromPdfPage(page))
				using (XImage image = XImage.FromStream(png))
					graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
			}
		}

		/// <summary>Writes the document to the stream, which stays open; a document without pages writes nothing.</summary>
		public void Save(Stream stream)
		{
			if (_document.PageCount > 0)
				_document.Save(stream, false);
		}
	}
}
