/*
 * Builds absolute URLs from a configured application URL or, if none is set, from the current
 * request.
 */
using System;
using System.Web;

namespace Dalrivex.DesignEditor.Code
{
	public class UrlUtil
	{
		public static string GetApplicationUrl(string configAppUrl, HttpContext httpContext = null)
		{
			if (!string.IsNullOrWhiteSpace(configAppUrl))
			{
				return configAppUrl;
			}
			httpContext = httpContext ?? HttpContext.Current;
			if (httpContext == null)
			{
				return null;
			}
			var uri = httpContext.Request.Url;
			var authority = uri.GetLeftPart(UriPartial.Authority);

			return uri.AbsoluteUri.Substring(0, authority.Length) + uri.AbsoluteUri.Substring(authority.Length).Replace(uri.PathAndQuery, HttpRuntime.AppDomainAppVirtualPath).TrimEnd('/');
		}

		public static string GetUrlWithoutQuery(Uri fullUrl)
		{
			return string.Format("{0}{1}{2}{3}", fullUrl.Scheme, Uri.SchemeDelimiter, fullUrl.Authority, fullUrl.AbsolutePath);
		}

		public static string GetFullUrl(string configAppUrl, string relativeUrl)
		{
			// Trimming leading slashes leaves a single slash between the base and the relative
			// part.
			return string.Format("{0}/{1}", GetApplicationUrl(configAppUrl), relativeUrl.TrimStart(new char[] { '/' }));
		}
	}
}
