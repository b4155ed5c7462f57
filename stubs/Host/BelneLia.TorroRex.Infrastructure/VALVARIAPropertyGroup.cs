// Stand-in for the host's property group: a plain holder of its name and properties.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain named group of property definitions.
    /// </summary>
    public class VALVARIAPropertyGroup : IValvariaPropertyGroup, IValvariaPropertyGroupList
    {
        private readonly List<IValvariaProperty> _properties = new List<IValvariaProperty>();
        private readonly List<IValvariaPropertyGroup> _groups = new List<IValvariaPropertyGroup>();

        /// <summary>
        /// A group of that name holding these properties.
        /// </summary>
        public VALVARIAPropertyGroup(string name, IEnumerable<IValvariaProperty> properties)
        {
            Name = name;
            _properties.AddRange(properties);
            _groups.Add(this);
        }

        /// <summary>
        /// The group's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The group's property definitions.
        /// </summary>
        public IList<IValvariaProperty> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// As a group list: this group alone.
        /// </summary>
        public IList<IValvariaPropertyGroup> Groups
        {
            get { return _groups; }
        }
    }
}
