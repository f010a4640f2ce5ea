using System.Web.UI;
using System.Web.UI.Design;
using System.Web;
using System.ComponentModel.Design;

namespace Dalrivex.ImageUploader.Design
{
	/// <summary>
	/// In the designer this control only shows the standard placeholder.
	/// </summary>
	class UploadRequestDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			return CreatePlaceHolderDesignTimeHtml();
		}
	}
}
