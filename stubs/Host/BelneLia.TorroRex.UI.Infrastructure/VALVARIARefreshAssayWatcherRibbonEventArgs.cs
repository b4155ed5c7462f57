// Stand-in for the host's arguments of the assay watcher's ribbon refresh: a plain holder.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The assay whose watcher ribbon is refreshed, and the kind of tab selected ("Plot" or other).
    /// </summary>
    public class VALVARIARefreshAssayWatcherRibbonEventArgs
    {
        /// <summary>
        /// The assay's id.
        /// </summary>
        public System.Guid AssayId { get; set; }

        /// <summary>
        /// The kind of the selected tab.
        /// </summary>
        public string Tag { get; set; }
    }
}
