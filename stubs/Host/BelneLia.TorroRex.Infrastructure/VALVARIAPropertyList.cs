// Stand-in for the host's list of property definitions: a plain list.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain list of property definitions.
    /// </summary>
    public class VALVARIAPropertyList : IValvariaPropertyList
    {
        private readonly List<IValvariaProperty> _properties = new List<IValvariaProperty>();

        /// <summary>
        /// Creates a list of the given definitions.
        /// </summary>
        public VALVARIAPropertyList(params IValvariaProperty[] properties)
        {
            _properties.AddRange(properties);
        }

        /// <summary>
        /// The property of that name, or null.
        /// </summary>
        public IValvariaProperty Find(string name)
        {
            return _properties.Find(p => string.Equals(p.Name, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// The property definitions as one group, "All Properties".
        /// </summary>
        public IValvariaPropertyGroupList GroupList
        {
            get { return new VALVARIAPropertyGroup("All Properties", _properties); }
        }

        /// <summary>
        /// Removes a property definition when it is a user (formula) property.
        /// </summary>
        public bool RemoveProperty(IValvariaProperty property)
        {
            return property != null && property.IsFormula && _properties.Remove(property);
        }

        /// <summary>
        /// Every property of the program.
        /// </summary>
        public IEnumerable<IValvariaProperty> Properties
        {
            get { return _properties; }
        }
    }
}
