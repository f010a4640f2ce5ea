/*
 * Builds the client-side script that creates and configures the uploader object in the page. The
 * script is a self-invoking function. It may set the debug mode and level, then creates an
 * instance held in a variable named after the control's client ID, and applies a language object
 * and the control's JSON settings. Finally it passes the current cookies to the instance when the
 * instance's type is java.
 */
using System;
using System.Text;
using System.Collections.Specialized;

namespace Dalrivex.ImageUploader
{
    [CLSCompliant(false)]
    internal class UploaderRenderer : BaseRenderer
    {
        private Uploader _uploader;

        public UploaderRenderer(Uploader uploader) : base(uploader)
        {
            this._uploader = uploader;
        }

        #region Overrides

        protected override string ClientNamespace
        {
            get { return "Dalrivex.ImageUploader"; }
        }

        /// <summary>
        /// For client ID Uploader1, the creation line reads var Uploader1 =
        /// Dalrivex.ImageUploader.uploader({ id: 'Uploader1' }); the doubled braces in the format
        /// string produce the literal braces.
        /// </summary>
        internal override string RenderCreatingScript()
        {
			StringBuilder sb = new StringBuilder();
            string controlID = this.ParentControl.ClientID;
		
			sb.AppendLine("(function() { ");
            // The 'g' format prints the enum value's name, which is emitted in lower case.
            if (this.ParentControl.DebugScriptMode != DebugScriptMode.Disabled)
                sb.AppendLine(string.Format("{0}.debug().mode('{1}');", ClientNamespace, Enum.Format(typeof(DebugScriptMode), this.ParentControl.DebugScriptMode, "g").ToLowerInvariant()));
            if (this.ParentControl.DebugScriptLevel > 0)
                sb.AppendLine(string.Format("{0}.debug().level('{1}');", ClientNamespace, this.ParentControl.DebugScriptLevel));
            sb.AppendLine(string.Format("var {0} = {1}.{2}({{ id: '{0}' }});", controlID, ClientNamespace, ClientClassName));

		    string languageName;

		    // Language.Default sets no language object. Any other value refers to a client
		    // language object by its language code.
		    if (_uploader.Language == Language.Default)
		        languageName = null;
		    else
		        languageName = ClientNamespace + ".language." + LanguageCodeAttribute.GetLanguageCode(_uploader.Language);

		    if (languageName != null)
		    {
		        sb.Append(controlID + ".set(");
		        sb.Append(languageName);
		        sb.AppendLine(");");
		    }

		    // The JSON settings are applied after the language object.
		    sb.Append(controlID + ".set(");
            sb.Append(this._uploader.GetJson());
            sb.AppendLine(");");

            AddCookies(sb);   
            
            sb.AppendLine("})(); ");

            return sb.ToString();
        }

        /// <summary>
        /// Joins the cookies as name=value pairs separated by semicolons and drops the last
        /// semicolon, giving for example 'a=1;b=2'. Backslashes are escaped first, so the
        /// backslashes added later for quotes and line breaks are not doubled, and the value stays
        /// valid inside a single-quoted JavaScript string. Nothing is emitted when there are no
        /// cookies.
        /// </summary>
        private void AddCookies(StringBuilder sb)
        {
            NameValueCollection clientCookies = GetCookies();            
                        
            StringBuilder strs = new StringBuilder();
            foreach (String key in clientCookies.Keys)
            {
                strs.Append(key);
                strs.Append("=");
                strs.Append(clientCookies[key]);
                strs.Append(";");
            }

            if (strs.Length > 0)
            {
                strs = strs.Remove(strs.Length - 1, 1);

                // Encode special characters
                strs = strs.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");

                sb.AppendFormat("if ({0}.type() == 'java') {{ {0}.metadata().cookie('{1}'); }}", 
                                                             _uploader.ClientID, strs.ToString());
            }
        }
           
        protected override string ClientClassName
        {
            get
            {
                return "uploader";
            }
        }

        #endregion Overrides
    }
}
