// Stand-in for the host's property instance interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property as used by an assay table.
    /// </summary>
    public interface IValvariaPropertyInstance
    {
        /// <summary>
        /// The property definition.
        /// </summary>
        IValvariaProperty Property { get; }
    }
}
