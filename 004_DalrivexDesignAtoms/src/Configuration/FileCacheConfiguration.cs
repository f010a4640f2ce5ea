/*
 * Supplies file cache settings, each read on first use from the
 * "Dalrivex.DesignAtoms.FileCacheConfiguration" section through an IConfigurationReader and
 * otherwise taken from a built-in default. Every property keeps a backing field that a setter or a
 * fallback to the default fills, so later reads skip the lookup. A numeric setting that is present
 * but fails to parse raises ConfigurationException instead of falling back to the default. The
 * environment resolves "~/App_Data" once in the constructor, which fixes the default root path
 * before any property is read.
 */
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Exceptions;
using System.IO;

namespace Dalrivex.DesignAtoms.Configuration
{
	public class FileCacheConfiguration : IFileCacheConfiguration
	{
		private readonly string _appDataPhysicalPath;

		private const string _rootPathParameterName = "RootPath";
		private readonly string _rootPathDefault;
		private string _rootPath;

		private const string _maxSizeParameterName = "MaxSize";
		/// <summary>
		/// 10737418240 is 10 × 1024 × 1024 × 1024.
		/// </summary>
		private const long _maxSizeDefault = 10737418240;
		private long? _maxSize;

		private const string _cleanUpIntervalParameterName = "CleanUpInterval";
		private const int _cleanUpIntervalDefault = 1800;
		private int? _cleanUpInterval;

		private const string _maxUtilizationThresholdParameterName = "MaxUtilizationThreshold";
		private const int _maxUtilizationThresholdDefault = 95;
		private int? _maxUtilizationThreshold;

		private const string _utilizationTargetParameterName = "UtilizationTarget";
		private const int _utilizationTargetDefault = 70;
		private int? _utilizationTarget;

		private bool? _logFileCacheAccess;

		private readonly IApplicationEnvironment _applicationEnvironment;
		private readonly IConfigurationReader _configurationReader;

		public FileCacheConfiguration() : this(new DefaultApplicationEnvironment()) { }

		public FileCacheConfiguration(IApplicationEnvironment applicationEnvironment) : this(applicationEnvironment, new DefaultConfigurationReader("Dalrivex.DesignAtoms.FileCacheConfiguration")) { }

		/// <summary>
		/// The environment must be non-null because the App_Data path is resolved right here, while
		/// the reader is only used later by the property getters.
		/// </summary>
		public FileCacheConfiguration(IApplicationEnvironment applicationPathsResolver, IConfigurationReader configurationReader)
		{
			_configurationReader = configurationReader;
			_applicationEnvironment = applicationPathsResolver;
			_appDataPhysicalPath = applicationPathsResolver.GetAbsolutePath("~/App_Data");
			// The default root is the "FileCache" folder inside the resolved App_Data path.
			_rootPathDefault = Path.Combine(_appDataPhysicalPath, "FileCache");
		}

		private string GetParameter(string name)
		{
			return _configurationReader.GetParameter(name);
		}

		public string RootPath
		{
			get
			{
				if (_rootPath != null)
					return _rootPath;

				// The configured value goes through the environment's path resolution, and when
				// that yields null the default under App_Data is used and stored in _rootPath.
				return _applicationEnvironment.GetAbsolutePath(GetParameter(_rootPathParameterName)) ??
				       (_rootPath = _rootPathDefault);
			}
			// A non-null value set here is returned without consulting the configuration, while
			// setting null makes the next read look it up again.
			set { _rootPath = value; }
		}
			

		public long MaxSize
		{
			get
			{
				if (_maxSize.HasValue)
					return _maxSize.Value;

				string settingString = GetParameter(_maxSizeParameterName);

				// A missing parameter stores the default, so later reads return it without asking
				// the reader again.
				if (settingString == null)
					return (_maxSize = _maxSizeDefault).Value;

				long result;
				// Example: "5000000000" parses and is returned, while "10GB" throws
				// ConfigurationException naming the parameter and the text.
				if (!long.TryParse(settingString, out result))
					throw new ConfigurationException(string.Format("Incorrect {0} parameter value {1}", _maxSizeParameterName,
						settingString));

				return result;
			}
			set { _maxSize = value; }
		}

		public int CleanUpInterval
		{
			get
			{
				if (_cleanUpInterval.HasValue)
					return _cleanUpInterval.Value;

				string settingString = GetParameter(_cleanUpIntervalParameterName);

				if (settingString == null)
					return (_cleanUpInterval = _cleanUpIntervalDefault).Value;

				int result;
				// Example: "900" returns 900, while "abc" or an empty string fails to parse and
				// throws, because only null selects the default.
				if (!int.TryParse(settingString, out result))
					throw new ConfigurationException(string.Format("Incorrect {0} parameter value {1}", _cleanUpIntervalParameterName, settingString));

				return result;
			}
			set { _cleanUpInterval = value; }
		}

		public int MaxUtilizationThreshold
		{
			get
			{
				if (_maxUtilizationThreshold.HasValue)
					return _maxUtilizationThreshold.Value;

				string settingString = GetParameter(_maxUtilizationThresholdParameterName);

				if (settingString == null)
					return (_maxUtilizationThreshold = _maxUtilizationThresholdDefault).Value;

				int result;
				if (!int.TryParse(settingString, out result))
					throw new ConfigurationException(string.Format("Incorrect {0} parameter value {1}", _maxUtilizationThresholdParameterName,
						settingString));

				return result;
			}
			set { _maxUtilizationThreshold = value; }
		}

		public int UtilizationTarget
		{
			get
			{
				if (_utilizationTarget.HasValue)
					return _utilizationTarget.Value;

				string settingString = GetParameter(_utilizationTargetParameterName);

				if (settingString == null)
					return (_utilizationTarget = _utilizationTargetDefault).Value;

				int result;
				if (!int.TryParse(settingString, out result))
					throw new ConfigurationException(string.Format("Incorrect {0} parameter value {1}", _utilizationTargetParameterName,
						settingString));

				return result;
			}
			set { _utilizationTarget = value; }
		}

		public bool LogFileCacheAccess
		{
			get
			{
				if (_logFileCacheAccess.HasValue)
					return _logFileCacheAccess.Value;

				// Storing false first means a missing, empty or unparseable value leaves false
				// cached, so this getter never throws.
				_logFileCacheAccess = false;

				string val = GetParameter("LogFileCacheAccess");
				bool result;
				// bool.TryParse accepts "true" or "false" in any letter case, so a value such as
				// "yes" keeps false.
				if (!string.IsNullOrEmpty(val) && bool.TryParse(val, out result))
					_logFileCacheAccess = result;

				return _logFileCacheAccess.Value;
			}
		}
	}
}
