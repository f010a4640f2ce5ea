using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace Dalrivex.ImageUploader.Tests
{
	/// <summary>
	/// A multipart/form-data POST as the upload client sends it, served to HttpContext through a
	/// worker request.
	/// </summary>
	internal sealed class MultipartRequest : SimpleWorkerRequest
	{
		private const string Boundary = "----uploaderboundary";
		private readonly byte[] _body;

		private MultipartRequest(string appPath, byte[] body)
			: base("/", appPath, "Upload.aspx", "", new StringWriter())
		{
			_body = body;
		}

		public static HttpContext Post(string appPath, IDictionary<string, string> fields, IDictionary<string, KeyValuePair<string, byte[]>> files)
		{
			MemoryStream ms = new MemoryStream();
			foreach (KeyValuePair<string, string> f in fields)
				Write(ms, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
			foreach (KeyValuePair<string, KeyValuePair<string, byte[]>> f in files)
			{
				Write(ms, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Value.Key + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
				ms.Write(f.Value.Value, 0, f.Value.Value.Length);
				Write(ms, "\r\n");
			}
			Write(ms, "--" + Boundary + "--\r\n");
			return new HttpContext(new MultipartRequest(appPath, ms.ToArray()));
		}

		private static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}

		public override string GetHttpVerbName() { return "POST"; }

		public override string GetKnownRequestHeader(int index)
		{
			if (index == HeaderContentType)
				return "multipart/form-data; boundary=" + Boundary;
			if (index == HeaderContentLength)
				return _body.Length.ToString();
			return base.GetKnownRequestHeader(index);
		}

		public override byte[] GetPreloadedEntityBody() { return _body; }

		public override int GetPreloadedEntityBodyLength() { return _body.Length; }

		public override int GetTotalEntityBodyLength() { return _body.Length; }

		public override bool IsEntireEntityBodyIsPreloaded() { return true; }

		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
	}
}
