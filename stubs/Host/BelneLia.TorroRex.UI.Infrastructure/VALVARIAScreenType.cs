// Stand-in for the host's kinds of screen: the shell reads a loaded screen's kind to choose its
// ribbon and export commands.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The kind of a loaded screen.
    /// </summary>
    public enum VALVARIAScreenType
    {
        /// <summary>
        /// No screen kind (not loaded).
        /// </summary>
        None = 0,

        /// <summary>
        /// A screen showing one content control (a grid).
        /// </summary>
        VALVARIAContentControl = 1,

        /// <summary>
        /// The library node's screen.
        /// </summary>
        LibraryScreen,

        /// <summary>
        /// The property manager screen.
        /// </summary>
        PropertyManagerScreen
    }
}
