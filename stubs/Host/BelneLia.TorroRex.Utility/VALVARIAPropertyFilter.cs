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

        private static readonly Dictionary<VALVARIAPropertyDisplaySource, Dictionary<string, List<string>>> _shown = new Dictionary<VALVARIAPropertyDisplaySource, Dictionary<string, List<string>>>();

        /// <summary>
        /// The properties shown in a place, by group name: a copy the caller may change. Empty
        /// until the place's lists are filled (AddCorrectProperty).
        /// </summary>
        public static Dictionary<string, List<string>> GetCorrectProperties(VALVARIAPropertyDisplaySource source)
        {
            Dictionary<string, List<string>> copy = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> shown;
            if (_shown.TryGetValue(source, out shown))
            {
                foreach (KeyValuePair<string, List<string>> group in shown)
                {
                    copy.Add(group.Key, new List<string>(group.Value));
                }
            }
            return copy;
        }

        /// <summary>
        /// Lists a property of a group as shown in a place (the host reads these lists from its
        /// configuration).
        /// </summary>
        public static void AddCorrectProperty(VALVARIAPropertyDisplaySource source, string groupName, string propertyName)
        {
            Dictionary<string, List<string>> shown;
            if (!_shown.TryGetValue(source, out shown))
            {
                shown = new Dictionary<string, List<string>>();
                _shown.Add(source, shown);
            }
            List<string> names;
            if (!shown.TryGetValue(groupName, out names))
            {
                names = new List<string>();
                shown.Add(groupName, names);
            }
            if (!names.Contains(propertyName))
            {
                names.Add(propertyName);
            }
        }
    }
}
