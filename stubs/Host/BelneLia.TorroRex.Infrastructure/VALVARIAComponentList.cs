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
    }
}
