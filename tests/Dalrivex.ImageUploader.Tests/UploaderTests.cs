using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit;

namespace Dalrivex.ImageUploader.Tests
{
	public class UploaderTests : IDisposable
	{
		private readonly string _root = Path.Combine(Path.GetTempPath(), "uploader-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}

		private int Post(string uploaderId)
		{
			Page page = new Page();
			Uploader uploader = new Uploader { ID = "Uploader1", AutoSave = true, DestinationFolder = Path.Combine(_root, "dest"), TempDirectory = Path.Combine(_root, "cache") };
			int uploaded = 0;
			uploader.FileUploaded += (s, e) => uploaded++;
			page.Controls.Add(uploader);
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields[PostFields.PackageGuid] = Guid.NewGuid().ToString();
			fields[PostFields.PackageIndex] = "0";
			fields[PostFields.PackageCount] = "1";
			fields[PostFields.PackageFileCount] = "1";
			fields[PostFields.RequestCount] = "1";
			fields[PostFields.RequestComplete] = "1";
			fields["UploaderID"] = uploaderId;
			Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>();
			files["File0_0"] = new KeyValuePair<string, byte[]>("a.txt", new byte[] { 65 });
			page.ProcessRequest(MultipartRequest.Post(_root, fields, files));
			return uploaded;
		}

		[Fact]
		public void PageRendersTheUploaderCreatingScript()
		{
			StringWriter output = new StringWriter();
			Page page = new Page();
			page.Controls.Add(new Uploader { ID = "Uploader1" });

			HttpContext context = new HttpContext(new SimpleWorkerRequest("/", _root, "Upload.aspx", "", output));
			page.ProcessRequest(context);
			context.Response.Flush();

			Assert.Contains("var Uploader1 = Dalrivex.ImageUploader.uploader({ id: 'Uploader1' });", output.ToString());
			Assert.Contains("uploadSettings: { actionUrl: '.'}", output.ToString());
		}

		[Fact]
		public void InstallationProgressSendsAFalseSettingAsAScriptBoolean()
		{
			StringWriter output = new StringWriter();
			Page page = new Page();
			page.Controls.Add(new Uploader { ID = "Uploader1" });
			page.Controls.Add(new InstallationProgress { TargetControlID = "Uploader1", ShowDownloadingScreen = false });

			HttpContext context = new HttpContext(new SimpleWorkerRequest("/", _root, "Upload.aspx", "", output));
			page.ProcessRequest(context);
			context.Response.Flush();

			Assert.Contains("ip.showDownloadingScreen(false);", output.ToString());
		}

		[Fact]
		public void PostForThisUploaderIsSaved()
		{
			Assert.Equal(1, Post("Uploader1"));
			Assert.True(File.Exists(Path.Combine(_root, "dest", "a.txt")));
		}

		[Fact]
		public void PostForAnotherUploaderSavesNothing()
		{
			Assert.Equal(0, Post("Uploader2"));
			Assert.False(Directory.Exists(Path.Combine(_root, "dest")));
		}
	}
}
