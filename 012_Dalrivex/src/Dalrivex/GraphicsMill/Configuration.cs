/*
 * Keeps library-wide static settings. The static constructor runs once before first use and reads
 * two application settings keys. It applies the temp path and the telemetry flag only when their
 * values are non-empty, so missing keys leave the defaults alone. The license can be read publicly
 * but set only from inside the assembly. The telemetry flag is kept in native state for the
 * current AppDomain's context rather than in a managed field.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.Licensing;
using ImagingFramework;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Class that contains static settings of the library
    /// </summary>
    public sealed partial class Configuration
    {
        static License _license;
        static String _tempPath;
        static String _activationCode;

        static Configuration()
        {
            // Load library settings
            NameValueCollection appSettings = ConfigurationManager.AppSettings;

            String value = appSettings["GraphicsMillTempPath"];
            if (!String.IsNullOrEmpty(value))
            {
                Configuration.TempPath = value;
            }

            String enableTelemetryString = appSettings["GraphicsMillEnableTelemetry"];
            if (!String.IsNullOrEmpty(enableTelemetryString))
            {
                // Any casing of "true" enables telemetry; any other non-empty text, such as "1" or
                // "yes", disables it.
                bool enableTelemetry =
                    enableTelemetryString.ToLower() == "true";
                Configuration.IsTelemetryEnabled = enableTelemetry;
            }
        }

        private Configuration()
        {
        }        

        /// <summary>
        /// Current license
        /// </summary>
        public static License License
        {
            get
            {
                return _license;
            }
            internal set
            {
                _license = value;
            }
        }

        public static bool IsTelemetryEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The context is looked up by the current AppDomain id on each get and set.
                ContextId context = NativeMethods.GetContextForAppDomain((UInt32)AppDomain.CurrentDomain.Id);
                return NativeMethods.EnableTelemetry(context);
            }
            
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                ContextId context = NativeMethods.GetContextForAppDomain((UInt32)AppDomain.CurrentDomain.Id);
                NativeMethods.EnableTelemetry(value, context);                
            }
        }
    }
}
