// Stand-in for the host's case manager interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Holds the open case and makes new ones.
    /// </summary>
    public interface IValvariaCaseManager
    {
        /// <summary>
        /// The case the program works on, or null.
        /// </summary>
        IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// Makes a new, empty case.
        /// </summary>
        IValvariaCase NewCase();
    }
}
