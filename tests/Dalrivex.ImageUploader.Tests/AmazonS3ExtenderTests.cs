using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Dalrivex.ImageUploader.AmazonS3;
using Xunit;

namespace Dalrivex.ImageUploader.Tests
{
	public class AmazonS3ExtenderTests
	{
		private static string Render(AmazonS3Extender extender)
		{
			StringWriter output = new StringWriter();
			Page page = new Page();
			page.Controls.Add(new Uploader { ID = "Uploader1" });
			extender.ID = "S3";
			extender.TargetControlID = "Uploader1";
			page.Controls.Add(extender);
			HttpContext context = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Upload.aspx", "", output));
			page.ProcessRequest(context);
			context.Response.Flush();
			return output.ToString();
		}

		private static byte[] Hmac(byte[] key, string data)
		{
			using (HMACSHA256 hmac = new HMACSHA256(key))
				return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
		}

		[Fact]
		public void ConverterGetsASignedPolicyLimitingKeyPrefixAndMaximumSize()
		{
			AmazonS3Extender extender = new AmazonS3Extender { AWSAccessKeyId = "AKID", SecretAccessKey = "secret", Bucket = "photos-bucket", Region = "eu-west-1" };
			extender.Files.Add(new FileSettings { Acl = "public-read", Key = "photos/${filename}", MaxFileSize = 1000 });

			Match converter = Regex.Match(Render(extender), "policy:'([^']*)', signature:'([^']*)'");

			Assert.True(converter.Success);
			string policy = Encoding.UTF8.GetString(Convert.FromBase64String(converter.Groups[1].Value));
			Assert.Contains("[\"starts-with\", \"$key\", \"photos/\"]", policy);
			Assert.Contains("[\"content-length-range\", 0, 1000]", policy);
			Assert.Contains("{\"x-amz-credential\":\"AKID/" + DateTime.Now.ToString("yyyyMMdd") + "/eu-west-1/s3/aws4_request\"}", policy);
			byte[] key = Hmac(Hmac(Hmac(Hmac(Encoding.UTF8.GetBytes("AWS4secret"), DateTime.Now.ToString("yyyyMMdd")), "eu-west-1"), "s3"), "aws4_request");
			Assert.Equal(BitConverter.ToString(Hmac(key, converter.Groups[1].Value)).Replace("-", "").ToLowerInvariant(), converter.Groups[2].Value);
		}

		[Fact]
		public void ExtenderWithoutSecretKeyIsRefused()
		{
			Exception error = Assert.ThrowsAny<Exception>(() => Render(new AmazonS3Extender { AWSAccessKeyId = "AKID", Bucket = "photos-bucket" }));

			while (error.InnerException != null)
				error = error.InnerException;
			Assert.IsType<InvalidOperationException>(error);
			Assert.Contains("SecretAccessKey", error.Message);
		}
	}
}
