using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.Configuration;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;


namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Base for controls that render a placeholder div plus a script that builds a client object
    /// from every property marked with ClientMethodAttribute. INamingContainer keeps child IDs
    /// unique under this ClientID.
    /// </summary>
    public abstract class BaseControl : Control, INamingContainer
    {
        #region Constants
        private const string _controlPlaceholder = "aspnetcontrol_placeholder";
        /// <summary>
        /// {0} is the placeholder element id, {1} the client object id and {2} the client factory.
        /// Doubled braces are literal braces for String.Format. With ClientID "t1" and type "X" it
        /// yields getElementById('t1_aspnetcontrol_placeholder').innerHTML = X('t1').getHtml();
        /// </summary>
        private const string embedScript = "(function() {{\r\n\tdocument.getElementById('{0}').innerHTML = {2}('{1}').getHtml();\t\r\n}})();";
        #endregion

        protected BaseControl()
        {
            // These match the DefaultValue attributes below, so designers see them as unchanged.
            DebugScriptLevel = 0;
            this.DebugScriptMode = DebugScriptMode.Default;
            Type = "";
        }
        
        #region Object Model

        /// <summary>
        /// When true, the embed step is skipped and the page has to call getHtml and place the
        /// markup itself.
        /// </summary>
        public bool ManualRendering
        {
            get; 
            set;
        }
        
        [ClientMethodAttribute("type", ClientMethodTypes.JsString), 
         Browsable(true), DefaultValue(""), 
         NotifyParentProperty(true)]
        public string Type 
        { 
            get; 
            set;
        }

        [DefaultValue(DebugScriptMode.Default)]
        public DebugScriptMode DebugScriptMode 
        { 
            get; 
            set; 
        }

        [DefaultValue(0)]
        public int DebugScriptLevel 
        { 
            get; 
            set; 
        }
        #endregion

        #region Control Renderer implementation
        internal virtual string GetJson()
        {
            StringBuilder sb = new StringBuilder();
            GetJson(this, sb, this);
            return sb.ToString();
        }

        internal abstract BaseRenderer Renderer { get; }

        /// <summary>
        /// Recursive. Only properties with ClientMethodAttribute are written, in TypeDescriptor
        /// order, giving a literal such as { type: 'x', width: '100px' }.
        /// </summary>
        private static void GetJson(object o, StringBuilder sb, BaseControl control)
        {
            bool first = true;
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(o);

            Dictionary<string, string> replaceTable = new Dictionary<string, string>();
            // Keys are the exact matches of ValueRg; every alternative in that regex needs an
            // entry here or the lookup throws KeyNotFoundException.
            replaceTable.Add("\r", "");
            replaceTable.Add("\n", "\\n");
            replaceTable.Add("'", "\\'");
            replaceTable.Add("\\", "\\\\");

            sb.Append("{ ");

            foreach(PropertyDescriptor prop in props)
            {
                ClientMethodAttribute clientMethod = (ClientMethodAttribute)prop.Attributes[typeof(ClientMethodAttribute)];
                if (clientMethod != null)
                {
                    DefaultValueAttribute defaultValue = (DefaultValueAttribute)prop.Attributes[typeof(DefaultValueAttribute)];
                    // Null values are skipped, as are values whose ToString equals the default's
                    // ToString. The comparison is textual, so the default string must be written
                    // the way the value formats.
                    bool writeMethod = (prop.GetValue(o) != null) && (defaultValue == null || defaultValue.Value == null || defaultValue.Value.ToString() != prop.GetValue(o).ToString());
                    
                    // actionUrl is written even when it equals its default.
                    writeMethod |= clientMethod.MethodName == "actionUrl";

                    if (writeMethod)
                    {
                        if (first == false)
                        {
                            sb.Append(", ");
                        }
                    
                        sb.Append(clientMethod.MethodName + ": ");
                        first = false;

                        // Checked before the IList branch because event collections are lists too,
                        // but they must become a map of handler arrays.
                        if (clientMethod.MethodName == "events")
                        {
                            WriteEvents(sb, prop.GetValue(o));
                        }
                        else if (prop.GetValue(o) is IList)
                        {
                            sb.Append("[ ");

                            bool first2 = true;

                            foreach (object item in (IList)prop.GetValue(o))
                            {
                                if (first2 == false)
                                {
                                    sb.Append(", ");
                                }

                                // List items become nested objects under the same rules.
                                GetJson(item, sb, control);

                                first2 = false;
                            }

                            sb.Append(" ]");
                        }
                        else if (clientMethod.Type == ClientMethodTypes.JsObject)
                        {
                            GetJson(prop.GetValue(o), sb, control);
                        }
                        else if (clientMethod.Type == ClientMethodTypes.JsString)
                        {                            
                            if (prop.GetValue(o) is Color)
                            {
                                Color c = (Color)prop.GetValue(o);
                                // Alpha is dropped. For example, Color.FromArgb(255, 1, 2, 255)
                                // becomes '#0102FF'.
                                sb.Append("'#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") + "'");
                            }
                            else if (prop.GetValue(o) is ImageFormat)
                            {
                                string value = ((ImageFormat)prop.GetValue(o)).ToString(control);
                                string replaced = ValueRg.Replace(value, delegate(Match m)
                                                                                 {
                                                                                     return replaceTable[m.Value];
                                                                                 });

                                // encode parameter value
                                sb.Append("'" + replaced + "'");
                            }
                            else
                            {
                                string value = prop.GetValue(o).ToString();
                                string replaced = ValueRg.Replace(value, delegate(Match m)
                                {
                                    return replaceTable[m.Value];
                                });

                                // encode parameter value
                                sb.Append("'" + replaced + "'");
                            }
                        }
                        else if (clientMethod.Type == ClientMethodTypes.JsBool)
                        {
                            // bool.ToString gives "True"; lowercasing turns it into the JS literal
                            // true.
                            sb.Append(prop.GetValue(o).ToString().ToLowerInvariant());
                        }
                        else if (string.IsNullOrEmpty(prop.GetValue(o).ToString()))
                        {
                            // An empty non-string value is written as '' so the literal stays
                            // valid JS.
                            sb.Append("''");
                        }
                        else if (prop.GetValue(o) is double)
                        {
                            double value = (double)prop.GetValue(o);
                            // The invariant culture keeps 1.5 from becoming "1,5" under
                            // comma-decimal cultures.
                            sb.Append(value.ToString(CultureInfo.InvariantCulture));
                        }
                        else if (prop.GetValue(o) is float)
                        {
                            float value = (float)prop.GetValue(o);
                            sb.Append(value.ToString(CultureInfo.InvariantCulture));
                        }
                        else if (prop.GetValue(o) is ImageFormat)
                        {
                            //add parameters
                            sb.Append(((ImageFormat)prop.GetValue(o)).ToString(control));
                        }
                        else
                        {
                            sb.Append(prop.GetValue(o).ToString());
                        }
                    }
                   
                }
            }

            sb.Append("}");     
        }

        /// <summary>
        /// Walks up from the first item's type to its BaseClientEvent&lt;T&gt; base to find the
        /// enum T, then calls the generic overload by reflection. A null or empty list writes "{
        /// }". Every item is taken to share the first item's T.
        /// </summary>
        private static void WriteEvents(StringBuilder sb, object value)
        {
            IList events = (IList)value;

            if (events != null && events.Count > 0)
            {
                Type clientEventType = events[0].GetType();
                while (clientEventType != null && !clientEventType.IsGenericType)
                {
                    clientEventType = clientEventType.BaseType;
                }

                if (clientEventType != null && clientEventType.IsGenericType && clientEventType.GetGenericTypeDefinition() == typeof(BaseClientEvent<>))
                {
                    Type enumType = clientEventType.GetGenericArguments()[0];

                    // The parameter list must match the generic overload (StringBuilder,
                    // IEnumerable); if that signature changes, m is null.
                    MethodInfo m = typeof(BaseControl).GetMethod("WriteEvents", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(StringBuilder), typeof(IEnumerable) }, null);
                    MethodInfo m2 = m.MakeGenericMethod(new Type[] { enumType });
                    m2.Invoke(null, new object[] { sb, events });
                }
            }        
            else
            {
                sb.Append("{ }");
            }
        }

        private static void WriteEvents<T>(StringBuilder sb, IEnumerable events)
        {
            // Groups handlers per event, so repeated entries for one event produce one key holding
            // an array of handlers.
            Dictionary<T, KeyValuePair<string, List<string>>> eventsDict = new Dictionary<T, KeyValuePair<string, List<string>>>(10);

            Type enumType = typeof(T);

            foreach (BaseClientEvent<T> clientEvent in events)
            {
                if (!eventsDict.ContainsKey(clientEvent.EventName))
                {
                    // Each enum member used must carry ClientMethodAttribute, or indexing [0]
                    // throws.
                    string clientMethodName = ((ClientMethodAttribute)enumType.GetField(clientEvent.EventName.ToString()).GetCustomAttributes(typeof(ClientMethodAttribute), false)[0]).MethodName;
                    KeyValuePair<string, List<string>> kvp = new KeyValuePair<string, List<string>>(clientMethodName, new List<string>());
                    eventsDict.Add(clientEvent.EventName, kvp);
                }
                
                eventsDict[clientEvent.EventName].Value.Add(clientEvent.HandlerName);
            }

            if (eventsDict.Count > 0)
            {
                bool first = true;

                sb.Append("{ ");
                
                foreach (KeyValuePair<string, List<string>> pair in eventsDict.Values)
                {
                    if (first == false)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(pair.Key);
                    sb.Append(": [ ");
                    bool firstItem = true;

                    foreach (string item in pair.Value)
                    {
                        if (firstItem == false)
                        {
                            sb.Append(", ");
                        }

                            // Handler names are written unquoted, so they are emitted as JS
                            // expressions, not strings.
                            sb.Append(item);
                        firstItem = false;
                    }

                    sb.Append("]");

                    first = false;
                }

                sb.Append(" }");
            }
            else
            {
                sb.Append("{ }");
            }
        }

        #endregion

        #region ClientScriptSupport
        /// <summary>
        /// Matches exactly the four characters that replaceTable handles.
        /// </summary>
        internal static Regex ValueRg = new Regex(@"\r|\n|'|\\", RegexOptions.Multiline);
        protected abstract string ClientType { get; }
        private bool _isInAsyncPostBack = false;
        private object _scriptManager;
        private Type _scriptManagerType;

        /// <summary>
        /// During an async postback, scripts are registered through ScriptManager, found by
        /// reflection, so they reach the partial update; otherwise they go through
        /// Page.ClientScript.
        /// </summary>
        public void RegisterClientScriptResource(params string[] scriptResources)
        {
            RegisterClientScriptResource((IEnumerable<string>)scriptResources);
        }

        public void RegisterClientScriptResource(IEnumerable<string> scriptResources)
        {
            LoadScriptManager();

            object sm = _scriptManager;
            if (sm != null && _isInAsyncPostBack)
            {
                MethodInfo methodInfo = _scriptManagerType.GetMethod("RegisterClientScriptResource", new Type[] { typeof(System.Web.UI.Control), typeof(System.Type), typeof(System.String) });
                foreach (string s in scriptResources)
                {
                    methodInfo.Invoke(null, new object[] { this, GetType(), s });
                }
            }

            if (!_isInAsyncPostBack)
            {
                foreach (string s in scriptResources)
                {
                    Page.ClientScript.RegisterClientScriptResource(GetType(), s);
                }
                
            }
        }

        private bool? _hasScriptManager = null;
        /// <summary>
        /// Looks up ScriptManager by name at run time, with no compile-time reference. Runs once
        /// per control instance; _hasScriptManager caches the result.
        /// </summary>
        private void LoadScriptManager()
        {
            if (_hasScriptManager == null)
            {
                // Set before the search so that a failed search is not repeated.
                _hasScriptManager = false;
                _isInAsyncPostBack = false;
                Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();

                Type smType = null;
                foreach (var asm in asms)
                {
                    smType = asm.GetType("System.Web.UI.ScriptManager");
                    if (smType != null)
                    {
                        break;
                    }
                }

                if (smType != null)
                {
                    _scriptManagerType = smType;
                    MethodInfo methodInfo = smType.GetMethod("GetCurrent");
                    if (methodInfo != null)
                    {
                        _scriptManager = methodInfo.Invoke(null, new object[] { Page });
                        if (_scriptManager != null)
                        {
                            _hasScriptManager = true;
                            PropertyInfo pi = _scriptManagerType.GetProperty("IsInAsyncPostBack");
                            _isInAsyncPostBack = (bool)pi.GetValue(_scriptManager, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only during async postbacks; full page loads write the script inline in Render.
        /// </summary>
        protected virtual void RegisterStartupScript()
        {
            LoadScriptManager();


            object sm = _scriptManager;
            if (sm != null && _isInAsyncPostBack)
            {
                MethodInfo methodInfo = _scriptManagerType.GetMethod(
                    "RegisterStartupScript", 
                    new Type[] {  typeof(Control),
                                  typeof(Type),
                                  typeof(string),
                                  typeof(string),
                                  typeof(bool)});

                string startupScript = Renderer.RenderCreatingScript();
                if (!this.ManualRendering)
                {
                    // Must stay in step with the embed call in Render.
                    startupScript += String.Format(embedScript, this.ClientID + "_aspnetcontrol_placeholder", this.ClientID, this.ClientType);
                }
                
                // The key is built from ClientID, giving one creating script per control.
                methodInfo.Invoke(null, new object[] {this, GetType(),
                    string.Format("__{0}_create", ClientID),
                    startupScript,
                    true});           
            }
          }

        protected override void Render(HtmlTextWriter writer)
        {
            // This id must equal the one embedScript targets: ClientID +
            // "_aspnetcontrol_placeholder".
            writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("{0}_{1}", ClientID, _controlPlaceholder));
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "height:100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();  
            
            // During async postbacks the script was already registered in RegisterStartupScript;
            // writing it here as well would emit it twice.
            if (!_isInAsyncPostBack)
            {
                writer.WriteLine("<script type=\"text/javascript\">");
                // The CDATA markers keep the inline script valid in XHTML pages.
                writer.WriteLine("//<![CDATA[");

                writer.WriteLine(Renderer.RenderCreatingScript());

                if (!this.ManualRendering)
                {
                    writer.WriteLine(String.Format(embedScript, this.ClientID + "_aspnetcontrol_placeholder", this.ClientID, this.ClientType));
                }
                writer.WriteLine("//]]>");
                writer.WriteLine("</script>");
            }
        }
        #endregion
    }
}
