using System;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Fixes .NET bugs related to uploading and to authentication. Binary module.
    /// </summary>
    public class UploaderModule : IHttpModule
    {
        private HttpRequest _request;

        private void context_BeginRequest(object sender, EventArgs e)
        {
            // Stored so the FixCookie and UpdateCookie helpers act on this request.
            _request = HttpContext.Current.Request;

            if (string.Compare(_request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase) != 0) //fix only POST-requests
                return;

            // The filter must be installed before Form is read below, because reading Form
            // consumes the request body.
            if (string.Compare(_request.Headers["x-preprocess-required"], "true", StringComparison.OrdinalIgnoreCase) == 0)
                FileFilterStream.PreprocessRequest(_request);
            var cookies = _request.Form["__COOKIE04EFC7C1758744E1847E17ED90E00C80"];
            if (cookies != null)
                FixCookie(cookies);
        }

        private void FixCookie(string cookies)
        {
            if (string.IsNullOrEmpty(cookies))
                return;

            // Expects "name=value" pairs separated by ';'. A pair with no '=' or with more than
            // one, such as a value containing '=', is skipped.
            var arr = cookies.Split(';');

            foreach (var pair in arr)
            {
                var nameValue = pair.Split('=');
                if (nameValue.Length == 2)
                {
                    var cookieName = HttpUtility.UrlDecode(nameValue[0]);
                    var cookieValue = HttpUtility.UrlDecode(nameValue[1]);
                    // A failure on one cookie is ignored so the remaining pairs are still applied.
                    try
                    {
                        UpdateCookie(cookieName, cookieValue);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void FixCookie(string sessionValue, string authValue)
        {
            try
            {
                //fix sessionState cookie
                var sessionStateSection = (SessionStateSection)ConfigurationManager.GetSection("system.web/sessionState");

                var cookieName = sessionStateSection.CookieName;

                if (sessionValue != null)
                {
                    UpdateCookie(cookieName, sessionValue);
                }
            }
            catch (Exception)
            {
            }

            // A separate try block, so a failure with the session cookie does not skip the auth
            // cookie. A null value leaves that cookie untouched.
            try
            {
                //fix aut cookie
                var cookieName = FormsAuthentication.FormsCookieName;

                if (authValue != null)
                {
                    UpdateCookie(cookieName, authValue);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes only Request.Cookies, so later pipeline code reads the posted value; the
        /// response is not affected.
        /// </summary>
        private void UpdateCookie(string cookieName, string cookieValue)
        {
            var request = _request;
            //Try to find the specified cookie.
            var newCookie = request.Cookies.Get(cookieName);
            //If not found create a new one and add it to the apps request cookie collection.
            if (newCookie == null)
            {
                request.Cookies.Add(new HttpCookie(cookieName, cookieValue));
            }
            else
            {
                //If found simple change its value.
                newCookie.Value = cookieValue;
                request.Cookies.Set(newCookie);
            }
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Inits HTTP-module and subscribe to events.
        /// </summary>
        /// <param name="context">The <see cref="HttpApplication" /> that is running.</param>
        public void Init(HttpApplication context)
        {
            // BeginRequest runs before authentication and session state, so their cookies are
            // replaced in time.
            context.BeginRequest += context_BeginRequest;
        }
    }
}
