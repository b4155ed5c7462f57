// Stand-in for the host's property filter. The host keeps, per place, the properties not shown
// there; this stand-in holds those lists in memory, empty until filled.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Which properties each place leaves out.
    /// </summary>
    public static class VALVARIAPropertyFilter
    {
        private static readonly Dictionary<VALVARIAPropertyDisplaySource, HashSet<string>> _excluded = new Dictionary<VALVARIAPropertyDisplaySource, HashSet<string>>();

        /// <summary>
        /// The names of the properties the place leaves out; the host fills them, none here.
        /// </summary>
        private static ISet<string> ExcludedProperties(VALVARIAPropertyDisplaySource source)
        {
            HashSet<string> names;
            if (!_excluded.TryGetValue(source, out names))
            {
                names = new HashSet<string>();
                _excluded.Add(source, names);
            }
            return names;
        }

        /// <summary>
        /// Whether the place leaves the property out.
        /// </summary>
        public static bool excludePropertyFromSource(string propertyName, VALVARIAPropertyDisplaySource source)
        {
            return ExcludedProperties(source).Contains(propertyName);
        }
    }
}
