// Stand-in for the host's list of the property instances of a table: the members the module
// calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The property instances of a table, in order.
    /// </summary>
    public interface IValvariaPropertyInstanceList
    {
        /// <summary>
        /// The property instances, in order.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> PropertyInstances { get; }

        /// <summary>
        /// The number of property instances.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// The property instance at that position.
        /// </summary>
        IValvariaPropertyInstance this[int index] { get; }

        /// <summary>
        /// Adds a new instance of the named property at the end and returns it.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        /// <summary>
        /// The instances of the property of that name, in order.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName);
    }
}
