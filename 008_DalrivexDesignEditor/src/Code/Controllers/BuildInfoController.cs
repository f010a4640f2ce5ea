/*
 * Reports build details of the assembly that holds this controller, as custom response headers on
 * a HEAD request or as a JSON body on GET. Both actions read the same four values through
 * GetBuildInfo, which pulls them from assembly metadata on every call.
 */
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;

using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignAtoms.Common;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    [RoutePrefix("api/Info")]
    [ApiKeyAuthorizationFilter(true)]
    public class BuildInfoController : ApiController
    {
        [HttpHead]
        public HttpResponseMessage HeadInfo()
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
			
			var buildInfo = GetBuildInfo();
			
            // A HEAD response has no body, so each value travels in its own X-Dalrivex header.
            response.Headers.Add("X-Dalrivex-Version", buildInfo.Version);
            response.Headers.Add("X-Dalrivex-Build-Date", buildInfo.BuildDate);
            response.Headers.Add("X-Dalrivex-Configuration", buildInfo.Configuration);
            response.Headers.Add("X-Dalrivex-App-Name", buildInfo.AppName);

            return response;
        }

        [HttpGet]
        public BuildInfo GetInfo()
        {
            return GetBuildInfo();
        }
		
		private static BuildInfo GetBuildInfo()
		{
			// GetExecutingAssembly returns the assembly containing this code, so the values
			// describe this web application's own build.
			var assembly = Assembly.GetExecutingAssembly();
			return new BuildInfo(AssemblyUtils.GetVersion(assembly), AssemblyUtils.GetAssemblyDate(assembly), AssemblyUtils.GetAssemblyConfiguration(assembly), AssemblyUtils.GetAssemblyProductName(assembly));
		}

        public class BuildInfo
        {
            public BuildInfo(string version, string buildDate, string configuration, string appName)
            {
                Version = version;
                BuildDate = buildDate;
                Configuration = configuration;
                AppName = appName;
            }

            public string Version;
            public string BuildDate;
            public string Configuration;
            public string AppName;
        }
    }
}
