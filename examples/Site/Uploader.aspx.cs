using System;
using System.Web.UI;
using Dalrivex.ImageUploader;

namespace Examples.Site
{
	/// <summary>
	/// The Uploader renders its client script; a POST addressed to it (PackageGuid and UploaderID)
	/// is saved to App_Data/Uploaded and each event is written to App_Data/uploads.log.
	/// </summary>
	public class UploaderPage : Page
	{
		protected void Uploader1_FileUploaded(object sender, FileUploadedEventArgs e)
		{
			UploadLog.Write(Context, "Uploader FileUploaded " + e.UploadedFile.SourceName);
		}

		protected void Uploader1_AllFilesUploaded(object sender, AllFilesUploadedEventArgs e)
		{
			UploadLog.Write(Context, "Uploader AllFilesUploaded " + e.Packages.Length + " package(s)");
		}
	}
}
