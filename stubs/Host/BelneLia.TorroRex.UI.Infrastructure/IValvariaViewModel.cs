// Stand-in for the host's view model interface: the members the module calls.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A view model that runs named commands.
    /// </summary>
    public interface IValvariaViewModel
    {
        /// <summary>
        /// Runs the named command with its arguments.
        /// </summary>
        void RunCommand(string commandname, object args);

        /// <summary>
        /// Whether the named command can run with these arguments.
        /// </summary>
        bool CanRunCommand(string commandname, object args);

        /// <summary>
        /// Builds the data its view shows.
        /// </summary>
        void BuildData();

        /// <summary>
        /// Rebuilds the view models of its children, such as the case tree's assays.
        /// </summary>
        void UpdateChildren();
    }
}
