// Stand-in for the host's property definition interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property definition.
    /// </summary>
    public interface IValvariaProperty
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The property's output format, such as "0.00".
        /// </summary>
        string OutputFormat { get; }
    }
}
