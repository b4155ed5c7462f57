// Stand-in for the host's unit dimension interface: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A dimension (such as Temperature) and its units.
    /// </summary>
    public interface IValvariaUnitDimension
    {
        /// <summary>
        /// The units of the dimension, in order.
        /// </summary>
        IEnumerable<IValvariaUnitValue> Values { get; }

        /// <summary>
        /// The dimension's name, such as Temperature.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The unit of that name, or null.
        /// </summary>
        IValvariaUnitValue FindValue(string name);
    }
}
