using System;
using System.IO;
using System.Web;

namespace Examples.Site
{
	/// <summary>
	/// Appends one line per upload event to App_Data/uploads.log, so a POST can be checked by hand.
	/// </summary>
	public static class UploadLog
	{
		public static void Write(HttpContext context, string line)
		{
			string path = context.Server.MapPath("~/App_Data/uploads.log");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.AppendAllText(path, DateTime.UtcNow.ToString("u") + " " + line + Environment.NewLine);
		}
	}
}
