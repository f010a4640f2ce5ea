/*
 * Checks the C, M, Y, K and optional alpha values captured by a regular expression match against
 * an inclusive range from 0 to a maximum. It reports every out-of-range value in one warning,
 * together with the source string, instead of throwing.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using NLog;

namespace Dalrivex.DesignAtoms.Validators
{
    internal class CmykComponentValidator
    {
        private readonly string _sourceString;
        private readonly GroupCollection _groups;
        private readonly int _maxValue;
        private readonly ILogger _logger;

        public CmykComponentValidator(string sourceString, GroupCollection groups, int maxValue, ILogger logger = null)
        {
            _sourceString = sourceString;
            _maxValue = maxValue;
            _groups = groups;
            _logger = logger ?? LogManager.GetCurrentClassLogger();
        }

        public void Validate()
        {
            var invalidComponent = new StringBuilder();
            const string logFormat = "ComponentName - {0}, Value - {1}; ";
            if (!Validate(_groups[1].Value))
            {
                invalidComponent.AppendFormat(logFormat, "C", _groups[1].Value);
            }

            if (!Validate(_groups[2].Value))
            {
                invalidComponent.AppendFormat(logFormat, "M", _groups[2].Value);
            }

            if (!Validate(_groups[3].Value))
            {
                invalidComponent.AppendFormat(logFormat, "Y", _groups[3].Value);
            }

            if (!Validate(_groups[4].Value))
            {
                invalidComponent.AppendFormat(logFormat, "K", _groups[4].Value);
            }

            // Alpha is optional: an empty group 5 is skipped rather than parsed.
            if (!string.IsNullOrEmpty(_groups[5].Value) && !Validate(_groups[5].Value))
            {
                invalidComponent.AppendFormat(logFormat, "A", _groups[5].Value);
            }

            if (invalidComponent.Length > 0)
            {
                // Each entry ends with "; ", so dropping the last two characters removes only the
                // trailing separator; for C=150 and maxValue 100 the list reads "ComponentName -
                // C, Value - 150".
                var deleteEndIndex = invalidComponent.Length - 2;
                const int deleteCount = 2;
                invalidComponent.Remove(deleteEndIndex, deleteCount);
                _logger.Warn(string.Format("Invalid value of CMYK components. SourceString: {0}; InvalidComponents: {1}.", _sourceString, invalidComponent));
            }
        }

        private bool Validate(string value)
        {
            // Invariant culture makes "0.5" parse the same whatever the thread culture; text that
            // is not a number throws a FormatException here instead of being logged.
            var componentDoubleValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture.NumberFormat);

            return componentDoubleValue >= 0 && componentDoubleValue <= _maxValue;
        }
    }
}
