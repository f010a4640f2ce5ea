using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace Dalrivex.ImageUploaderFlash.Tests
{
	/// <summary>
	/// A multipart POST as the Flash client sends it: file parts carry "filenam_" instead of
	/// "filename" and the request asks for preprocessing with the x-preprocess-required header.
	/// </summary>
	internal sealed class FlashPost : SimpleWorkerRequest
	{
		private const string Boundary = "----flashboundary";
		private readonly byte[] _body;

		private FlashPost(string appPath, byte[] body)
			: base("/", appPath, "Upload.aspx", "", new StringWriter())
		{
			_body = body;
		}

		public static HttpContext Create(string appPath, IDictionary<string, string> fields, IDictionary<string, string> files)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> f in fields)
				sb.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
			foreach (KeyValuePair<string, string> f in files)
				sb.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"; filenam_=\"" + f.Value + "\"\r\nContent-Type: application/octet-stream\r\n\r\ncontent of " + f.Value + "\r\n");
			sb.Append("--" + Boundary + "--\r\n");
			return new HttpContext(new FlashPost(appPath, Encoding.ASCII.GetBytes(sb.ToString())));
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

		public override string GetUnknownRequestHeader(string name)
		{
			return string.Equals(name, "x-preprocess-required", StringComparison.OrdinalIgnoreCase) ? "true" : null;
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			return new[] { new[] { "x-preprocess-required", "true" } };
		}

		public override byte[] GetPreloadedEntityBody() { return _body; }

		public override int GetPreloadedEntityBodyLength() { return _body.Length; }

		public override int GetTotalEntityBodyLength() { return _body.Length; }

		public override bool IsEntireEntityBodyIsPreloaded() { return true; }

		public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
	}
}
