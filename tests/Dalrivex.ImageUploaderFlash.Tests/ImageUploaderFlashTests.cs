using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit;

namespace Dalrivex.ImageUploaderFlash.Tests
{
	public class ImageUploaderFlashTests
	{
		private static string Render(ImageUploaderFlash uploader)
		{
			StringWriter output = new StringWriter();
			Page page = new Page();
			page.Controls.Add(uploader);
			HttpContext context = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Upload.aspx", "", output));
			page.ProcessRequest(context);
			context.Response.Flush();
			return output.ToString();
		}

		[Fact]
		public void PageRendersTheCreatingScriptWithTheSettings()
		{
			ImageUploaderFlash uploader = new ImageUploaderFlash { ID = "Flash1" };
			uploader.UploadSettings.ActionUrl = "upload.aspx";

			string html = Render(uploader);

			Assert.Contains("var Flash1 = Dalrivex.ImageUploaderFlash.imageUploaderFlash({ id: 'Flash1' });", html);
			Assert.Contains("uploadSettings: { actionUrl: 'upload.aspx'}", html);
			Assert.DoesNotContain(".language.", html);
		}

		[Fact]
		public void ALanguageSelectsItsClientLanguageSet()
		{
			string html = Render(new ImageUploaderFlash { ID = "Flash1", Language = Language.German });

			Assert.Contains("Flash1.set(Dalrivex.ImageUploaderFlash.language.de);", html);
		}

		[Fact]
		public void RestrictionsAreWrittenInTheirClientTypesOnlyWhereChanged()
		{
			ImageUploaderFlash uploader = new ImageUploaderFlash { ID = "Flash1" };
			uploader.Restrictions.FileMask = "['*.jpg;*.png']";
			uploader.Restrictions.MaxFileSize = 1048576;
			uploader.Restrictions.MaxFileCount = 5;
			uploader.Restrictions.DeniedFileMask = "*.exe;it's";

			string html = Render(uploader);

			Assert.Contains("restrictions: { deniedFileMask: '*.exe;it\\'s', fileMask: ['*.jpg;*.png'], maxFileCount: 5, maxFileSize: '1048576'}", html);
		}
	}
}
