// Stand-in for the host's arguments of the active screen event: a plain holder of what callers
// set and read.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The view model of the screen that became active.
    /// </summary>
    public class VALVARIAActiveScreenChangedEventArgs
    {
        /// <summary>
        /// The active screen's view model.
        /// </summary>
        public IValvariaViewModel ScreenVM { get; set; }
    }
}
