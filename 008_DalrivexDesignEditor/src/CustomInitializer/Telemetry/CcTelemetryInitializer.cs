using System.Web.Configuration;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace CustomInitializer.Telemetry
{
    /// <summary>
    /// A custom <see cref="T:Microsoft.ApplicationInsights.Extensibility.ITelemetryInitializer" /> implementation. It adds custom property to the <see cref="P:Microsoft.ApplicationInsights.DataContracts.TelemetryContext.Cloud" /> to show application roles and instances separatelly on portal
    /// </summary>
    public class CcTelemetryInitializer : ITelemetryInitializer
    {
        /// <summary>
        /// This method contains roleName and roleInstanceName values properties defined in Web.config or can contains hard-coded values
        /// </summary>
        public void Initialize(ITelemetry telemetry)
        {
            // App settings are read on every telemetry item, so a changed Web.config value applies
            // without a restart.
            var configurationAppSettings = WebConfigurationManager.AppSettings;
            // Each key falls back to a fixed name only when it is absent; an empty value is kept
            // as it is.
            telemetry.Context.Cloud.RoleName = configurationAppSettings["ApplicationInsightsRoleName"] ?? "Design Editor";
            telemetry.Context.Cloud.RoleInstance = configurationAppSettings["ApplicationInsightsRoleInstanceName"] ?? "Design Editor Instance";
        }
    }
}
