using System;
using System.Globalization;
using Dalrivex.DesignAtoms.Licensing;
using Dalrivex.GraphicsMill.Licensing;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Logger;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// Checks the licence when the editor starts. A missing or invalid licence is logged and
    /// reported by an issue notification (requests that need it are still refused by the
    /// filters); an enterprise licence that expires within
    /// NotifyOnEnterpriseLicenseExpiration days is reported by an issue notification.
    /// </summary>
    public class LicenseService
    {
        private readonly ISpConfiguration _spConfiguration;
        private readonly ILogger _logger;

        public LicenseService(ISpConfiguration spConfiguration, ILogger logger)
        {
            _spConfiguration = spConfiguration;
            _logger = logger;
        }

        public void Init()
        {
            try
            {
                DesignAtoms.Licensing.License.Check();
            }
            catch (LicenseException ex)
            {
                _logger.IssueNotification("License check failed", "Customer`s Canvas license check failed", ex);
                return;
            }

            if (!DesignAtoms.Licensing.License.IsEnterprise
                || !int.TryParse(_spConfiguration.NotifyOnEnterpriseLicenseExpiration, NumberStyles.Integer, CultureInfo.InvariantCulture, out var days))
            {
                return;
            }

            var daysLeft = (DesignAtoms.Licensing.License.ExpirationDate - DateTime.Now).TotalDays;
            if (daysLeft <= days)
            {
                var message = $"The enterprise license expires on {DesignAtoms.Licensing.License.ExpirationDate:yyyy-MM-dd}";
                if (_logger is CcLogger ccLogger)
                {
                    ccLogger.IssueNotification(message, "Customer`s Canvas license expiration");
                }
                else
                {
                    _logger.Warning(message);
                }
            }
        }
    }
}
