using System.Web.UI;

namespace Dalrivex.ImageUploader.Design
{
	/// <summary>
	/// Design-time rendering helper. It currently returns empty markup.
	/// </summary>
	class UploaderDesignRenderer
	{		
		private Uploader _uploader;

		public UploaderDesignRenderer(Uploader uploader)
		{
			_uploader = uploader;
		}

		private string	GetResourceUrl(string name)
		{
			// Needs a page. The resource name is prefixed with the design resources namespace.
			return _uploader.Page.ClientScript.GetWebResourceUrl(GetType(),
				"Dalrivex.ImageUploader.Resources.Design."+name);
		}

		internal string GetDesignTimeHtml()
		{
			return string.Empty;
		}

	}
}
