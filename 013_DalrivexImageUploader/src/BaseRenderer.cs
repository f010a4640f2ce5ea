/*
 * Base for objects that write a control's client-creation script, holding the owning control and
 * helpers for custom fields and cookies. Subclasses supply the namespace, class name and
 * RenderCreatingScript text that BaseControl emits.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web;
using System.Collections.Specialized;

namespace Dalrivex.ImageUploader
{
    internal abstract class BaseRenderer
    {
        private const string defaultSessionCookieName = "ASP.NET_SessionId";
        internal const string CookiesParamName = "__COOKIE04EFC7C1758744E1847E17ED90E00C80";

        private BaseControl _parentControl;

        protected abstract string ClientNamespace {get;}

        protected abstract string ClientClassName {get;}

        internal abstract string RenderCreatingScript();

        /// <summary>
        /// A renderer cannot exist without its control; ClientID and other members are read from it
        /// later.
        /// </summary>
        public BaseRenderer(BaseControl parentControl)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException("parentControl");
            }

            _parentControl = parentControl;
        }

        protected BaseControl ParentControl
        {
            get
            {
                return _parentControl;
            }
        }

        /// <summary>
        /// Appends a statement calling metadata().addCustomField on the client object named by
        /// ClientID, with name and value placed inside single quotes as given.
        /// </summary>
        protected virtual void AddCustomField(StringBuilder sb, string fieldName, string fieldValue)
        {
            sb.AppendFormat("{0}.metadata().addCustomField('{1}', '{2}');", ParentControl.ClientID, fieldName, fieldValue);
        }

        /// <summary>
        /// Merges request cookies, then response cookies, so a response cookie replaces a request
        /// cookie of the same name; empty values are skipped. The session cookie name comes from
        /// the sessionState config section, falling back to ASP.NET_SessionId when reading it
        /// throws SecurityException, and the current SessionID then overwrites any cookie under
        /// that name. With no HttpContext the result is empty.
        /// </summary>
        protected virtual NameValueCollection GetCookies()
        {
            NameValueCollection cookies = new NameValueCollection();
            HttpContext httpContext = HttpContext.Current;

            if (httpContext == null)
            {
                return cookies;
            }

            HttpCookieCollection requestCookies = httpContext.Request.Cookies;
            HttpCookieCollection responseCookies = httpContext.Response.Cookies;

            foreach (HttpCookieCollection cookieCollection in new HttpCookieCollection[] { requestCookies, responseCookies })
            {
                if (cookieCollection != null && cookieCollection.Count != 0)
                {
                    foreach (string key in cookieCollection.AllKeys)
                    {
                        HttpCookie c = cookieCollection[key];
                        if (!string.IsNullOrEmpty(c.Value))
                        {
                            cookies[key] = c.Value;
                        }
                    }
                }
            }

            string sessionCookieName = defaultSessionCookieName;

            try
            {
                sessionCookieName = ((System.Web.Configuration.SessionStateSection)System.Web.Configuration.WebConfigurationManager.GetSection("system.web/sessionState")).CookieName;
            }
            catch (System.Security.SecurityException)
            {
            }

            string sessionCookieValue = null;

            try
            {
                // Any exception while reading the session just leaves the session cookie out.
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                {
                    sessionCookieValue = HttpContext.Current.Session.SessionID;
                }
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(sessionCookieName) && !string.IsNullOrEmpty(sessionCookieValue))
            {
                cookies[sessionCookieName] = sessionCookieValue;
            }

            return cookies;
        }
    }
}
