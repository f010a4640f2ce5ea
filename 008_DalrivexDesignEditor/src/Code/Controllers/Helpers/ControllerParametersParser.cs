/*
 * Turns a page list string such as "1,3-5" into the page indexes 1, 3, 4, 5, keeping input order
 * and any duplicates. A malformed item throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dalrivex.DesignEditor.Code.Controllers.Helpers
{
    public class ControllerParametersParser
    {
        /// <summary>
        /// Each comma-separated item must be a lone number or a range with no spaces, so "1, 2" and
        /// an empty string both fail the regex and throw. The input must not be null.
        /// </summary>
        public static IEnumerable<int> ParsePageIndexes(string pageIndexesStr)
        {
            var result = new List<int>();
            var pageIndexes = pageIndexesStr.Split(',');
            var regExp = new Regex("(^\\d+$)|(^\\d+-\\d+$)");
            foreach (var pageIndex in pageIndexes)
            {
                var match = regExp.Match(pageIndex);
                if (!match.Success)
                {
                    throw new FormatException("Received page indexes string had incorrect format");
                }

                if (match.Groups[1].Success)
                {
                    result.Add(ParseIndex(pageIndex));
                }
                else if (match.Groups[2].Success)
                {
                    result.AddRange(ParseInterval(pageIndex));
                }
            }
            return result;
        }

        private static int ParseIndex(string indexStr)
        {
            return int.Parse(indexStr);
        }

        /// <summary>
        /// The endpoints are sorted first, so "5-3" yields 3, 4, 5 just like "3-5". The count is
        /// high minus low plus one, and numbers too large for int make int.Parse throw
        /// OverflowException.
        /// </summary>
        private static IEnumerable<int> ParseInterval(string intervalStr)
        {
            var interval = new List<int>(intervalStr.Split('-').Select(x => ParseIndex(x)).OrderBy(x => x));
            return Enumerable.Range(interval[0], interval[1] - interval[0] + 1);
        }
    }
}
