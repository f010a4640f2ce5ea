using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalrivex.DesignEditor.Code.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// Tells the host site that a product design was finished: its result is posted as JSON to
    /// OnCompleteCallbackUrl. With no such URL the notification is off. DebugOnCompleteCallbackUrl
    /// logs each call and its answer.
    /// </summary>
    public class FinishProductDesignNotificationService : IFinishProductDesignNotificationService
    {
        private static readonly NLog.Logger _logger = LogManager.GetLogger("OnCompleteCallback");

        private readonly ISpConfiguration _spConfiguration;
        private readonly HttpClient _httpClient;

        public FinishProductDesignNotificationService(ISpConfiguration spConfiguration, HttpClient httpClient)
        {
            _spConfiguration = spConfiguration;
            _httpClient = httpClient;
        }

        public bool IsFinishProductDesignNotificationEnabled => !string.IsNullOrWhiteSpace(_spConfiguration.OnCompleteCallbackUrl);

        public async Task Notify(JObject jsonNotificationData)
        {
            if (!IsFinishProductDesignNotificationEnabled)
            {
                return;
            }

            var url = _spConfiguration.OnCompleteCallbackUrl;
            var json = jsonNotificationData.ToString(Formatting.None);
            if (_spConfiguration.DebugOnCompleteCallbackUrl)
            {
                _logger.Info($"POST {url}: {json}");
            }

            using (var response = await _httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false))
            {
                if (_spConfiguration.DebugOnCompleteCallbackUrl)
                {
                    _logger.Info($"POST {url}: {(int)response.StatusCode} {response.ReasonPhrase}");
                }
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
