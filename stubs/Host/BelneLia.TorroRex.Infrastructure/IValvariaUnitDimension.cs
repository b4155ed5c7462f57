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
    }
}
