// Stand-in for the host's property group interface: a named group of property definitions; the
// members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A named group of property definitions, such as "Physical Properties".
    /// </summary>
    public interface IValvariaPropertyGroup
    {
        /// <summary>
        /// The group's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The group's property definitions.
        /// </summary>
        IList<IValvariaProperty> Properties { get; }
    }
}
