using System;
using System.Configuration;

namespace Dalrivex.GraphicsMill.Templates
{
	/// <summary>
	/// Points the web font sources at a font server. The appSettings key
	/// "Dalrivex.GraphicsMill.Templates.FontServerAddress" (default http://127.0.0.1:8090) replaces
	/// the scheme, host and port of every address the sources call; an empty value keeps the
	/// addresses as the sources name them.
	/// </summary>
	public static class FontSourceSettings
	{
		public const string FontServerAddressKey = "Dalrivex.GraphicsMill.Templates.FontServerAddress";

		public static string FontServerAddress { get; set; } = ConfigurationManager.AppSettings[FontServerAddressKey] ?? "http://127.0.0.1:8090";

		internal static string Address(string url)
		{
			if (string.IsNullOrEmpty(FontServerAddress))
				return url;

			var uri = new Uri(url);
			return FontServerAddress.TrimEnd('/') + uri.PathAndQuery;
		}
	}
}
