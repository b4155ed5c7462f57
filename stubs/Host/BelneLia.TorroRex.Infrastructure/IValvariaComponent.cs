// Stand-in for the host's pure component interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A pure component, such as methane.
    /// </summary>
    public interface IValvariaComponent
    {
        /// <summary>
        /// The component's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The name shown for the component, such as "C1".
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The component's name as HYSYS shows it.
        /// </summary>
        string HysysDisplayName { get; }
    }
}
