using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;

namespace Dalrivex.GraphicsMill.Licensing
{
    /// <summary>Where a licence key was found.</summary>
    public enum LicenseKeySource
    {
        None = 0,
        Runtime = 1,
        Registry = 2,
        LicenseFile = 3
    }

    /// <summary>A licence key and where it was found.</summary>
    public sealed class LicenseKey
    {
        public readonly string key;
        public readonly LicenseKeySource source;

        public LicenseKey(string key, LicenseKeySource source)
        {
            this.key = key;
            this.source = source;
        }
    }

    /// <summary>A licence of the library.</summary>
    public abstract class License : System.ComponentModel.License
    {
        public abstract bool IsTrial { get; }

        public abstract DateTime? EvaluationExpirationDate { get; }

        public abstract DateTime MaintenanceExpirationDate { get; }

        public abstract LicenseKeySource LicenseKeySource { get; }

        public abstract bool IsDeveloper { get; }

        public abstract bool IsDesktopOnly { get; }

        public abstract bool IsEnterprise { get; }

        public abstract DateTime? ExpirationDate { get; }

        /// <summary>Gets the customer features of the key as bits, bit 0 first.</summary>
        public abstract long CustomFeatures { get; }
    }

    /// <summary>A licence read from a key: the key is checked by the engine, which reports its edition.</summary>
    public abstract class LicenseAbstract : License, ICloneable
    {
        private readonly string _key;
        private readonly LicenseKeySource _source;
        private readonly IntPtr _internalKey;
        private readonly ImagingFramework.LicenseKeyInfo _info;

        protected LicenseAbstract(string key, LicenseKeySource source, int productId, int version)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            _key = key;
            _source = source;
            _info = ImagingFramework.LicenseEngine.Check(key, productId, version);
            if (_info == null)
                throw new LicenseException(typeof(Bitmap), null, ExceptionMessages.INVALID_LICENCE_KEY);
            _internalKey = _info.Handle;
        }

        protected LicenseAbstract(string key, LicenseKeySource source, IntPtr internalKey)
        {
            _key = key;
            _source = source;
            _internalKey = internalKey;
            _info = ImagingFramework.LicenseEngine.FromHandle(internalKey);
        }

        public override string LicenseKey
        {
            get { return _key; }
        }

        internal IntPtr InternalLicenseKey
        {
            get { return _internalKey; }
        }

        public override LicenseKeySource LicenseKeySource
        {
            get { return _source; }
        }

        public bool TrialVersion { get { return _info.IsTrial; } }

        public bool ServerVersion { get { return _info.Edition == "Server"; } }

        public bool LiteVersion { get { return _info.Edition == "Lite"; } }

        public bool StandardVersion { get { return _info.Edition == "Standard"; } }

        public bool ProfessionalVersion { get { return _info.Edition == "Professional"; } }

        public override bool IsTrial
        {
            get { return TrialVersion; }
        }

        public override DateTime? EvaluationExpirationDate
        {
            get { return TrialVersion ? _info.ExpirationDate : (DateTime?)null; }
        }

        public override DateTime MaintenanceExpirationDate
        {
            get { return _info.MaintenanceExpirationDate; }
        }

        public override bool IsDeveloper
        {
            get { return _info.Edition == "Developer"; }
        }

        public override bool IsDesktopOnly
        {
            get { return _info.Edition == "Desktop"; }
        }

        public override bool IsEnterprise
        {
            get { return _info.Edition == "Enterprise"; }
        }

        public override DateTime? ExpirationDate
        {
            get { return EvaluationExpirationDate; }
        }

        public override long CustomFeatures
        {
            get { return _info.CustomFeatures; }
        }

        public abstract object Clone();

        public override void Dispose()
        {
        }
    }

    /// <summary>A licence whose trial expires at a date.</summary>
    public abstract class TimeBombLicenseAbstract : LicenseAbstract
    {
        protected TimeBombLicenseAbstract(string key, LicenseKeySource source, int productId, int version)
            : base(key, source, productId, version)
        {
            if (TrialVersion && DateTime.Today > ExpirationDate)
                throw new TrialPeriodTimeException();
        }

        protected TimeBombLicenseAbstract(string key, LicenseKeySource source, IntPtr internalKey)
            : base(key, source, internalKey)
        {
        }

        /// <summary>Gets the end of the trial period, or DateTime.MaxValue for a key that is not a trial.</summary>
        public new DateTime ExpirationDate
        {
            get { return base.ExpirationDate ?? DateTime.MaxValue; }
        }
    }

    /// <summary>
    /// Looks the licence key up: the key saved in the licence context, then the registry value,
    /// then the licence file beside the application or the library. Without a key, the lookup
    /// refuses with a LicenseException, or gives null when exceptions are not allowed.
    /// </summary>
    public abstract class LicenseProviderAbstract : System.ComponentModel.LicenseProvider
    {
        protected abstract LicenseAbstract CreateLicense(LicenseKey license);

        protected abstract string GetRegistryKey();

        protected abstract string GetRegistryValueName();

        protected abstract string GetLicensedTypeName();

        protected abstract string GetLicenseFileName();

        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            LicenseKey key = FindKey(context, type);
            if (key == null)
            {
                if (allowExceptions)
                    throw new LicenseException(type, instance, ExceptionMessages.LICENCE_KEY_NOT_FOUND);
                return null;
            }
            try
            {
                return CreateLicense(key);
            }
            catch (LicenseException)
            {
                if (allowExceptions)
                    throw;
                return null;
            }
        }

        private LicenseKey FindKey(LicenseContext context, Type type)
        {
            if (context != null)
            {
                string saved = context.GetSavedLicenseKey(type ?? typeof(Bitmap), null);
                if (!string.IsNullOrEmpty(saved))
                    return new LicenseKey(saved, LicenseKeySource.Runtime);
            }

            string fromRegistry = ReadRegistry(Registry.CurrentUser) ?? ReadRegistry(Registry.LocalMachine);
            if (!string.IsNullOrEmpty(fromRegistry))
                return new LicenseKey(fromRegistry, LicenseKeySource.Registry);

            foreach (string folder in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(Bitmap).Assembly.Location) })
            {
                if (string.IsNullOrEmpty(folder))
                    continue;
                string file = Path.Combine(folder, GetLicenseFileName());
                if (File.Exists(file))
                {
                    string text = File.ReadAllText(file).Trim();
                    if (text.Length > 0)
                        return new LicenseKey(text, LicenseKeySource.LicenseFile);
                }
            }
            return null;
        }

        private string ReadRegistry(RegistryKey root)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(GetRegistryKey()))
                {
                    return key == null ? null : key.GetValue(GetRegistryValueName()) as string;
                }
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }

    /// <summary>The licence provider of the bitmap class.</summary>
    public sealed class LicenseProvider : System.ComponentModel.LicenseProvider
    {
        private readonly GraphicsMillLicenseProvider _provider = new GraphicsMillLicenseProvider();

        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return _provider.GetLicense(context, type, instance, allowExceptions);
        }
    }
}
