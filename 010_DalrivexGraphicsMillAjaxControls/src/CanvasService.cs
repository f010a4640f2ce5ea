using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Services;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Web.Hosting;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
	/// <summary>
	/// Script-callable service: each method rebuilds a fresh object from the posted state,
	/// re-renders it at the given dpi and zoom and returns its new state as JSON.
	/// </summary>
	[WebService(Namespace = "Dalrivex.GraphicsMill.AjaxControls.VectorObjects")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	[ScriptService]
	public class CanvasService : WebService {
		private static bool _isServiceRegistered;

		[WebMethod]
		[ScriptMethod(ResponseFormat = ResponseFormat.Json)]
		public TextVObjectData UpdateTextVObject(TextVObjectData vod, float dpi, float zoom) {
			// A new object per call keeps no state between requests; all state comes from vod.
			TextVObject v = new TextVObject();
			vod.ApplyState(v);
			v.Update(dpi, zoom);
			return new TextVObjectData(v);
		}

		[WebMethod]
		[ScriptMethod(ResponseFormat = ResponseFormat.Json)]
		public PsdTextVObjectData UpdatePsdTextVObject(PsdTextVObjectData vod, float dpi, float zoom) {
			PsdTextVObject v = new PsdTextVObject();
			vod.ApplyState(v);
			v.Update(dpi, zoom);
			return new PsdTextVObjectData(v);
		}

		[WebMethod]
		[ScriptMethod(ResponseFormat = ResponseFormat.Json)]
		public ImageVObjectData UpdateImageVObject(ImageVObjectData vod, float dpi, float zoom, bool previewColorManagementEnabled)
        {
			ImageVObject v = new ImageVObject();
			vod.ApplyState(v);
            v.Update(dpi, zoom, previewColorManagementEnabled);
			return new ImageVObjectData(v);
		}

		/// <summary>
		/// Registers the virtual path provider for the canvas service.
		/// </summary>
		internal static void RegisterServiceProvider(string serviceName) {
			// Registers once per process. The provider is registered through the public hosting
			// API; outside a web host there is nothing to register with, and the next call tries
			// again.
			if (!_isServiceRegistered) {
				CanvasServicePathProvider provider = new CanvasServicePathProvider(serviceName + ".ASMX");
				if (!HostingEnvironment.IsHosted)
					return;

				HostingEnvironment.RegisterVirtualPathProvider(provider);

				_isServiceRegistered = true;
			}
		}
	}
}
