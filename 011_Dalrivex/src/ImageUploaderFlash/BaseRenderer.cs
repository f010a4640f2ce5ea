/*
 * Base for renderers that write the client script creating a control for a BaseControl: subclasses
 * supply the client namespace, class name and creation script, and this class keeps the owning
 * control plus two helpers, one emitting custom metadata field statements and one collecting
 * cookies and the session id into a single name-to-value list.
 */
using System;
using System.Collections.Specialized;
using System.Security;
using System.Text;
using System.Web;
using System.Web.Configuration;

namespace Dalrivex.ImageUploaderFlash
{
    internal abstract class BaseRenderer
    {
        private const string defaultSessionCookieName = "ASP.NET_SessionId";

        internal const string CookiesParamName = "__COOKIE04EFC7C1758744E1847E17ED90E00C80";

        private BaseControl _parentControl;

        protected abstract string ClientNamespace { get; }
        protected abstract string ClientClassName { get; }

        internal abstract string RenderCreatingScript();

        public BaseRenderer(BaseControl parentControl)
        {
            if (parentControl == null) 
                throw new ArgumentNullException("parentControl");
            _parentControl = parentControl;
        }

        protected BaseControl ParentControl { get { return _parentControl; } }


        /// <summary>
        /// For ClientID "Uploader1", name "a" and value "b" this appends
        /// Uploader1.metadata().addCustomField('a', 'b'); to sb.
        /// </summary>
        protected virtual void AddCustomField(StringBuilder sb, string fieldName, string fieldValue)
        {
            sb.AppendFormat("{0}.metadata().addCustomField('{1}', '{2}');", ParentControl.ClientID, fieldName, fieldValue);
        }

        /// <summary>
        /// Outside a request context the result is empty. Response cookies are read after request
        /// cookies, so a name present in both ends with the response value; cookies with null or
        /// empty values are skipped.
        /// </summary>
        protected virtual NameValueCollection GetCookies()
        {
            NameValueCollection list = new NameValueCollection();

            HttpContext current = HttpContext.Current;

            if (current == null)
                return list;

            HttpCookieCollection c1 = current.Request.Cookies;
            HttpCookieCollection c2 = current.Response.Cookies;

            foreach (HttpCookieCollection cookieCollection in new HttpCookieCollection[] {c1, c2})
            {
                if (cookieCollection != null && cookieCollection.Count > 0)
                {
                    foreach (string cookieName in cookieCollection.AllKeys)
                    {
                        HttpCookie cookie = cookieCollection[cookieName];
                        if (!String.IsNullOrEmpty(cookie.Value))
                        {
                            list[cookieName] = cookie.Value;
                        }
                    }
                }
            }
            
            string sessionCookieName = defaultSessionCookieName;

            // Falls back to the default cookie name when reading the sessionState configuration
            // section is refused under restricted permissions.
            try
            {
                sessionCookieName = ((SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState")).CookieName;
            } catch(SecurityException)
            {
            }

            string sessionId = null;

            try
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                    sessionId = HttpContext.Current.Session.SessionID;
            }
            catch (Exception)
            {
                
            }

            // Added last, so the session id replaces any cookie of the same name; nothing is added
            // when there is no session or the configured name is empty.
            if (!String.IsNullOrEmpty(sessionCookieName) && !String.IsNullOrEmpty(sessionId))
                list[sessionCookieName] = sessionId;

            return list;
        }
    }
}
