using System;
using System.Web.UI;
using Dalrivex.ImageUploaderFlash;

namespace Examples.Site
{
	/// <summary>
	/// The Flash uploader posts to this page; UploaderModule prepares the request and the
	/// UploadRequest control saves the files to App_Data/FlashUploaded.
	/// </summary>
	public class FlashUploaderPage : Page
	{
		protected void UploadRequest1_FileUploaded(object sender, FileUploadedEventArgs e)
		{
			foreach (ConvertedFile file in e.UploadedFile.ConvertedFiles)
				UploadLog.Write(Context, "Flash FileUploaded " + file.Name);
		}

		protected void UploadRequest1_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
		{
			UploadLog.Write(Context, "Flash AllFilesUploaded " + e.Packages.Length + " package(s)");
		}
	}
}
