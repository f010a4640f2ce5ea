using System;
using System.Collections.Generic;

namespace Dalrivex.DesignEditor.Code
{
    /// <summary>
    /// Orders file names as a file explorer does: case-insensitively, with runs of digits compared
    /// by their numeric value, so "page2" comes before "page10".
    /// </summary>
    public class ExplorerComparer : IComparer<string>
    {
        public static readonly ExplorerComparer Instance = new ExplorerComparer();

        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    var startX = i;
                    var startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    var numberX = x.Substring(startX, i - startX).TrimStart('0');
                    var numberY = y.Substring(startY, j - startY).TrimStart('0');
                    // Without leading zeros the longer run is the larger number; runs of one
                    // length compare digit by digit.
                    var result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0) return result;
                    // Equal values: fewer leading zeros first.
                    result = (i - startX).CompareTo(j - startY);
                    if (result != 0) return result;
                }
                else
                {
                    var result = string.Compare(x[i].ToString(), y[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (result != 0) return result;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
