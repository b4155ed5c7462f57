// Stand-in for the host's buttons of the generic window.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The buttons of a GenericWindow, by position.
    /// </summary>
    public enum ButtonDefinition
    {
        /// <summary>
        /// The first button: runs its command and closes the window with a true result.
        /// </summary>
        OK = 0,

        /// <summary>
        /// The second button: closes the window with a false result.
        /// </summary>
        Cancel = 1
    }
}
