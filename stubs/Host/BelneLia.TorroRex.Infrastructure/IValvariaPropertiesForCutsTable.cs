// Stand-in for the host's table of property values by cut: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Property values by cut and property instance.
    /// </summary>
    public interface IValvariaPropertiesForCutsTable
    {
        /// <summary>
        /// The cuts of the table, in order.
        /// </summary>
        IList<IValvariaCutDescription> Cuts { get; }

        /// <summary>
        /// The property instances of the table, in order.
        /// </summary>
        IList<IValvariaPropertyInstance> Properties { get; }

        /// <summary>
        /// The values of one cut, a pair per property instance; a value not set is null.
        /// </summary>
        IEnumerable<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>> ValuesForCut(IValvariaCutDescription cut);
    }
}
