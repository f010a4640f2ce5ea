using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Dalrivex.GraphicsMill.Licensing
{
    /// <summary>
    /// Provides a convenient way to access information about a license.
    /// </summary>
    public class LicenseInformation
    {
        private LicenseAbstract m_pLicense;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LicenseInformation class.
        /// </summary>
        /// <param name="license">Instance of concrete implementation of the LicenseAbstract class.</param>
        [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
        public LicenseInformation(LicenseAbstract license)
        {
            // The getters dereference m_pLicense without checks. This guard and the single
            // assignment below keep it non-null.
            if (license == null)
                throw new ArgumentNullException("license");

            m_pLicense = license;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating the license is trial, or not.
        /// </summary>
        public bool TrialVersion
        {
            // The bool is marshalled as a single byte for unmanaged callers, not the default
            // four-byte form. The other boolean getters do the same.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_pLicense.TrialVersion;
            }
        }

        /// <summary>
        /// Gets a value indicating the license is server, or not.
        /// </summary>
        public bool ServerVersion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_pLicense.ServerVersion;
            }
        }

        /// <summary>
        /// Gets a value indicating the license is lite, or not.
        /// </summary>
        public bool LiteVersion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_pLicense.LiteVersion;
            }
        }

        /// <summary>
        /// Gets a value indicating the license is standard, or not.
        /// </summary>
        public bool StandardVersion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_pLicense.StandardVersion;
            }
        }

        /// <summary>
        /// Gets a value indicating the license is professional, or not.
        /// </summary>
        public bool ProfessionalVersion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_pLicense.ProfessionalVersion;
            }
        }

        /// <summary>
        /// Gets the expiration date for time bomb (trial) edition, if this is time bomb or <c><see cref="DateTime"/>.<see cref="DateTime.MinValue"/></c>.
        /// </summary>
        public DateTime EvaluationExpirationDate
        {
            get
            {
                TimeBombLicenseAbstract license = null;
                DateTime expirationDate = DateTime.MinValue;

                // Any license that is not a TimeBombLicenseAbstract keeps MinValue. A trial
                // license of that kind would therefore always read as expired.
                license = m_pLicense as TimeBombLicenseAbstract;

                if (license != null)
                {
                    expirationDate = license.ExpirationDate;
                }

                return expirationDate;
            }
        }

        /// <summary>
        /// Gets the source of license key.
        /// </summary>
        public LicenseKeySource LicenseKeySource
        {
            get
            {
                return m_pLicense.LicenseKeySource;
            }
        }

        /// <summary>
        /// Returns <b>true</b> if this is trial version and expired, and <b>false</b> otherwise.
        /// </summary>
        public bool LicenseKeyIsExpired
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool bIsExpired = false;

                // Non-trial licenses never report expired, whatever their date.
                if (TrialVersion)
                {
                    TimeSpan dayShift = new TimeSpan(1,0,0,0);
                    // A trial counts as expired once its expiration date is before tomorrow's
                    // midnight, so a key expiring today already reports expired. With today 10
                    // March, an expiration of 10 March gives 11 March > 10 March, which is
                    // expired, while 11 March gives 11 March > 11 March, which is not.
                    bIsExpired = DateTime.Today + dayShift > EvaluationExpirationDate;
                }

                return bIsExpired;
            }
        }

        #endregion
    }
}
