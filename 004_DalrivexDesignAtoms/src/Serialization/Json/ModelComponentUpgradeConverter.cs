/*
 * Upgrades older serialized model components before Json.NET deserializes them. A subclass
 * supplies UpgradeAlgorithm entries, each covering a version range and naming the version it
 * produces. ReadJson loads the JSON object and repeatedly applies the single algorithm whose range
 * contains the object's current "version" until none matches. It then restores the original
 * version token and deserializes with this converter temporarily removed from the serializer.
 * SkippableUpgradeAlgorithm also passes over an object that carries a named marker property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    using Version = System.Version;
    /// <summary>
    /// Thrown when more than one upgrade algorithm matches the same version.
    /// </summary>
    public class ModelComponentUpgradeConverterException : Exception
    {
        public ModelComponentUpgradeConverterException(string message) : base(message)
        {
        }

        public ModelComponentUpgradeConverterException(string message, Exception innerException) : base(message,
            innerException)
        {
        }
    }

    public abstract class ModelComponentUpgradeConverter : JsonConverter
    {
        /// <summary>
        /// Null when the parameterless constructor is used; it is only handed to scope-aware
        /// upgrade functions.
        /// </summary>
        protected readonly ILifetimeScope _scope;

        protected ModelComponentUpgradeConverter(ILifetimeScope scope) {
            _scope = scope;
        }
        
        protected ModelComponentUpgradeConverter()
        {
        }

        /// <summary>
        /// Pairs a version range with a transform and the version stamped on the object afterwards.
        /// </summary>
        public class UpgradeAlgorithm
        {
            public readonly VersionPattern VersionPattern;
            public readonly string VersionAfterUpgrade;
            private readonly Func<JObject, JsonSerializer, JObject> _upgradeFunction;

            private readonly Func<JObject, JsonSerializer, ILifetimeScope, JObject> _upgradeFunctionWithScope;

            public UpgradeAlgorithm(string affectedVersions, string versionAfterUpgrade,
                Func<JObject, JsonSerializer, JObject> upgradeFunction) : this(new VersionPattern(affectedVersions),
                versionAfterUpgrade, upgradeFunction)
            {
            }

            public UpgradeAlgorithm(string affectedVersions, string versionAfterUpgrade,
                    Func<JObject, JsonSerializer, ILifetimeScope, JObject> upgradeFunction) : 
                this(new VersionPattern(affectedVersions),
                versionAfterUpgrade, upgradeFunction)
            {
            }

            public UpgradeAlgorithm(VersionPattern versionPattern, string versionAfterUpgrade,
                    Func<JObject, JsonSerializer, ILifetimeScope, JObject> upgradeFunction)
            {
                VersionPattern = versionPattern;
                VersionAfterUpgrade = versionAfterUpgrade;
                // The resulting version must lie outside the range; otherwise the same algorithm
                // would match again and ReadJson would never leave its loop.
                if (VersionPattern.Test(versionAfterUpgrade))
                {
                    throw new ArgumentException("versionAfterUpgrade  should not be in range of versionPattern!");
                }

                _upgradeFunctionWithScope = upgradeFunction;
            }

            public UpgradeAlgorithm(VersionPattern versionPattern, string versionAfterUpgrade,
                Func<JObject, JsonSerializer, JObject> upgradeFunction)
            {
                VersionPattern = versionPattern;
                VersionAfterUpgrade = versionAfterUpgrade;
                // Same guard as the scope-aware constructor.
                if (VersionPattern.Test(versionAfterUpgrade))
                {
                    throw new ArgumentException("versionAfterUpgrade  should not be in range of versionPattern!");
                }

                _upgradeFunction = upgradeFunction;
            }

            /// <summary>
            /// Each constructor sets at most one of the two function fields, and if none is set
            /// only the version is stamped. Stamping VersionAfterUpgrade is what moves the object
            /// into the next range, e.g. 3.1.1 becomes 4.0.0.
            /// </summary>
            public virtual JObject Upgrade(JObject serializedComponent, JsonSerializer serializer, ILifetimeScope scope)
            {
                if (_upgradeFunction != null)
                {
                    serializedComponent = _upgradeFunction.Invoke(serializedComponent, serializer);
                }
                else if (_upgradeFunctionWithScope != null)
                {
                    serializedComponent = _upgradeFunctionWithScope.Invoke(serializedComponent, serializer, scope);
                }
                serializedComponent["version"] = VersionAfterUpgrade;
                
                return serializedComponent;
            }

            /// <summary>
            /// Reads the current version on every call, so after one upgrade a different algorithm
            /// can match.
            /// </summary>
            public virtual bool CanUpgrade(JObject serializedComponent)
            {
                var currentVersion = GetModelComponentVersion(serializedComponent);
                return VersionPattern.Test(currentVersion);
            }

            private static string GetModelComponentVersion(JObject componentJObject)
            {
                if (componentJObject.TryGetValue("version", out var versionValue))
                {
                    return versionValue.ToObject<string>();
                }
                // A component without a version property is treated as 3.1.1, so it passes through
                // every algorithm whose range includes that version.
                return "3.1.1";
            }
        }

        /// <summary>
        /// Inclusive version range where "*" becomes 0 at the lower end and 999 at the upper end.
        /// For "3.1.*" to "3.2.*" the range is 3.1.0 through 3.2.999, so "3.2.5" matches and
        /// "4.0.0" does not.
        /// </summary>
        public class VersionPattern
        {
            public string From;

            public string To;

            public VersionPattern(string pattern)
            {
                From = pattern;
                To = pattern;
            }

            public VersionPattern(string from, string to)
            {
                From = from;
                To = to;
            }

            public bool Test(string version)
            {
                var versionMin = GetMinimumVersion();
                var versionMax = GetMaximumVersion();
                // System.Version throws on strings that are not valid versions, such as a single
                // number or non-numeric parts.
                var v = new Version(version);
                return v.CompareTo(versionMin) >= 0 && v.CompareTo(versionMax) <= 0;
            }

            public Version GetMinimumVersion()
            {
                return new Version(string.Join(".", From.Split('.').Select(p => p == "*" ? "0" : p)));
            }

            public Version GetMaximumVersion()
            {
                return new Version(string.Join(".", To.Split('.').Select(p => p == "*" ? "999" : p)));
            }
        }

        /// <summary>
        /// Lets an upgrade be bypassed for objects that carry a marker property.
        /// </summary>
        public class SkippableUpgradeAlgorithm : UpgradeAlgorithm
        {
            private readonly string _skipUpgradeName;

            public SkippableUpgradeAlgorithm(string affectedVersions, string versionAfterUpgrade,
                    Func<JObject, JsonSerializer, ILifetimeScope, JObject> upgradeFunction, string skipUpgradeName) :
                base(affectedVersions,
                    versionAfterUpgrade, upgradeFunction)
            {
                _skipUpgradeName = skipUpgradeName;
            }

            public SkippableUpgradeAlgorithm(string affectedVersions, string versionAfterUpgrade,
                Func<JObject, JsonSerializer, JObject> upgradeFunction, string skipUpgradeName) : base(
                affectedVersions,
                versionAfterUpgrade, upgradeFunction)
            {
                _skipUpgradeName = skipUpgradeName;
            }

            public SkippableUpgradeAlgorithm(VersionPattern versionPattern, string versionAfterUpgrade,
                Func<JObject, JsonSerializer, ILifetimeScope, JObject> upgradeFunction, string skipUpgradeName) : base(
                versionPattern,
                versionAfterUpgrade, upgradeFunction)
            {
                _skipUpgradeName = skipUpgradeName;
            }

            public SkippableUpgradeAlgorithm(VersionPattern versionPattern, string versionAfterUpgrade,
                Func<JObject, JsonSerializer, JObject> upgradeFunction, string skipUpgradeName) : base(versionPattern
                , versionAfterUpgrade, upgradeFunction)
            {
                _skipUpgradeName = skipUpgradeName;
            }

            public override bool CanUpgrade(JObject serializedComponent)
            {
                if (!base.CanUpgrade(serializedComponent))
                {
                    return false;
                }

                // An absent key allows the upgrade, and a present key skips it.
                return serializedComponent[_skipUpgradeName] == null;
            }
        }

        /// <summary>
        /// Candidate algorithms; their version ranges must not overlap, or ReadJson throws.
        /// </summary>
        protected abstract List<UpgradeAlgorithm> UpgradeAlgorithms { get; }

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // The whole object is buffered so its properties can be rewritten before
            // deserialization.
            var jObject = JObject.Load(reader);
            // Kept so the deserialized model sees the version the JSON originally had, not the one
            // left by the last upgrade.
            var origVersion = jObject["version"];
            UpgradeAlgorithm upgradeAlgorithm;
            while (true)
            {
                try
                {
                    // SingleOrDefault returns null when no range matches and throws when several
                    // do, which the catch below turns into a converter exception.
                    upgradeAlgorithm =
                        UpgradeAlgorithms.SingleOrDefault(ua => ua.CanUpgrade(jObject));
                }
                catch (InvalidOperationException e)
                {
                    throw new ModelComponentUpgradeConverterException("Converter contains overlap upgrade algorithm!",
                        e);
                }
                catch (Exception ex)
                {
                    _logger.ErrorExt(ex, "Exception while selecting upgrade algorithm");
                    throw;
                }

                // No remaining range contains the current version, so the object is fully
                // upgraded.
                if (upgradeAlgorithm == null)
                {
                    break;
                }

                try
                {
                    // Each pass replaces the object with the returned one and advances its
                    // version, so the chain can walk 3.1.1 to 4.0.0 to 5.0.0.
                    jObject = upgradeAlgorithm.Upgrade(jObject, serializer, _scope);
                }
                catch (Exception ex)
                {
                    _logger.ErrorExt(ex, $"Exception while calling upgradeAlgorithm.Upgrade(). " +
                                         $"UpgradeAlgorithm: type {upgradeAlgorithm.GetType().FullName} " +
                                         $"versionPattern: {upgradeAlgorithm.VersionPattern} " +
                                         $"VersionAfterUpgrade: {upgradeAlgorithm.VersionAfterUpgrade}");
                    throw;
                }
            }

            // If the JSON had no version, the stamped one is removed so the property stays absent.
            jObject = RestoreVersion(jObject, origVersion);

            // Without this removal, ToObject would route the same type back into this ReadJson and
            // recurse.
            serializer.Converters.Remove(this);
            try
            {
                return jObject.ToObject(objectType, serializer);
            }
            catch (Exception ex)
            {
                _logger.ErrorExt(ex, "Exception while calling jObject.ToObject()");
                throw;
            }
            finally
            {
                // Re-added in finally so the converter stays registered for later reads even when
                // deserialization throws.
                serializer.Converters.Add(this);
            }
        }

        private JObject RestoreVersion(JObject serializedComponent, JToken origVersion)
        {
            if (origVersion == null)
            {
                serializedComponent.Remove("version");
            }
            else
            {
                serializedComponent["version"] = origVersion;
            }

            return serializedComponent;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches ModelComponent and any type derived from it.
            return typeof(ModelComponent).IsAssignableFrom(objectType);
        }
    }
}
