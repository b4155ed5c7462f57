// Stand-in for the host's list of property groups: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The property groups of the program's property definitions.
    /// </summary>
    public interface IValvariaPropertyGroupList
    {
        /// <summary>
        /// The groups, in order.
        /// </summary>
        IList<IValvariaPropertyGroup> Groups { get; }
    }
}
