using System.Text;
using System.Web;
using System.IO;
using System.Web.Hosting;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
	/// <summary>
	/// Virtual file that supplies the web service directive for the canvas service.
	/// </summary>
	internal class CanvasServiceVirtualFile : VirtualFile {

		public CanvasServiceVirtualFile(string virtualPath)
			: base(virtualPath) {
		}

		/// <summary>
		/// Returns the one-line directive that binds the virtual path to the CanvasService class; a
		/// new stream each call, owned by the caller.
		/// </summary>
		public override Stream Open() {
			const string scr = "<%@ WebService Class=\"Dalrivex.GraphicsMill.AjaxControls.VectorObjects.CanvasService\" %>";
			byte[] content = Encoding.UTF8.GetBytes(scr);
			return new MemoryStream(content);
		}
	}
}
