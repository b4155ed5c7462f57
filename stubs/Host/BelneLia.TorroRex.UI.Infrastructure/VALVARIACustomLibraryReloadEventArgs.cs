// Stand-in for the host's arguments of the library reload event: a plain holder.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Which library was reloaded (null for all).
    /// </summary>
    public class VALVARIACustomLibraryReloadEventArgs
    {
        /// <summary>
        /// The name of the reloaded library, or null for all.
        /// </summary>
        public string LibraryName { get; set; }
    }
}
