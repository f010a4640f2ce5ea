/*
 * Exchanges an Instagram OAuth authorization code for an access token; the client supplies the
 * code and app id, while the app secret is read from server configuration. GetToken looks up the
 * named source's secret in the JSON string returned by IRemoteSourceConfigurationService, posts
 * the code to Instagram's token endpoint and returns the token as JSON. Configuration problems and
 * failed exchanges are logged in detail but reach the client only as generic 500 errors.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using NLog;

namespace Dalrivex.DesignEditor.Code.Controllers
{
	[RoutePrefix("api/Instagram/auth")]
	public class InstagramAuthController : ApiController
	{
		private const string _instagramAuthUrl = @"https://api.instagram.com/oauth/access_token";

		private readonly NLog.Logger _logger = LogManager.GetLogger("InstagramAuthController");
		
		private readonly HttpClient _httpClient = new HttpClient();
		
		private readonly IRemoteSourceConfigurationService _remoteSourceConfService;

		public InstagramAuthController(IRemoteSourceConfigurationService remoteSourceConfService)
		{
			_remoteSourceConfService = remoteSourceConfService;
		}
		
		[HttpPost]
		public async Task<HttpResponseMessage> GetToken(GetTokenData data)
		{
			var config = _remoteSourceConfService.Get();
			if (string.IsNullOrEmpty(config))
			{
				_logger.Error($"Remote source configuration is null.");
				return ControllerHelper.ErrorMessageToResponse("There is a problem in server configuration for instagram.", HttpStatusCode.InternalServerError);
			}
			
			// The configuration is a JSON object keyed by source name, each value holding a
			// Secret; the request's SourceName selects the entry.
			var config2 = JsonConvert.DeserializeObject<Dictionary<string, InstagramSourceConf>>(config);
			if (!config2.ContainsKey(data.SourceName) || config2[data.SourceName] == null)
			{
				_logger.Error($"There is no config for {data.SourceName} source in AssetSourcesConfig.json.");
				return ControllerHelper.ErrorMessageToResponse("There is a problem in server configuration for instagram.", HttpStatusCode.InternalServerError);
			}

			if (string.IsNullOrWhiteSpace(config2[data.SourceName].Secret))
			{
				_logger.Error($"There is no secret for {data.SourceName} source in AssetSourcesConfig.json.");
				return ControllerHelper.ErrorMessageToResponse("There is a problem in server configuration for instagram.", HttpStatusCode.InternalServerError);
			}
			
			// Form fields of the OAuth 2.0 authorization-code grant; redirect_uri has to match the
			// one used when the code was issued.
			var reqBody = new Dictionary<string, string>
			{
				{"client_id", data.AppId},
				{"client_secret", config2[data.SourceName].Secret},
				{"grant_type", "authorization_code"},
				{"redirect_uri", data.RedirectUri},
				{"code", data.Code}
			};
			var response = await _httpClient.PostAsync(_instagramAuthUrl, new FormUrlEncodedContent(reqBody)).ConfigureAwait(false);
			var responseText = await response.Content.ReadAsStringAsync();
			// On failure the log prefers Instagram's error_message from the body and falls back to
			// the HTTP reason phrase, while the client gets only a fixed message.
			if (!response.IsSuccessStatusCode)
			{
				var messageToLog = response.ReasonPhrase;
				if (responseText != null)
				{
					var responseObj = JsonConvert.DeserializeObject<InstagramFailedRespone>(responseText);
					if (responseObj != null && responseObj.error_message != null)
						messageToLog = responseObj.error_message;
				}
				
				_logger.Error($"Get token for instagram failed. Response: {messageToLog}");
				return ControllerHelper.ErrorMessageToResponse("Get instagram token failed", HttpStatusCode.InternalServerError);
			}
			
			// InstagramSuccessResponse declares only access_token, so any other fields in the
			// success body are dropped from the reply.
			var tokenResponse = JsonConvert.DeserializeObject<InstagramSuccessResponse>(responseText);
			return tokenResponse.ToJsonResponse();
		}
	}
	
	public class InstagramSuccessResponse
	{
		public string access_token;
	}
	
	public class InstagramFailedRespone
	{
		public string error_message;
	}

	public class InstagramSourceConf
	{
		public string Secret;
	}
	
	/// <summary>
	/// Request body of GetToken: the configured source to use, the Instagram app id, and the
	/// redirect URI and code from the authorization step.
	/// </summary>
	public class GetTokenData
	{
		public string SourceName;
		
		public string AppId;
		
		public string RedirectUri;
		
		public string Code;
	}
}
