// Stand-in for the host's list of pure components: a plain list.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain list of pure components.
    /// </summary>
    public class VALVARIAComponentList : IValvariaComponentList
    {
        private readonly List<IValvariaComponent> _components = new List<IValvariaComponent>();

        /// <summary>
        /// Creates a list of the given components.
        /// </summary>
        public VALVARIAComponentList(params IValvariaComponent[] components)
        {
            _components.AddRange(components);
        }

        /// <summary>
        /// The components, in order.
        /// </summary>
        public IEnumerable<IValvariaComponent> Components
        {
            get { return _components; }
        }

        /// <summary>
        /// The component of that (internal) name, case-insensitive, or null.
        /// </summary>
        public IValvariaComponent FindComponent(string name)
        {
            return _components.Find(c => string.Equals(c.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The name of the first component whose display name is <paramref name="displayName"/>
        /// (ignoring case), or null.
        /// </summary>
        public string GetComponentNameByDisplayName(string displayName)
        {
            foreach (IValvariaComponent component in _components)
            {
                if (string.Equals(component.DisplayName, displayName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return component.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// The names of the component groups, each once, in the order first met.
        /// </summary>
        public IEnumerable<string> Groups
        {
            get
            {
                List<string> groups = new List<string>();
                foreach (IValvariaComponent component in _components)
                {
                    if (!string.IsNullOrEmpty(component.GroupName) && !groups.Contains(component.GroupName))
                    {
                        groups.Add(component.GroupName);
                    }
                }
                return groups;
            }
        }

        /// <summary>
        /// The names of the components of that group, in list order.
        /// </summary>
        public IEnumerable<string> ComponentNamesByGroup(string groupName)
        {
            List<string> names = new List<string>();
            foreach (IValvariaComponent component in _components)
            {
                if (string.Equals(component.GroupName, groupName))
                {
                    names.Add(component.Name);
                }
            }
            return names;
        }
    }
}
