using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Xunit;

namespace Dalrivex.ImageUploader.Tests
{
	public class UploadHandlerTests : IDisposable
	{
		private readonly string _root = Path.Combine(Path.GetTempPath(), "uploader-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}

		private static Dictionary<string, string> PackageFields(int fileCount)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields[PostFields.PackageGuid] = Guid.NewGuid().ToString();
			fields[PostFields.PackageIndex] = "0";
			fields[PostFields.PackageCount] = "1";
			fields[PostFields.PackageFileCount] = fileCount.ToString();
			fields[PostFields.RequestCount] = "1";
			fields[PostFields.RequestComplete] = "1";
			for (int i = 0; i < fileCount; i++)
			{
				fields[string.Format(PostFields.SourceName, i)] = "photo" + i + ".jpg";
				fields[string.Format(PostFields.SourceSize, i)] = "5";
				fields[string.Format(PostFields.FileMode, 0, i)] = "SourceFile";
			}
			return fields;
		}

		private static Dictionary<string, KeyValuePair<string, byte[]>> Files(int fileCount)
		{
			Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>();
			for (int i = 0; i < fileCount; i++)
				files[string.Format(PostFields.File, 0, i)] = new KeyValuePair<string, byte[]>("photo" + i + ".jpg", Encoding.ASCII.GetBytes("data" + i));
			return files;
		}

		private UploadHandler Handler()
		{
			return new UploadHandler
			{
				TempDirectory = Path.Combine(_root, "cache"),
				DestinationFolder = Path.Combine(_root, "dest"),
				AutoSave = true
			};
		}

		[Fact]
		public void PackageOfTwoFilesIsSavedAndRaisesTheEvents()
		{
			UploadHandler handler = Handler();
			List<string> uploaded = new List<string>();
			int allUploaded = 0;
			handler.FileUploaded += (s, e) => uploaded.Add(e.UploadedFile.SourceName);
			handler.AllFilesUploaded += (s, e) => allUploaded++;

			handler.ProcessRequest(MultipartRequest.Post(_root, PackageFields(2), Files(2)));

			Assert.Equal(new[] { "photo0.jpg", "photo1.jpg" }, uploaded);
			Assert.Equal(1, allUploaded);
			Assert.Equal("data1", File.ReadAllText(Path.Combine(_root, "dest", "photo1.jpg")));
		}

		[Fact]
		public void FileOfTheSameNameIsSavedUnderANumberedName()
		{
			Directory.CreateDirectory(Path.Combine(_root, "dest"));
			File.WriteAllText(Path.Combine(_root, "dest", "photo0.jpg"), "old");

			Handler().ProcessRequest(MultipartRequest.Post(_root, PackageFields(1), Files(1)));

			Assert.Equal("old", File.ReadAllText(Path.Combine(_root, "dest", "photo0.jpg")));
			Assert.Equal("data0", File.ReadAllText(Path.Combine(_root, "dest", "photo0_2.jpg")));
		}

		[Fact]
		public void ChunkedFileSentAgainIsStoredOnce()
		{
			Dictionary<string, string> fields = PackageFields(1);
			fields[PostFields.RequestCount] = "4";
			fields[string.Format(PostFields.FileChunkCount, 0, 0)] = "2";
			UploadHandler handler = Handler();
			foreach (string chunk in new[] { "a", "b", "a", "b" })
			{
				fields[string.Format(PostFields.FileChunkIndex, 0, 0)] = chunk == "a" ? "0" : "1";
				Dictionary<string, KeyValuePair<string, byte[]>> files = new Dictionary<string, KeyValuePair<string, byte[]>>();
				files[string.Format(PostFields.File, 0, 0)] = new KeyValuePair<string, byte[]>("photo0.jpg", Encoding.ASCII.GetBytes(chunk));
				handler.ProcessRequest(MultipartRequest.Post(_root, fields, files));
			}

			Assert.Equal("ab", File.ReadAllText(Path.Combine(_root, "dest", "photo0.jpg")));
		}

		[Fact]
		public void PostWithoutRequestCompleteIsRefused()
		{
			UploadHandler handler = Handler();
			handler.EnableRequestValidation = true;
			Dictionary<string, string> fields = PackageFields(1);
			fields.Remove(PostFields.RequestComplete);

			Assert.Throws<UploadException>(() => handler.ProcessRequest(MultipartRequest.Post(_root, fields, Files(1))));
			Assert.False(Directory.Exists(Path.Combine(_root, "dest")));
		}

		[Fact]
		public void FileNamePointingOutsideTheDestinationIsRefused()
		{
			Dictionary<string, string> fields = PackageFields(1);
			fields[string.Format(PostFields.FileName, 0, 0)] = "../escape.jpg";

			Assert.Throws<UploadException>(() => Handler().ProcessRequest(MultipartRequest.Post(_root, fields, Files(1))));
			Assert.False(File.Exists(Path.Combine(_root, "escape.jpg")));
		}
	}
}
