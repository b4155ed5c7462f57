// Stand-in for the arguments of the host's event: when an assay's summary information changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when an assay's summary information changed.
    /// </summary>
    public class VALVARIAAssaySummaryChangeEventArgs
    {
        /// <summary>
        /// The view model that made the change.
        /// </summary>
        public object OriginalSource { get; set; }
    }
}
