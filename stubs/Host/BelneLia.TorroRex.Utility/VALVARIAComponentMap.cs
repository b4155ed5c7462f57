// Stand-in for the host's component name map: turns the pure components' names into the names
// shown to the user and back, through the component list in the container.
using System;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Maps component names to display names and back.
    /// </summary>
    public class VALVARIAComponentMap
    {
        private readonly IValvariaComponentList _components;

        /// <summary>
        /// Initializes a new instance with the container's component list.
        /// </summary>
        public VALVARIAComponentMap(IUnityContainer container)
        {
            if (container != null && container.IsRegistered<IValvariaComponentList>())
            {
                _components = container.Resolve<IValvariaComponentList>();
            }
        }

        /// <summary>
        /// The display name of the component of that name; the name itself when none matches.
        /// </summary>
        public string GetComponentDisplayNameByName(string name)
        {
            IValvariaComponent component = _components == null ? null : _components.Components.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            return component == null || string.IsNullOrEmpty(component.DisplayName) ? name : component.DisplayName;
        }

        /// <summary>
        /// The name of the component shown under that display name; the display name itself when
        /// none matches.
        /// </summary>
        public string GetValvariaComponentNameByDisplayName(string displayName)
        {
            IValvariaComponent component = _components == null ? null : _components.Components.FirstOrDefault(c => string.Equals(c.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
            return component == null ? displayName : component.Name;
        }
    }
}
