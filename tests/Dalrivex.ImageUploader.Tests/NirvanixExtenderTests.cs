using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Dalrivex.ImageUploader.Nirvanix;
using Xunit;

namespace Dalrivex.ImageUploader.Tests
{
	public class NirvanixExtenderTests
	{
		/// <summary>
		/// Renders a page with the extender against a local server that answers each path with the given XML.
		/// </summary>
		private static string Render(Dictionary<string, string> answers, List<string> requests)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				Task.Run(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context;
						try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
						requests.Add(context.Request.Url.PathAndQuery);
						byte[] body = Encoding.UTF8.GetBytes(answers[context.Request.Url.AbsolutePath]);
						context.Response.ContentType = "text/xml";
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				});

				StringWriter output = new StringWriter();
				Page page = new Page();
				page.Controls.Add(new Uploader { ID = "Uploader1" });
				page.Controls.Add(new NirvanixExtender { ID = "Nx", TargetControlID = "Uploader1", AppKey = "app", Username = "user", Password = "p&w", DestFolderPath = "/up loads", ServiceUrl = "http://127.0.0.1:" + port + "/" });
				HttpContext httpContext = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "Upload.aspx", "", output));
				page.ProcessRequest(httpContext);
				httpContext.Response.Flush();
				return output.ToString();
			}
		}

		[Fact]
		public void LoginTokenBuysAnUploadTokenThatTheScriptCarries()
		{
			List<string> requests = new List<string>();
			string page = Render(new Dictionary<string, string>
			{
				{ "/ws/Authentication/Login.ashx", "<Response><ResponseCode>0</ResponseCode><SessionToken>s+1</SessionToken></Response>" },
				{ "/ws/IMFS/GetStorageNodeExtended.ashx", "<Response><ResponseCode>0</ResponseCode><GetStorageNode><UploadHost>node1.local</UploadHost><UploadToken>t-42</UploadToken></GetStorageNode></Response>" }
			}, requests);

			Assert.Contains("nx.uploadHost('node1.local');nx.uploadToken('t-42');nx.destFolderPath('/up loads');", page);
			Assert.Contains("password=p%26w", requests[0]);
			Assert.Contains("sessionToken=s%2b1", requests[1]);
			Assert.Contains("ipRestricted=false", requests[1]);
		}

		[Fact]
		public void RefusedLoginStopsTheRenderWithItsCode()
		{
			Exception error = Assert.ThrowsAny<Exception>(() => Render(new Dictionary<string, string>
			{
				{ "/ws/Authentication/Login.ashx", "<Response><ResponseCode>65004</ResponseCode></Response>" }
			}, new List<string>()));

			while (!(error is NirvanixException) && error.InnerException != null)
				error = error.InnerException;
			Assert.IsType<NirvanixException>(error);
			Assert.Contains("InvalidAppKey", error.Message);
		}
	}
}
