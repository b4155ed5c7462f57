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

        /// <summary>
        /// The name of the component shown under <paramref name="displayName"/>, or null.
        /// </summary>
        string GetComponentNameByDisplayName(string displayName);

        /// <summary>
        /// The names of the component groups, each once.
        /// </summary>
        IEnumerable<string> Groups { get; }

        /// <summary>
        /// The names of the components of that group.
        /// </summary>
        IEnumerable<string> ComponentNamesByGroup(string groupName);
    }
}
