using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using Xunit;

namespace Dalrivex.ImageUploaderFlash.Tests
{
	public class UploadTests : IDisposable
	{
		private readonly string _root = Path.Combine(Path.GetTempPath(), "flash-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}

		private HttpContext Post()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>
			{
				{ "PackageGuid", Guid.NewGuid().ToString() },
				{ "PackageIndex", "0" },
				{ "PackageCount", "1" },
				{ "PackageFileCount", "2" },
				{ "RequestCount", "1" },
				{ "RequestComplete", "1" }
			};
			HttpContext context = FlashPost.Create(_root, fields, new Dictionary<string, string> { { "File0_0", "a.jpg" }, { "File0_1", "b.jpg" } });
			// The module runs at the start of the request, before any handler.
			HttpContext.Current = context;
			typeof(UploaderModule).GetMethod("context_BeginRequest", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(new UploaderModule(), new object[] { null, EventArgs.Empty });
			HttpContext.Current = null;
			return context;
		}

		private UploadHandler Handler()
		{
			return new UploadHandler { TempDirectory = Path.Combine(_root, "cache"), DestinationFolder = Path.Combine(_root, "dest"), AutoSave = true };
		}

		[Fact]
		public void FlashPostThroughModuleAndHandlerSavesTheFilesAndRaisesTheEvents()
		{
			HttpContext context = Post();
			UploadHandler handler = Handler();
			List<string> uploaded = new List<string>();
			int allUploaded = 0;
			handler.FileUploaded += (s, e) => uploaded.Add(e.UploadedFile.ConvertedFiles[0].Name);
			handler.AllFilesUploaded += (s, e) => allUploaded++;

			handler.ProcessRequest(context);

			Assert.Equal(new[] { "a.jpg", "b.jpg" }, uploaded);
			Assert.Equal(1, allUploaded);
			Assert.Equal("content of b.jpg", File.ReadAllText(Path.Combine(_root, "dest", "b.jpg")));
		}

		[Fact]
		public void SecondPostOfTheSameNamesIsSavedUnderNumberedNames()
		{
			Handler().ProcessRequest(Post());
			Handler().ProcessRequest(Post());

			string[] saved = Directory.GetFiles(Path.Combine(_root, "dest"));
			Array.Sort(saved, StringComparer.Ordinal);
			Assert.Equal(new[] { "a.jpg", "a_2.jpg", "b.jpg", "b_2.jpg" }, Array.ConvertAll(saved, Path.GetFileName));
		}

		[Fact]
		public void PostWithoutPackageGuidIsRefused()
		{
			HttpContext context = FlashPost.Create(_root, new Dictionary<string, string> { { "RequestComplete", "1" } }, new Dictionary<string, string>());

			Assert.Throws<UploadException>(() => Handler().ProcessRequest(context));
		}
	}
}
