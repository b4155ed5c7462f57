// Stand-in for the host's text order that reads runs of digits as numbers ("C5" before "C10").
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Compares texts letter by letter, and runs of digits by their number.
    /// </summary>
    public class CompareStringAndDigital : IComparer<string>
    {
        /// <summary>
        /// Below zero when x goes first, zero when equal, above zero when y goes first.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                return string.Compare(x, y, System.StringComparison.Ordinal);
            }
            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i;
                    int sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string nx = x.Substring(si, i - si).TrimStart('0');
                    string ny = y.Substring(sj, j - sj).TrimStart('0');
                    int byLength = nx.Length.CompareTo(ny.Length);
                    if (byLength != 0) return byLength;
                    int byDigits = string.CompareOrdinal(nx, ny);
                    if (byDigits != 0) return byDigits;
                }
                else
                {
                    int byChar = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (byChar != 0) return byChar;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
