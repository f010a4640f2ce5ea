/*
 * Serves the design editor page and builds the values its markup renders. In PreInit, route data
 * picks a handler: a "pageName" value chooses the iframe or standalone master page, and an
 * "exampleName" value sets up a Load step that gets or creates a user token. Any other route data
 * ends the request with an error. After Load, a non-empty query string replaces Parameters and
 * sets the page title and custom stylesheet. Parameters is shared state: the example handler sets
 * it during Load, and OnLoadComplete runs later, so query string values win over the example
 * values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Services;
using Autofac.Integration.Web.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignAtoms.Configuration;

namespace Dalrivex.DesignEditor.Resources.SPEditor.Pages
{
    [InjectProperties]
    public partial class EditorPage : Page
    {
        /// <summary>
        /// Maps route value keys to handlers; HandlePageRoutingData invokes the handler for the
        /// first route value whose key appears here.
        /// </summary>
        private readonly Dictionary<string, Action<string>> _routeHandlers;
        private QueryParameters _parameters;
        /// <summary>
        /// Static, so it is shared by all requests; every read of TemplatesFileContent overwrites
        /// it.
        /// </summary>
        private static string _widgetTemplates;

        public IConfiguration Configuration { get; set; }
        public ISpConfiguration SpConfiguration { get; set; }
        public ITokenService TokenService { get; set; }

        public string BaseJsResourceAddress
        {
            get
            {
                // The CDN endpoint is joined to the file name with no separator, so it must
                // already end with a slash; the local path has the assembly Version in it, so each
                // version has its own folder.
                if (SpConfiguration.IsCdnEnabled())
                {
                    return $"{SpConfiguration.GetCdnEndpoint()}sPolygraphy.module.js";
                }
                return Page.ResolveClientUrl($"~/Resources/Generated/{Version}/sPolygraphy.module.js");
            }
        }

        public string CoreJsResourceAddress
        {
            get
            {
                if (SpConfiguration.IsCdnEnabled())
                {
                    return $"{SpConfiguration.GetCdnEndpoint()}libs/core-js.for-customers-canvas.js";
                }
                return Page.ResolveClientUrl($"~/Resources/Libs/core-js.for-customers-canvas.js");
            }
        }

        /// <summary>
        /// Stays empty unless SetHtmlTitle receives a non-empty header.
        /// </summary>
        protected string HtmlTitle = "";

        public EditorPage()
        {
            _routeHandlers = new Dictionary<string, Action<string>>
            {
                {"pageName", PagesRouteHandler},
                {"exampleName", ExampleRouteHandler}
            };
        }

        /// <summary>
        /// The standalone master is the default, and a route handler may override it; this has to
        /// happen in PreInit because ASP.NET rejects MasterPageFile changes after that stage.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            MasterPageFile = "~/Resources/SPEditor/Pages/Master/Standalone.Master";
            HandlePageRoutingData();

            base.OnPreInit(e);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            // This runs only when the query string has keys, and it replaces Parameters, including
            // any set by the example route during Load.
            if (Request.QueryString.HasKeys())
            {
                var parameters = new QueryParameters(Request.QueryString, SpConfiguration);
                SetHtmlTitle(parameters.Header);
                SetCustomStyle(parameters.CustomStyle);
                Parameters = parameters;
            }
            // The template file is read from disk again on every request.
            WidgetTemplates.Text = TemplatesFileContent;
            base.OnLoadComplete(e);
        }

        private void HandlePageRoutingData()
        {
            // When no key matches, FirstOrDefault returns a default pair whose Key is null.
            KeyValuePair<string, object> routeParam = RouteData.Values.FirstOrDefault(p => _routeHandlers.ContainsKey(p.Key));
            if (routeParam.Key == null)
            {
                DoErrorResponse(400, "Bad route data");
                return;
            }

            // The route value is cast to string, so a non-string value throws here.
            _routeHandlers[routeParam.Key].Invoke((string)routeParam.Value);
        }

        private void PagesRouteHandler(string pageName)
        {
            // Lower-casing lets "IFrame" or "STANDALONE" match the cases below.
            switch (pageName.ToLowerInvariant())
            {
                // Both page names use the same iframe master.
                case "parameterizediframe":
                case "iframe":
                    MasterPageFile = "~/Resources/SPEditor/Pages/Master/IFrame.Master";
                    break;
                case "standalone":
                    MasterPageFile = "~/Resources/SPEditor/Pages/Master/Standalone.Master";
                    break;
                default:
                    DoErrorResponse(404, $"Unknown page \"{pageName}\"");
                    break;
            }
        }

        private void ExampleRouteHandler(string exampleName)
        {
            // The work is deferred to the Load event, so Parameters is set before OnLoadComplete
            // reads the query string.
            Load += (sender, args) =>
            {
                String userId = EditorInitController.GetDefaultUserId(HttpContext.Current, SpConfiguration);

                // Reuses the user's first existing "ccinternal" token; if there is none, it
                // creates one with the arguments 3600 and true.
                var examplesToken = TokenService.GetUserTokens(userId, "ccinternal").FirstOrDefault() ??
                                    TokenService.CreateToken(userId, 3600, true, "ccinternal");

                Parameters = new QueryParameters
                {
                    ExampleName = exampleName,
                    TokenId = examplesToken.TokenId
                };
            };
        }

        private void DoErrorResponse(int statusCode, string pageMessage)
        {
            Response.StatusCode = statusCode;
            // The message is HTML-encoded because it can contain the route value, such as an
            // unknown page name.
            Response.Output.WriteLine("<h1>{0}</h1>", HttpUtility.HtmlEncode(pageMessage));
            Response.End();
        }

        private void SetHtmlTitle(string title)
        {
            if (!string.IsNullOrEmpty(title))
                HtmlTitle = title;
        }

        private void SetCustomStyle(string customCss)
        {
            // For a blank value, CustomStyle keeps its markup-defined Href.
            if (string.IsNullOrWhiteSpace(customCss))
                return;

            // Adds ".css" only when the name ends in neither "css" nor "less": "dark" becomes
            // "dark.css", "site.less" is kept, and "mycss" is also left as it is.
            if (!customCss.EndsWith("css", StringComparison.InvariantCultureIgnoreCase) && !customCss.EndsWith("less", StringComparison.InvariantCultureIgnoreCase))
                customCss = customCss + ".css";

            CustomStyle.Href = VirtualPathUtility.ToAbsolute($"~/Configuration/customCss/{customCss}");
        }

        protected QueryParameters Parameters
        {
            // Creates an empty QueryParameters on first read, so callers never see null.
            get { return _parameters ?? (_parameters = new QueryParameters()); }
            set { _parameters = value; }
        }

        protected string TemplatesFileContent
        {
            get
            {
                // "%VERSION%" in the configured path is replaced with the assembly version before
                // the file is read.
                return _widgetTemplates = File.ReadAllText(SpConfiguration.WidgetsTemplatesBundleFile.Replace("%VERSION%", Version));
            }
        }

        protected static string ToJsString(string str)
        {
            // Wraps the encoded text in single quotes, so the result can be written directly as a
            // JavaScript string literal.
            return $"'{HttpUtility.JavaScriptStringEncode(str).Replace("</script>", "<\\/script>")}'";
        }

        /// <summary>
        /// Falls back to the application root path when no application URL comes back from
        /// configuration.
        /// </summary>
        protected string AppUrl => UrlUtil.GetApplicationUrl(SpConfiguration.AppUrl) ?? VirtualPathUtility.ToAbsolute("~");

        protected string BootstrapConfigJson
        {
            get
            {
                // The camel-case resolver turns names such as EditorRootElementId into
                // editorRootElementId in the JSON; internal widget initialization is off exactly
                // when IframeApi is set, and cdnEndpoint is null when the CDN is disabled.
                return JsonConvert.SerializeObject(
                    new
                    {
                        CamanUrl,
                        JcropUrl,
                        ResourcesBaseUrl,
                        AppUrl,
                        EditorRootElementId = editorRoot.ClientID,
                        Parameters = Parameters.Serialize(),
                        IsInternalWidgetsInitializationEnabled = !Parameters.IframeApi,
                        DebugConfiguration,
                        LegacyTextEngineEnabled = Configuration.LegacyTextEngineEnabled,
                        CdnEndpoint = SpConfiguration.IsCdnEnabled() ? SpConfiguration.GetCdnEndpoint() : null
                    },
                    new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() }
                );
            }
        }

        protected String Version => DesignAtoms.Common.AssemblyUtils.GetVersion(null);

        /// <summary>
        /// Falls back to the "Aurum" theme when the query gave none.
        /// </summary>
        protected string EditorTheme => Parameters.Theme ?? "Aurum";

        protected string ApplicationInsightsKey => WebConfigurationManager.AppSettings["ApplicationInsightsKey"];

        protected string ApplicationInsightsRoleInstanceName => WebConfigurationManager.AppSettings["ApplicationInsightsRoleInstanceName"];

        protected string ApplicationInsightsRoleName => WebConfigurationManager.AppSettings["ApplicationInsightsRoleName"];

        private string ResourcesBaseUrl => UrlUtil.GetFullUrl(SpConfiguration.AppUrl, "Resources/");        

        public void SetAddScript(string scriptUrl)
        {
            // Appends, so each call adds one more script tag after those already there.
            AddScript.Text += $"<script src = \"{scriptUrl}\"></script>\n";
        }

        private bool DebugConfiguration
        {
            get
            {
                // Returns false, so JcropUrl and CamanUrl always pick the ".min" files, for
                // example "Libs/caman.full.min".
                return false;
            }
        }

        private string JcropUrl
        {
            get
            {
                var url = "Libs/jquery/jcrop/jquery.Jcrop";
                if (!DebugConfiguration)
                    url += ".min";
                return url;
            }
        }

        private string CamanUrl
        {
            get
            {
                var url = "Libs/caman.full";
                if (!DebugConfiguration)
                    url += ".min";
                return url;
            }
        }
    }
}
