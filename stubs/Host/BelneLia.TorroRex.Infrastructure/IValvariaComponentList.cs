// Stand-in for the host's list of pure components: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The pure components known to the program.
    /// </summary>
    public interface IValvariaComponentList
    {
        /// <summary>
        /// The components, in order.
        /// </summary>
        IEnumerable<IValvariaComponent> Components { get; }

        /// <summary>
        /// The component of that (internal) name, or null.
        /// </summary>
        IValvariaComponent FindComponent(string name);
    }
}
