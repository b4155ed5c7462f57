// Stand-in for the host's property filter. The host keeps, per place, the properties not shown
// there and, per place, the properties shown; this stand-in leaves none out and shows every
// property of the program's property list.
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

        /// <summary>
        /// The properties shown in a place, by group name: a copy the caller may change. The host
        /// reads these lists from its configuration; the stand-in has none and shows every
        /// property of each group of the program's property list in the host's container (none
        /// while no container or list is there).
        /// </summary>
        public static Dictionary<string, List<string>> GetCorrectProperties(VALVARIAPropertyDisplaySource source)
        {
            Dictionary<string, List<string>> shown = new Dictionary<string, List<string>>();
            IUnityContainer container = UI.Infrastructure.VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
            if (container == null || !container.IsRegistered<Infrastructure.IValvariaPropertyList>())
            {
                return shown;
            }
            foreach (Infrastructure.IValvariaPropertyGroup group in container.Resolve<Infrastructure.IValvariaPropertyList>().GroupList.Groups)
            {
                List<string> names = new List<string>();
                foreach (Infrastructure.IValvariaProperty property in group.Properties)
                {
                    names.Add(property.Name);
                }
                shown[group.Name] = names;
            }
            return shown;
        }
    }
}
