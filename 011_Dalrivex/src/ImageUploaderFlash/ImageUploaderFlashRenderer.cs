/*
 * Produces the client-side start-up script for the uploader control as one self-invoking
 * JavaScript function. The function optionally sets the debug mode and level, then creates a
 * client object stored in a variable named after the control's ClientID. It then applies the
 * language and the control's JSON settings, and finally passes the request cookies as a custom
 * field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Collections.Specialized;

namespace Dalrivex.ImageUploaderFlash
{
    internal class ImageUploaderFlashRenderer : BaseRenderer
    {
        ImageUploaderFlash _uploader;

        public ImageUploaderFlashRenderer(ImageUploaderFlash uploader)
            : base(uploader)
        {
            _uploader = uploader;
        }

        protected override string ClientClassName
        {
            get
            {
                return "imageUploaderFlash";
            }
        }

        protected override string ClientNamespace
        {
            get
            {
                return "Dalrivex.ImageUploaderFlash";
            }
        }



        internal override string RenderCreatingScript()
        {
            StringBuilder sb = new StringBuilder();

            // ClientID serves both as the JavaScript variable name and as the id option.
            string id = this.ParentControl.ClientID;

            sb.AppendLine("(function() { ");

            if (this.ParentControl.DebugScriptMode != DebugScriptMode.None)
            {
                // Enum.Format with "g" gives the member's name, which is lowercased before going
                // into the script.
                sb.AppendLine(string.Format("{0}.debug().mode('{1}');", ClientNamespace, Enum.Format(typeof(DebugScriptMode), this.ParentControl.DebugScriptMode, "g").ToLowerInvariant()));
            }

            if (this.ParentControl.DebugScriptLevel > 0)
            {
                sb.AppendLine(string.Format("{0}.debug().level('{1}');", ClientNamespace, this.ParentControl.DebugScriptLevel));
            }
            

            // Doubled braces in the format string produce literal braces. For ClientID "Uploader1"
            // this line is: var Uploader1 = Dalrivex.ImageUploaderFlash.imageUploaderFlash({ id:
            // 'Uploader1' });
            sb.AppendLine(string.Format("var {0} = {1}.{2}({{ id: '{0}' }});", id, ClientNamespace, ClientClassName));

            //language
            if (_uploader.Language != Language.None)
            {
                sb.AppendLine(string.Format("{0}.set({1}.language.{2});", id, ClientNamespace, LanguageCodeAttribute.GetLanguageCode(_uploader.Language)));
            }

            string json = _uploader.GetJson();

            // The JSON text is embedded directly as the object argument to set.
            sb.AppendLine(string.Format("{0}.set({1});", id, json));

            AddCookies(sb);

            sb.AppendLine("})(); ");
            return sb.ToString();
        }

        /// <summary>
        /// URL-encodes each cookie name and value, backslash-escapes any apostrophe left after
        /// encoding, and joins the pairs as name=value with ";" between them. Example: cookies a=1
        /// and b=2 give "a=1;b=2".
        /// </summary>
        private void AddCookies(StringBuilder sb)
        {
            NameValueCollection cookies = GetCookies();

            StringBuilder cookieString = new StringBuilder();
            foreach (string name in cookies.Keys)
            {
                cookieString.Append(HttpUtility.UrlEncodeUnicode(name).Replace("'", "\\'"));
                cookieString.Append("=");
                cookieString.Append(HttpUtility.UrlEncodeUnicode(cookies[name]).Replace("'", "\\'"));
                cookieString.Append(";");
            }

            // The trailing ";" is removed; when there are no cookies, no field is added at all.
            if (cookieString.Length > 0)
            {
                cookieString = cookieString.Remove(cookieString.Length - 1, 1);

                AddCustomField(sb, CookiesParamName, cookieString.ToString());
            }
        }

    }
}
